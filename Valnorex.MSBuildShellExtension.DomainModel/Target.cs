namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// Represents a context menu target for MSBuild.
	/// </summary>
	public class Target : AbstractDomainObject {
	
		#region Fields
		/// <summary>
		/// The title is the registry subkey name and the menu entry, so it is read-only; renaming
		/// means deleting and adding a target.
		/// </summary>
		private readonly string title;
		private string target;
		private Verbosity verbosity;
		private Configuration configuration;	
		private bool showErrorList;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Designated constructor.
		/// </summary>
		internal Target(string title, string target, Verbosity verbosity, 
            Configuration configuration, bool showErrorList) {
			this.title = title;
			this.target = target;
			this.verbosity = verbosity;
			this.configuration = configuration;
			this.showErrorList = showErrorList;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets the title of this target. Title is what is displayed
		/// in the context menu.
		/// </summary>
		public string Title {
			get { return title; }
		}
		
		/// <summary>
		/// Gets or sets the name of the MSBuild target.
		/// </summary>
		public string MSBuildTarget {
			get { return target; }
			set {
				// Unlike the other setters, this marks the target modified even when the value is
				// unchanged.
				modified = true;
				target = value;
			}
		}

		/// <summary>
		/// Gets or sets the Verbosity to run MSBuild with.
		/// </summary>
		public Verbosity Verbosity {
			get { return verbosity; }
			set {
				// Only an actual change marks the target modified, so Save skips unchanged
				// targets.
				if (verbosity != value) {
					modified = true;
					verbosity = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Configuration to run MSBuild with.
		/// </summary>
		public Configuration Configuration {
			get { return configuration; }
			set {
				if (configuration != value) {
					modified = true;
					configuration = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the ms build error logger should be shown or not.
		/// </summary>
		public bool ShowErrorList {
			get { return showErrorList; }
			set {
				if (showErrorList != value) {
					modified = true;
					showErrorList = value;
				}
			}
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Returns a string representation of this target. Same as Title.
		/// </summary>
		public override string ToString() {
			return Title;
		}
		#endregion
	}
}
