/*
 * Contract for loading and saving editors, and for loading targets and extensions;
 * ConfigRegistryProvider implements it against the current user's registry.
 */
using System.Collections.Generic;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    public interface IConfigProvider
    {
        IList<Editor> GetEditors();
        string        GetActiveEditorName();
        void          SaveEditor(Editor editor);
        void          SaveDefaultEditor(Editor editor);
        void          DeleteDefaultEditor();

        IList<Target> GetTargets();

        IList<Extension> GetExtensions();
    }
}
