using System.Collections.Generic;

namespace Valnorex.MSBuildShellExtension.DomainModel  {
	/// <summary>
	/// Represents an extension for which MSBuild targets are attached.
	/// </summary>
	public class Extension : AbstractDomainObject {
	
		#region Fields
		private readonly string fileExtension;
		private string dotNetVersion;
		private readonly IList<Target> targets;
		private IList<Target> toDeleteTargets;
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Indicates whether an attribute has been modified or a sub-object modifed
		/// </summary>
		public override bool Modified {
			// Changes to any included target, or a pending removal, count as a change to the
			// extension so its shell commands are regenerated.
			get {
				if (modified) {
					return true;
				}
				// Targets must not be null here; the constructor stores the list it was given
				// without checking it.
				foreach (Target t in Targets) {
					if (t.Modified) {
						return true;
					}
				}
				// A non-empty removal list alone makes the extension count as modified.
				if (ToDeleteTargets != null && ToDeleteTargets.Count > 0) {
					return true;
				}
				return false;	
			}
		}
		/// <summary>
		/// Gets the extensionname, e.g. "cs".
		/// </summary>
		public string FileExtension {
			get { return fileExtension; }
		}

		/// <summary>
		/// Gets or sets the version of the .NET framework used for execution.
		/// </summary>
		public string DotNetVersion {
			get { return dotNetVersion; }
			set {
				// Writing the same value again does not mark the extension modified.
				if (dotNetVersion != value) {
					modified = true;
					dotNetVersion = value;
				}
			}
		}

		/// <summary>
		/// Gets the included targets.
		/// </summary>
		public IList<Target> Targets {
			get { return targets; }
		}

		/// <summary>
		/// Gets or sets the list of targets that should be deleted. We need to keep track
        /// of this because we kept previously included targets hanging around
        /// if the file context manu was not reinstalled (some users do not
        /// allow this to be reinstalled since used options are lost when
        /// uninstalling.)
		/// </summary>
		public IList<Target> ToDeleteTargets {
			get { return toDeleteTargets; }
			set { toDeleteTargets = value; }
		}

		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Designated constructor.
		/// </summary>
		internal Extension(string fileExtension, string dotNetVersion, IList<Target> targets) {
			this.fileExtension = fileExtension;
			this.dotNetVersion = dotNetVersion;
			// The list is stored, not copied, so later changes by the caller show through Targets.
			this.targets = targets;
			// Starts empty so Modified and SaveExtension can read it without a null check.
			this.toDeleteTargets = new List<Target>();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns a string representation of an extension
		/// </summary>
		public override string ToString() {
			return fileExtension;
		}
		#endregion
	}
}
