using System;

namespace Quaneren.Presentation.Core.UndoRedo
{
    /// <summary>
    /// Carries the report of the operation that was undone or redone.
    /// </summary>
    public class UndoRedoEventArgs : EventArgs
    {
        public UndoRedoEventArgs(OperationReport report)
        {
            Report = report;
        }

        public OperationReport Report { get; }
    }
}
