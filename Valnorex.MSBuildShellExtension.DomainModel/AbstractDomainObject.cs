namespace Valnorex.MSBuildShellExtension.DomainModel {
	/// <summary>
	/// The base for Targets, extensions etc.
	/// </summary>
	public abstract class AbstractDomainObject {
        #region Fields
		protected bool deleted;
		
        protected bool modified;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the deleted flag. Settings marked as deleted are not included in
		/// the resulting returned list in the Facade. To handle deleting and adding
		/// we set a deleted flag instead and discards affected settings in the
		/// end of the lifecycle.
		/// </summary>
		public bool Deleted {
            get { return deleted; }
            set {
				deleted = value;
				// Setting Deleted to true always marks the object modified so Save removes it;
				// setting it back to false leaves modified as it is.
				if (deleted) {
					modified = true;
				}
			}
		}

		/// <summary>
		/// Gets a flag indicating whether this object has been modified.
		/// </summary>
		public virtual bool Modified {
			get { return modified; }
			set { this.modified = value; }
        }
		#endregion
    }
}
