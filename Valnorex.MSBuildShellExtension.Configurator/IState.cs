namespace Valnorex.MSBuildShellExtension.Configurator
{
    ///<summary>
    /// The interface that all states must inherit. Acts as a contract for implementing state.
    ///</summary>
    public interface IState
    {
        void Activate();
    }
}
