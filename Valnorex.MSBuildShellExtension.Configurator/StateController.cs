namespace Valnorex.MSBuildShellExtension.Configurator
{
    public class StateController
    {
        /// <summary>
        /// Activates the given state.
        /// </summary>
        public static void ChangeState(IState state)
        {
            state.Activate();
        }
    }
}
