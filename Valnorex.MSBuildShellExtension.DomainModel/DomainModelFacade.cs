using System;
using System.Collections.Generic;
using Microsoft.Win32;

/* Config:
 * (root)
 *    "SelectedTemplate" = <templatename>      // Default editor name
 * Templates
 *    <templatename> = <targetandarguments>    // Editor list
 * Targets
 *    <title>
 *       "MSBuildTarget" = "Build"
 *       "Verbosity" = <Verbosity>
 *       "Configuration" = <Configuration>
 *       "ShowLogger" = <true|false>
 * Extensions
 *    <fileextension>
 *       "Targets" = <target>;<target>...
 *       "DotNetVersion" = <version>
 */

namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// Contains the applications settings and is the entry point into the
	/// application. Follows the Singleton patern.
	/// </summary>
	public class DomainModelFacade {

		#region Fields
		/// <summary>
		/// Created on first use by Instance; the check there is not locked, so first access is
		/// expected from one thread.
		/// </summary>
		private static DomainModelFacade inst;

		/// <summary>
		/// Holds every loaded editor, including ones flagged Deleted, so Save can remove them from
		/// the registry.
		/// </summary>
		private IList<Editor> editors;

		private IList<Target> targets;

		private IList<Extension> extensions;
		#endregion

		#region Singleton
		/// <summary>
		/// Gets the singleton instance of the domain model.
		/// </summary>
		public static DomainModelFacade Instance {
			get {
				if (inst == null) {
					inst = new DomainModelFacade();
				}
				return inst;
			}
		}

		/// <summary>
		/// Creates a new DomainModelFacade instance.
		/// </summary>
		private DomainModelFacade() {
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the list of editors.
		/// </summary>
		public IList<Editor> Editors {
			get {
				// Loaded from the registry once; later reads filter this cached list instead of
				// reading again.
				if (editors == null) {
					ConfigRegistryProvider provider = new ConfigRegistryProvider();
					editors = provider.GetEditors();
				}
				// A new list is returned each time, so adding to or removing from it does not
				// change the model; use AddEditor or set Deleted instead.
				IList<Editor> res = new List<Editor>();
				foreach (Editor editor in editors) {
					if (!editor.Deleted) {
						res.Add(editor);
					}
				}
				return res;
			}
		}

		/// <summary>
		/// Gets the list of targets.
		/// </summary>
		public IList<Target> Targets {
			get {
				if (targets == null) {
					ConfigRegistryProvider provider = new ConfigRegistryProvider();
					targets = provider.GetTargets();
				}
				IList<Target> res = new List<Target>();
				foreach (Target target in targets) {
					if (!target.Deleted) {
						res.Add(target);
					}
				}
				return res;
			}
		}

		/// <summary>
		/// Gets the list of extensions.
		/// </summary>
		public IList<Extension> Extensions {
			get {
				if (extensions == null) {
					ConfigRegistryProvider provider = new ConfigRegistryProvider();
					// Extensions resolve target names against the non-deleted targets, so Targets
					// is loaded first.
					extensions = provider.GetExtensions(Targets);
				}
				IList<Extension> res = new List<Extension>();
				foreach (Extension extension in extensions) {
					if (!extension.Deleted) {
						res.Add(extension);
					}
				}
				return res;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Saves all settings to the registry.
		/// </summary>
		public void Save() {
			ConfigRegistryProvider provider = new ConfigRegistryProvider();
			if (editors != null) {
				// The default editor value is cleared first, so if no editor has DefaultEditor
				// set the stored default stays empty.
				provider.DeleteDefaultEditor();
				foreach (Editor editor in editors) {
					provider.SaveEditor(editor);
				}
			}
			if (targets != null) {
				foreach (Target target in targets) {
					provider.SaveTarget(target);
				}
			}
			// Extensions are also saved when only targets were loaded, because a changed target
			// makes its extension Modified and its shell command must be rewritten.
			if (extensions != null || targets != null) {
				if (extensions == null) {
					// Loading here means the extension list is built against the full target list,
					// including deleted targets, so their menu entries are removed.
					extensions = new ConfigRegistryProvider().GetExtensions(targets);
				}
				foreach (Extension extension in extensions) {
					provider.SaveExtension(extension);
				}
			}
			// Runs after writing, so Modified flags clear only when every save call returned.
			UnModifyAll();
		}

		/// <summary>
		/// Finds the target that has the given title.
		/// </summary>
		/// <param name="title">The title of the sought target.</param>
		/// <returns>The target with the given title.</returns>
		public Target FindTargetByTitle(string title) {
			foreach (Target target in Targets) {
				// Comparison is ordinal and case-sensitive; a title differing only in case is not
				// found and null is returned.
				if (target.Title.Equals(title)) {
					return target;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a new editor.
		/// </summary>
		public Editor AddEditor(string title, string targetAndArguments, bool defaultEditor) {
			Editor editor = new Editor(title, targetAndArguments, defaultEditor);
			// Uses the cached list directly, so Editors must have been read at least once or this
			// throws on a null list.
			editors.Add(editor);
			return editor;
		}

		/// <summary>
		/// Adds a new target.
		/// </summary>
		public Target AddTarget(string title, string target, Verbosity verbosity, Configuration configuration, bool showErrorList) {
			Target t = new Target(title, target, verbosity, configuration, showErrorList);
			// Same precondition as AddEditor: Targets must have been read before this is called.
			targets.Add(t);
			return t;
		}

		/// <summary>
		/// Adds a new extension.
		/// </summary>
		public Extension AddExtension(string fileExtension, string dotNetVersion, IList<Target> includedTargets) {
			Extension e = new Extension(fileExtension, dotNetVersion, includedTargets);
			// Same precondition: Extensions must have been read before this is called.
			extensions.Add(e);
			return e;
		}
	
		/// <summary>
		/// Sets the Modified field to false in all instances.
		/// </summary>
		private void UnModifyAll() {
			// Goes through the filtered properties, so deleted objects keep Modified set to true.
			foreach (Editor editor in Editors) {
				editor.Modified = false;
			}
			foreach (Target target in Targets) {
				target.Modified = false;
			}
			foreach (Extension extension in Extensions) {
				extension.Modified = false;
			}
		}
		#endregion
	
	}
}
