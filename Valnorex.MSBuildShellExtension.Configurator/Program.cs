using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// Starts the configurator.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            // The provider opens these keys and throws on a missing one; on Windows an installer
            // made them. CreateSubKey opens a key that already exists.
            foreach (string name in new[] { "Templates", "Targets", "Extensions" })
            {
                Registry.CurrentUser.CreateSubKey(@"Software\Valnorex\MSBuildShellExtension\" + name).Close();
            }
            Application.Run(new MainForm());
        }
    }
}
