/*
 * Holds one editor template's title, command text and default flag. Its setters change these
 * fields without setting Modified, so a caller that edits them must also set Modified for
 * SaveEditor to rewrite the registry value.
 */
namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// Represents an editor template.
	/// </summary>
	public class Editor : AbstractDomainObject {
	
		#region Fields
		private string title;
		private string targetAndArguments;
		/// <summary>
		/// Marks the editor whose title is saved as SelectedTemplate.
		/// </summary>
		private bool defaultEditor;
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Designated constructor.
		/// </summary>
		internal Editor(string title, string targetAndArguments, bool defaultEditor) {
			this.title = title;
			this.targetAndArguments = targetAndArguments;
			this.defaultEditor = defaultEditor;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// The title is also the registry value name and the text that ToString returns.
		/// </summary>
		public string Title {
			get { return title; }
			set { title = value; }
		}
		
		public string TargetAndArguments {
			get { return targetAndArguments; }
			set { this.targetAndArguments = value; }
		}
		
		public bool DefaultEditor {
			get { return defaultEditor; }
			set { this.defaultEditor = value; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			return title;
		}
		#endregion
	}
}
