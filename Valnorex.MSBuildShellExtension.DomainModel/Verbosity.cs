namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// MSBuild verbosity.
	/// </summary>
	public enum Verbosity {
		/// <summary>
		/// Order matches GetAllVerbosities and the stored codes q, m, n, d, diag.
		/// </summary>
		Quiet,
		Minimal,
		Normal,
		Detailed,
		Diagnostic
	}
}
