namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// MSBuild Configuration.
	/// </summary>
	public enum Configuration {
		/// <summary>
		/// Names are written to the registry and passed to /p:Configuration as they stand.
		/// </summary>
		Debug,
		Release
	}
}
