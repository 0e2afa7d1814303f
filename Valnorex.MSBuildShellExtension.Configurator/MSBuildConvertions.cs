/*
 * Converts Verbosity and Configuration values to and from the short strings kept in the registry,
 * and lists every member of each enum in declaration order. String lookups are exact and
 * case-sensitive: null gives the default, and any other unlisted text, such as "Q" or "release",
 * throws ArgumentException. Converting a declared member to a string and back returns the same
 * member.
 */
using System;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    public class MSBuildConvertions
    {
        public static object[] GetAllVerbosities()
        {
            return new object[] {
                Verbosity.Quiet, Verbosity.Minimal, Verbosity.Normal,
                Verbosity.Detailed, Verbosity.Diagnostic
            };
        }

        public static object[] GetAllConfigurations()
        {
            return new object[] {
                Configuration.Debug, Configuration.Release
            };
        }

        public static Verbosity VerbosityStringToEnum(string verbosity)
        {
            switch (verbosity)
            {
                // A missing registry value reads as null and yields Normal, the same result as
                // "n"; either way, Normal converts back to "n".
                case null: return Verbosity.Normal;
                case "q": return Verbosity.Quiet;
                case "m": return Verbosity.Minimal;
                case "n": return Verbosity.Normal;
                case "d": return Verbosity.Detailed;
                case "diag": return Verbosity.Diagnostic;
            }
            throw new ArgumentException("Unknown verbosity", "verbosity");
        }

        public static string VerbosityEnumToString(Verbosity verbosity)
        {
            switch (verbosity)
            {
                case Verbosity.Quiet: return "q";
                case Verbosity.Minimal: return "m";
                case Verbosity.Normal: return "n";
                case Verbosity.Detailed: return "d";
                case Verbosity.Diagnostic: return "diag";
            }
            // Reached only for a value outside the five declared members, such as (Verbosity)7.
            throw new ArgumentException("Unknown verbosity", "verbosity");
        }

        static internal Configuration ConfigurationStringToEnum(string configuration)
        {
            switch (configuration)
            {
                // Null yields Debug, so an absent Configuration value reads as Debug.
                case null: return Configuration.Debug;
                case "Debug": return Configuration.Debug;
                case "Release": return Configuration.Release;
            }
            throw new ArgumentException("Unknown configuration", "configuration");
        }

        static internal string ConfigurationEnumToString(Configuration configuration)
        {
            switch (configuration)
            {
                case Configuration.Debug: return "Debug";
                case Configuration.Release: return "Release";
            }
            // Reached only for a value outside Debug and Release, such as (Configuration)5.
            throw new ArgumentException("Unknown configuration", "configuration");
        }
    }
}
