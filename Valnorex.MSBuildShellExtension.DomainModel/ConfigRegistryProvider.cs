/*
 * Moves editors, targets and extensions between the current user's registry settings and the
 * domain objects, and writes each extension's Explorer context-menu commands under the classes
 * root. Readers rebuild objects straight from registry values. GetExtensions matches the stored
 * ';'-joined target titles against a target list passed in, so targets must be loaded first. The
 * save methods act only on modified objects: each deletes the existing key or value under the
 * object's name and recreates it unless the object is flagged deleted, so deleting and updating
 * share one path.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// Reads and wrights settings to the registry.
	/// </summary>
	internal class ConfigRegistryProvider {

		#region Editors:
		/// <summary>
		/// Gets the list of editors stored in the registry.
		/// </summary>
		/// <returns>The list of editors.</returns>
		public IList<Editor> GetEditors() {
			// The active name is read first so each editor can be flagged as default by comparing
			// its value name against it.
			string activeEditorName = GetActiveEditorName();
			IList<Editor> res;
			RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension\\Templates");
			string[] valueNames = key.GetValueNames();
			res = new List<Editor>(valueNames.Length);
			foreach (string title in valueNames) {
				// Registry.GetValue needs the full key path, which RegistryKey.ToString supplies,
				// starting with "HKEY_CURRENT_USER\".
				string targetAndArguments = (string)Registry.GetValue(key.ToString(), title, null);
				// The comparison is ordinal and case-sensitive, so a stored "notepad" does not
				// match a selected "Notepad".
				res.Add(new Editor(title, targetAndArguments, title.Equals(activeEditorName)));
			}
			key.Close();
			return res;
		}

		/// <summary>
		/// Gets the name of the editor from the registry.
		/// </summary>
		/// <returns>The name of the default editor.</returns>
		public string GetActiveEditorName() {
			RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension");
			// The fallback name is returned only when the value is missing; after
			// DeleteDefaultEditor the stored "" is returned instead, and no editor matches it.
			string title = (string)Registry.GetValue(key.ToString(), "SelectedTemplate", "Visual Studio 2005");
			key.Close();
			return title;
		}

		/// <summary>
		/// Saves editor settings to the registry.
		/// </summary>
		/// <param name="editor">The editor to save.</param>
		public void SaveEditor(Editor editor) {
			if (editor.Modified) {
				RegistryKey templatesKey = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension\\Templates", true);
				// Removing the value before writing means a deleted editor ends with no value and
				// any other editor has its value rewritten.
				DeleteSubValueIfExists(templatesKey, editor.Title);
				if (!editor.Deleted) {
					templatesKey.SetValue(editor.Title, editor.TargetAndArguments);
				}
				templatesKey.Close();
			}
			// Written for an unchanged editor too, since Save clears the stored default first.
			if (!editor.Deleted && editor.DefaultEditor) {
				SaveDefaultEditor(editor);
			}
		}		

		#endregion

		#region Targets:

		/// <summary>
		/// Saves target settings to the registry.
		/// </summary>
		public void SaveTarget(Target target) {
			if (target.Modified) {
				RegistryKey mainKey = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension\\Targets", true);
				// The whole subkey tree is removed so that no values from earlier settings remain
				// under the recreated key.
				DeleteSubKeyIfExists(mainKey, target.Title);
				if (!target.Deleted) {
					RegistryKey key = mainKey.CreateSubKey(target.Title);
					Registry.SetValue(key.ToString(), "MSBuildTarget", target.MSBuildTarget);
					// The enums are stored as their MSBuild switch text, for example
					// Verbosity.Detailed as "d" and Configuration.Release as "Release", which
					// GetTargets converts back.
					Registry.SetValue(key.ToString(), "Verbosity", MSBuildConvertions.VerbosityEnumToString(target.Verbosity));
					Registry.SetValue(key.ToString(), "Configuration", MSBuildConvertions.ConfigurationEnumToString(target.Configuration));
					// A bool passed to SetValue is stored as the string "True" or "False", which
					// bool.Parse reads back in GetTargets.
					Registry.SetValue(key.ToString(), "ShowLogger", target.ShowErrorList);
					key.Close();
				}
				mainKey.Close();
			}
		}

		/// <summary>
		/// Gets the list of targets.
		/// </summary>
		/// <returns>The list of targets.</returns>
		public IList<Target> GetTargets() {
			IList<Target> ret = new List<Target>();
			RegistryKey mainKey = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension\\Targets");
			foreach (string s in mainKey.GetSubKeyNames()) {
				string key = mainKey + @"\" + s;
				string target = (string)Registry.GetValue(key, "MSBuildTarget", null);
				// A missing Verbosity value gives Normal and a missing Configuration value gives
				// Debug; an unrecognised string throws ArgumentException; a missing ShowLogger
				// passes null to bool.Parse, which throws.
				Verbosity verbosity = MSBuildConvertions.VerbosityStringToEnum((string)Registry.GetValue(key, "Verbosity", null));
				Configuration configuration = MSBuildConvertions.ConfigurationStringToEnum((string)Registry.GetValue(key, "Configuration", null));
				bool showErrorList = bool.Parse((string)Registry.GetValue(key, "ShowLogger", null));
				Target t = new Target(s, target, verbosity, configuration, showErrorList);
				ret.Add(t);
			}
			mainKey.Close();
			return ret;
		}

		#endregion

		#region Extensions:

		/// <summary>
		/// Saves a extension to the registry.
		/// </summary>
		public void SaveExtension(Extension extension) {
			if (extension.Modified) {
				RegistryKey extKey = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension\\Extensions", true);
				DeleteSubKeyIfExists(extKey, extension.FileExtension);
				if (!extension.Deleted) {
					RegistryKey key = extKey.CreateSubKey(extension.FileExtension);
					StringBuilder builder = new StringBuilder();
					foreach (Target t in extension.Targets) {
						// Titles are joined with ';', so a title containing ';' is split into
						// other names when read back. A deleted target is left out.
						if (!t.Deleted) {
							builder.Append(t.Title + ";");
						}
					}
					// For included targets "Build" and "Rebuild" this stores "Build;Rebuild". With
					// none included it stores "", which GetExtensions reads back as no targets.
					Registry.SetValue(key.ToString(), "Targets", builder.ToString().TrimEnd(';'));
					if (string.IsNullOrEmpty(extension.DotNetVersion)) {
						// The default is also written back to the extension, and the setter marks
						// it modified.
						extension.DotNetVersion = "v2.0.50727";
					}
					Registry.SetValue(key.ToString(), "DotNetVersion", extension.DotNetVersion);
					key.Close();
					// Menu entries live under SystemFileAssociations\.<ext>\shell, which is opened
					// writable or created when absent.
					RegistryKey shell = Registry.ClassesRoot.OpenSubKey(@"SystemFileAssociations\." + extension.FileExtension + @"\shell", true);
					if (shell == null) {
						shell = Registry.ClassesRoot.CreateSubKey(@"SystemFileAssociations\." + extension.FileExtension + @"\shell");
					}					
					foreach (Target t in extension.Targets) {
						// Removing each entry first means changed settings rebuild it, and a
						// deleted target or one pending deletion stays removed.
						DeleteSubKeyIfExists(shell, t.Title);
						if (!t.Deleted && !extension.ToDeleteTargets.Contains(t)) {
							RegistryKey targetKey = shell.CreateSubKey(t.Title + @"\command");
							StringBuilder cmdBuilder = new StringBuilder();
							// For v2.0.50727, target Build, Minimal and Debug, this builds cmd.exe
							// /k ""%%windir%%\Microsoft.NET\Framework\v2.0.50727\MSBuild.exe" "%1"
							// /t:Build /v:m /p:Configuration=Debug" & exit.
							cmdBuilder.Append("cmd.exe /k \"\"%%windir%%\\Microsoft.NET\\Framework\\" + extension.DotNetVersion + "\\MSBuild.exe\" \"%1\" ");
							cmdBuilder.Append("/t:" + t.MSBuildTarget + " ");
							cmdBuilder.Append("/v:" + MSBuildConvertions.VerbosityEnumToString(t.Verbosity) + " ");
							cmdBuilder.Append("/p:Configuration=" + MSBuildConvertions.ConfigurationEnumToString(t.Configuration));
							if (t.ShowErrorList) {
								// The logger DLL is expected in the same directory as the
								// executing assembly.
								string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
								cmdBuilder.Append(" /l:MSBuildErrorListLogger,\"" + location + @"\MSBuildShellExtension.dll" + "\"");
							}
							cmdBuilder.Append("\" & exit");
							// The empty value name writes the key's default value, which holds the
							// command text.
							Registry.SetValue(targetKey.ToString(), "", cmdBuilder.ToString());
							targetKey.Close();
							
						}						
					}
					// Targets queued for removal lose their menu entries here. Clearing the list
					// afterwards stops Modified from reporting pending deletions.
					foreach (Target t in extension.ToDeleteTargets) {
                        DeleteSubKeyIfExists(shell, t.Title);
					}
					extension.ToDeleteTargets.Clear();
					shell.Close();
				}
				extKey.Close();
			}
		}

		/// <summary>
		/// Gets the list of extensions.
		/// </summary>
		/// <param name="targets">The currently existing targets.</param>
		/// <returns>The list of extensions</returns>
		public IList<Extension> GetExtensions(IList<Target> targets) {
			IDictionary<string, Target> targetsByTitle = new Dictionary<string, Target>();
			foreach (Target t in targets) {
				// A deleted target gives way to a target added again under its title.
				if (!t.Deleted || !targetsByTitle.ContainsKey(t.Title)) {
					targetsByTitle[t.Title] = t;
				}
			}
			IList<Extension> ret = new List<Extension>();
			RegistryKey extKey = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension\\Extensions");
			foreach (string s in extKey.GetSubKeyNames()) {
				string key = extKey + @"\" + s;
				string targetList = (string)Registry.GetValue(key, "Targets", null);
				IList<Target> includedTargets = new List<Target>();
				string[] includedTargetNames = targetList.Split(';');
				// Splitting "" yields one empty element, so this test skips lookup when no targets
				// are stored.
				if (includedTargetNames.Length != 1 || !includedTargetNames[0].Equals("")) {
					foreach (string includedTargetName in includedTargetNames) {
						// Names absent from the passed-in list, such as a target missing from it,
						// are dropped without error.
						if (targetsByTitle.ContainsKey(includedTargetName)) {
							includedTargets.Add(targetsByTitle[includedTargetName]);
						}
					}
				}
				string dotNetVersion = (string)Registry.GetValue(key, "DotNetVersion", null);
				Extension extension = new Extension(s, dotNetVersion, includedTargets);
				ret.Add(extension);
			}
			extKey.Close();
			return ret;
		}
		#endregion
		#region Utility methods
		/// <summary>
		/// Deletes a given subkey if it exists
		/// </summary>
		private static void DeleteSubKeyIfExists(RegistryKey key, string subKeyName) {
			// The name comparison is ordinal and case-sensitive, so a subkey whose name differs
			// only in case is not deleted.
			foreach (string s in key.GetSubKeyNames()) {
				if (s.Equals(subKeyName)) {
					key.DeleteSubKeyTree(subKeyName);
				}
			}
		}

		/// <summary>
		/// Deletes a given SubValue if it exists
		/// </summary>
		private static void DeleteSubValueIfExists(RegistryKey key, string value) {
			// Same case-sensitive match as DeleteSubKeyIfExists, applied to values instead of
			// subkeys.
			foreach (string s in key.GetValueNames()) {
				if (s.Equals(value)) {
					key.DeleteValue(value);
				}
			}
		}
		/// <summary>
		/// Stores the title as SelectedTemplate, which GetActiveEditorName returns and GetEditors
		/// uses to set the default flag.
		/// </summary>
		public void SaveDefaultEditor(Editor editor) {
			RegistryKey settingsKey = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension");
			Registry.SetValue(settingsKey.ToString(), "SelectedTemplate", editor.Title);
			settingsKey.Close();
		}

		/// <summary>
		/// Writes an empty string rather than removing the value, so GetActiveEditorName returns ""
		/// and not its fallback name.
		/// </summary>
		public void DeleteDefaultEditor() {
			RegistryKey settingsKey = Registry.CurrentUser.OpenSubKey("Software\\Valnorex\\MSBuildShellExtension");
			Registry.SetValue(settingsKey.ToString(), "SelectedTemplate", "");
			settingsKey.Close();
		}
		#endregion
    }
}
