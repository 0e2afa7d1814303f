using System;
using System.Reflection;
using Microsoft.Win32;
using Valnorex.MSBuildShellExtension.DomainModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Gives each test an empty MSBuildShellExtension registry and a new facade. The README's test
    /// command points Mono's registry at a temporary folder; elsewhere the tests refuse to run.
    /// </summary>
    public abstract class RegistryTest
    {
        protected const string Root = @"HKEY_CURRENT_USER\Software\Valnorex\MSBuildShellExtension";

        protected RegistryTest()
        {
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            {
                throw new InvalidOperationException("Run the tests with the README's test command.");
            }
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Valnorex", false);
            Registry.ClassesRoot.DeleteSubKeyTree("SystemFileAssociations", false);
            foreach (string name in new[] { "Templates", "Targets", "Extensions" })
            {
                Registry.CurrentUser.CreateSubKey(@"Software\Valnorex\MSBuildShellExtension\" + name).Close();
            }
            NewFacade();
        }

        /// <summary>
        /// Drops the singleton, so the next use of Instance reads the registry again.
        /// </summary>
        protected static DomainModelFacade NewFacade()
        {
            typeof(DomainModelFacade).GetField("inst", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return DomainModelFacade.Instance;
        }

        protected static object Value(string key, string name)
        {
            return Registry.GetValue(key, name, null);
        }

        protected static string Command(string extension, string title)
        {
            return (string)Value(@"HKEY_CLASSES_ROOT\SystemFileAssociations\." + extension + @"\shell\" + title + @"\command", "");
        }
    }
}
