using System;

namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// Contains methods for converting <see cref="Verbosity"/> and 
	/// <see cref="Configuration"/> into other types.
	/// </summary>
	public class MSBuildConvertions {

		/// <summary>
		/// Gets all Verbosity values in an array.
		/// </summary>
		public static object[] GetAllVerbosities() {
			return new object[] { Verbosity.Quiet, Verbosity.Minimal, Verbosity.Normal, Verbosity.Detailed, Verbosity.Diagnostic };
		}

		/// <summary>
		/// Gets all Configuration values in an array.
		/// </summary>
		public static object[] GetAllConfigurations() {
			return new object[] { Configuration.Debug, Configuration.Release };
		}

		/// <summary>
		/// Converts a string into its Verbosity counterpart.
		/// </summary>
		public static Verbosity VerbosityStringToEnum(string verbosity) {
			// A missing value gives Normal; any other unknown text throws.
			if (verbosity == null) {
				return Verbosity.Normal;
			}
			// These codes are MSBuild's /v: switch values and are also what the registry stores.
			switch (verbosity) {
				case "q":
					return Verbosity.Quiet;
				case "m":
					return Verbosity.Minimal;
				case "n":
					return Verbosity.Normal;
				case "d":
					return Verbosity.Detailed;
				case "diag":
					return Verbosity.Diagnostic;
				default:
					throw new ArgumentException("Unknown verbosity", "verbosity");
			}
		}

		/// <summary>
		/// Converts a Verbosity into its string counterpart.
		/// </summary>
		public static string VerbosityEnumToString(Verbosity verbosity) {
			switch (verbosity) {
				case Verbosity.Quiet:
					return "q";
				case Verbosity.Minimal:
					return "m";
				case Verbosity.Normal:
					return "n";
				case Verbosity.Detailed:
					return "d";
				case Verbosity.Diagnostic:
					return "diag";
				default:
					throw new ArgumentException("Unknown verbosity", "verbosity");
			}
		}

		/// <summary>
		/// Converts a string into its Configuration counterpart.
		/// </summary>
		internal static Configuration ConfigurationStringToEnum(string configuration) {
			// A missing value gives Debug; other text, including different case, throws.
			if (configuration == null) {
				return Configuration.Debug;
			}
			switch (configuration) {
				case "Debug":
					return Configuration.Debug;
				case "Release":
					return Configuration.Release;
				default:
					throw new ArgumentException("Unknown configuration", "configuration");
			}
		}

		/// <summary>
		/// Converts a Configuration into its string counterpart.
		/// </summary>
		public static string ConfigurationEnumToString(Configuration configuration) {
			switch (configuration) {
				case Configuration.Debug:
					return "Debug";
				case Configuration.Release:
					return "Release";
				default:
					throw new ArgumentException("Unknown configuration", "configuration");
			}
		}
	}
}
