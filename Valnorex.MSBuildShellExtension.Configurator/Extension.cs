using System.Collections.Generic;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// Domain object of an extension to map to the
    /// 'HKEY_CURRENT_USER\...\Valnorex\MSBuildShellExtension\Extensions\&lt;Extension&gt;'-entry.
    /// </summary>
    public class Extension : AbstractDomainObject
    {
        /// <summary>
        /// Holds one file extension's subkey name and the targets attached to it.
        /// </summary>
        private string fileExtension;
        private IList<Target> targets;
        /// <summary>
        /// Starts empty for every instance; targets for removal are collected here apart from
        /// Targets.
        /// </summary>
        private IList<Target> toDeleteTargets;

        /// <summary>
        /// The actual FileExtentions e.g. .buildfile;
        /// </summary>
        public string FileExtension
        {
            get { return fileExtension; }
        }

        /// <summary>
        /// A list of <code>Target</code> to be executed for the designated 
        /// <code>FileExtension</code>s.
        /// </summary>
        public IList<Target> Targets
        {
            // The list passed in is stored and returned as is, so changes through this property
            // change the caller's list too.
            get { return targets; }
        }

        /// <summary>
        /// A list of <code>Target</code> to be removed for the designated 
        /// <code>FileExtension</code>s.
        /// </summary>
        public IList<Target> ToDeleteTargets
        {
            get { return toDeleteTargets; }
            set { toDeleteTargets = value; }
        }

        /// <summary>
        /// Creates an instance of <code>Extension</code>.
        /// </summary>
        /// <param name="fileExtension">Defines the FileExtensions for this extension e.g. .buildfile</param>
        /// <param name="targets">A list of <code>Target</code> to be executed for the designated 
        /// <code>FileExtensions</code></param>
        public Extension(string fileExtension, IList<Target> targets)
        {
            this.fileExtension = fileExtension;
            this.targets = targets;
            this.toDeleteTargets = new List<Target>();
        }

        /// <summary>
        /// Overridden <code>ToString</code> which returns the <code>FileExtension</code> which
        /// this extension refers to.
        /// </summary>
        /// <returns>An <code>FileExtension</code> string e.g. .buildfile</returns>
        public override string ToString()
        {
            return fileExtension;
        }
    }
}
