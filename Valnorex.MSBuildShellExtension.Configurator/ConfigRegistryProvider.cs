/*
 * Loads editors, targets and extensions from the values and subkeys under the current user's
 * MSBuildShellExtension registry key, and writes editor changes back. Reads use full key paths
 * with Registry.GetValue, and an opened key's ToString() supplies those paths. GetExtensions calls
 * GetTargets first and matches each extension's semicolon-separated target titles against that
 * result, so a title that is not under Targets stops the load with an exception. Editor writes
 * depend on the flags kept by AbstractDomainObject: nothing is written unless Modified is set, and
 * Deleted chooses removal over writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// Reads and writes the configurator settings under
    /// HKEY_CURRENT_USER\Software\Valnorex\MSBuildShellExtension. Every open assumes the key
    /// exists; a missing key yields null and the following call throws.
    /// </summary>
    public class ConfigRegistryProvider : IConfigProvider
    {
        public IList<Editor> GetEditors()
        {
            // Read once so that each template can be compared with it; the match is exact and
            // case-sensitive.
            string activeEditorName = GetActiveEditorName();
            IList<Editor> editors;
            using (RegistryKey templates = Registry.CurrentUser.OpenSubKey(@"Software\Valnorex\MSBuildShellExtension\Templates"))
            {
                // Each value name under Templates is an editor title, and its string data is the
                // editor's command line; a key with no values gives an empty list.
                string[] templateNames = templates.GetValueNames();
                editors = new List<Editor>(templateNames.Length);
                foreach (string templateName in templateNames)
                {
                    string targetAndArguments = (string)Registry.GetValue(templates.ToString(), templateName, null);
                    editors.Add(new Editor(templateName, targetAndArguments, templateName.Equals(activeEditorName)));
                }
            }
            return editors;
        }

        public string GetActiveEditorName()
        {
            using (RegistryKey valnorex = Registry.CurrentUser.OpenSubKey(@"Software\Valnorex\MSBuildShellExtension"))
            {
                // The default applies only when the SelectedTemplate value is absent. After
                // DeleteDefaultEditor the value exists with empty data, so that empty text comes
                // back and no template is flagged.
                return (string)Registry.GetValue(valnorex.ToString(), "SelectedTemplate", "Visual Studio 2005");
            }
        }

        public void SaveEditor(Editor editor)
        {
            // Unmodified editors are skipped entirely, so a caller that changes Title or
            // TargetAndArguments must also set Modified.
            if (editor.Modified)
            {
                // Opened writable because SetValue and DeleteValue go through this handle.
                using (RegistryKey templates = Registry.CurrentUser.OpenSubKey(@"Software\Valnorex\MSBuildShellExtension\Templates", true))
                {
                    // Any subkey named like the editor's title is removed before the value is
                    // written or dropped.
                    DeleteSubKeyIfExists(templates, editor.Title);
                    if (!editor.Deleted)
                    {
                        templates.SetValue(editor.Title, editor.TargetAndArguments);
                    }
                    else
                    {
                        // Passing false makes a missing value a no-op instead of an error.
                        templates.DeleteValue(editor.Title, false);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the given subkey, with all its children, only when it exists; the name
        /// match is exact and case-sensitive.
        /// </summary>
        static void DeleteSubKeyIfExists(RegistryKey key, string name)
        {
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                if (subKeyName.Equals(name))
                {
                    key.DeleteSubKeyTree(name);
                }
            }
        }

        public void SaveDefaultEditor(Editor editor)
        {
            using (RegistryKey valnorex = Registry.CurrentUser.OpenSubKey(@"Software\Valnorex\MSBuildShellExtension"))
            {
                // The static Registry.SetValue writes by full path, so this handle is opened
                // read-only and only supplies the path.
                Registry.SetValue(valnorex.ToString(), "SelectedTemplate", editor.Title);
            }
        }

        public void DeleteDefaultEditor()
        {
            using (RegistryKey valnorex = Registry.CurrentUser.OpenSubKey(@"Software\Valnorex\MSBuildShellExtension"))
            {
                Registry.SetValue(valnorex.ToString(), "SelectedTemplate", "");
            }
        }

        /// <summary>
        /// Opens the <code>HKEY_CURRENT_USER\Software\Valnorex\MSBuildShellExtension\Targets</code> subkey and reads
        /// all defined targets from the registry.
        /// </summary>
        /// <returns>An <code>IList</code> of <code>Target</code> representing the defined 
        /// <code>Target</code>(s) in the registry.</returns>
        /// <seealso cref="Target"/>
        public IList<Target> GetTargets()
        {
            IList<Target> targets = new List<Target>();
            using (RegistryKey targetsKey = Registry.CurrentUser.OpenSubKey(@"Software\Valnorex\MSBuildShellExtension\Targets"))
            {
                foreach (string targetName in targetsKey.GetSubKeyNames())
                {
                    string currentTargetPath = targetsKey.ToString() + "\\" + targetName;
                    string msbuildTarget = (string)Registry.GetValue(currentTargetPath, "MSBuildTarget", null);
                    // A missing Verbosity or Configuration value falls back to Normal or Debug;
                    // text such as "diag" maps to Diagnostic, and unknown text throws.
                    Verbosity verbosity = MSBuildConvertions.VerbosityStringToEnum((string)Registry.GetValue(currentTargetPath, "Verbosity", null));
                    Configuration configuration = MSBuildConvertions.ConfigurationStringToEnum((string)Registry.GetValue(currentTargetPath, "Configuration", null));
                    // ShowLogger must hold text that bool.Parse accepts, such as "True" or
                    // "false"; the result becomes the Target's ShowErrorList.
                    bool showLogger = bool.Parse((string)Registry.GetValue(currentTargetPath, "ShowLogger", null));
                    Target target = new Target(targetName, msbuildTarget, verbosity, configuration, showLogger);
                    targets.Add(target);
                }
            }
            return targets;
        }

        /// <summary>
        /// Opens the <code>HKEY_CURRENT_USER\Software\Valnorex\MSBuildShellExtension\Extensions</code> subkey and
        /// reads all the configured extensions from the registry. The <code>Extension</code> will be populated
        /// with their corresponding <code>Target</code>(s).
        /// </summary>
        /// <returns>An <code>IList</code> of <code>Extension</code> representing the defined
        /// <code>Extension</code>(s) in the registry.</returns>
        /// <seealso cref="Extension"/>
        /// <seealso cref="Target"/>
        /// <seealso cref="GetTargets"/>
        public IList<Extension> GetExtensions()
        {
            IList<Target> allTargets = GetTargets();
            IDictionary<string, Target> allTargetsMap = new Dictionary<string, Target>();
            foreach(Target target in allTargets)
            {
                // Subkey names are unique within Targets, so Add meets no duplicate title here.
                allTargetsMap.Add(target.Title, target);
            }

            IList<Extension> extensions = new List<Extension>();
            using (RegistryKey extensionsKey = Registry.CurrentUser.OpenSubKey(@"Software\Valnorex\MSBuildShellExtension\Extensions"))
            {
                foreach (string extensionName in extensionsKey.GetSubKeyNames())
                {
                    string extensionPath = extensionsKey.ToString() + "\\" + extensionName;
                    string targetsString = (string)Registry.GetValue(extensionPath, "Targets", null);
                    IList<Target> targets = new List<Target>();
                    // For example, "Build;Clean" splits into two titles, and each is looked up in
                    // the map. An empty value splits into a single empty entry, which the check
                    // below treats as no targets.
                    string[] split = targetsString.Split(';');
                    if (split.Length != 1 || !split[0].Equals(""))
                    {
                        foreach (string targetName in split)
                        {
                            // An unknown title throws KeyNotFoundException.
                            targets.Add(allTargetsMap[targetName]);
                        }
                    }
                    Extension extension = new Extension(extensionName, targets);
                    extensions.Add(extension);
                }
            }
            return extensions;
        }
    }
}
