using System.Linq;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    public enum Verbosity
    {
        Quiet, Minimal, Normal, Detailed, Diagnostic
    }

    public enum Configuration
    {
        Debug, Release
    }

    /// <summary>
    /// Domain object of a target to map to the
    /// 'HKEY_CURRENT_USER\...\Valnorex\MSBuildShellExtension\Targets'-entry.
    /// </summary>
    public class Target : AbstractDomainObject
    {
        private string title;
        private string target;
        private Verbosity verbosity;
        private Configuration configuration;
        private bool showErrorList;

        /// <summary>
        /// Constructor for target with properties set from the registry.
        /// </summary>
        /// <param name="title">Title for this target.</param>
        /// <param name="target">The build file targets (eg. Clean; Build) this target represents.</param>
        /// <param name="verbosity">Verbosity with which targets should be built.</param>
        /// <param name="configuration">The active build configuration for these targets.</param>
        /// <param name="showErrorList">Show MSBuild errors in Visual Studio's error list.</param>
        public Target(string title, string target, Verbosity verbosity, Configuration configuration, bool showErrorList)
        {
            this.title = title;
            this.target = target;
            this.verbosity = verbosity;
            this.configuration = configuration;
            this.showErrorList = showErrorList;
        }


        /// <summary>
        /// The title of this target.
        /// </summary>
        public string Title { get { return title; } }

        /// <summary>
        /// The MSBuild target of this target set to build when executed.
        /// </summary>
        public string MSBuildTarget { get { return target; } set { modified = true; target = value; } }

        /// <summary>
        /// Determines the verbosity level output of from MSBuild.
        /// </summary>
        public Verbosity Verbosity { get { return verbosity; } set { if (this.verbosity != value) { modified = true; this.verbosity = value; } } }

        /// <summary>
        /// Determines the build configuration of the targets.
        /// </summary>
        public Configuration Configuration { get { return configuration; } set { if (this.configuration != value) { modified = true; this.configuration = value; } } }


        /// <summary>
        /// Determines if the Visual Studio IDE specific error list logger should be output.
        /// </summary>
        public bool ShowErrorList { get { return showErrorList; } set { modified = true; this.showErrorList = value; } }

        public override string ToString()
        {
            return this.Title;
        }
    }
}
