/*
 * Holds one editor template: its title, the command line stored as its registry value data, and
 * whether it is the selected editor; ToString shows the title.
 */
namespace Valnorex.MSBuildShellExtension.Configurator
{
    public class Editor : AbstractDomainObject
    {
        private string title;
        private string targetAndArguments;
        private bool defaultEditor;

        public Editor(string title, string targetAndArguments, bool defaultEditor)
        {
            this.title = title;
            this.targetAndArguments = targetAndArguments;
            this.defaultEditor = defaultEditor;
        }

        /// <summary>
        /// None of these setters sets Modified, unlike Target's, so SaveEditor writes an edit only
        /// after the caller marks the editor modified.
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string TargetAndArguments
        {
            get { return targetAndArguments; }
            set { targetAndArguments = value; }
        }

        public bool DefaultEditor
        {
            get { return defaultEditor; }
            set { defaultEditor = value; }
        }

        public override string ToString()
        {
            return title;
        }
    }
}
