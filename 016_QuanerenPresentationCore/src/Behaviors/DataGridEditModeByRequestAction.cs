namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Defines edit mode actions that can be requested on a data grid.
    /// </summary>
    public enum DataGridEditModeByRequestAction
    {
        /// <summary>
        /// Begin enters edit mode; Cancel and Commit each leave it.
        /// </summary>
        Begin,
        Cancel,
        Commit,
    }
}
