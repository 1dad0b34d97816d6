using System;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Carries the edit mode action a source requests on its data grid.
    /// </summary>
    public class DataGridEditModeByRequestEventArgs : EventArgs
    {
        public DataGridEditModeByRequestEventArgs(DataGridEditModeByRequestAction action)
        {
            Action = action;
        }

        public DataGridEditModeByRequestAction Action { get; }
    }
}
