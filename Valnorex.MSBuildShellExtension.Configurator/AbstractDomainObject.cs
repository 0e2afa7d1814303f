using System.Linq;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// Representation of a domain object. Such an object keeps track of wether itself 
    /// is modified or if it should be deleted. Concrete subclasses MUST update the modified
    /// field on the ancestor for this logic to work correctly.
    /// </summary>
    public abstract class AbstractDomainObject
    {
        /// <summary>
        /// Denotes if the object is to be deleted from the registry.
        /// If this property is set to <code>true</code> then the <code>Modified</code> property will
        /// also be set to <code>true</code>.
        /// </summary>
        /// <seealso cref="Modified"/>
        protected bool deleted = false;
        /// <summary>
        /// Setting true also marks the object modified; setting false leaves Modified unchanged.
        /// </summary>
        public bool Deleted
        {
            get { return deleted; }
            set
            {
                deleted = value;
                if (deleted)
                    modified = true;
            }
        }

        /// <summary>
        /// Denotes if the object needs to be saved.
        /// </summary>
        protected bool modified = false;

        /// <summary>
        /// Gets or sets whether the object needs to be saved.
        /// </summary>
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }
    }
}
