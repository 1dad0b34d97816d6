using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.UndoRedo
{
    /// <summary>
    /// Describes one entry of the undo/redo history to the user (title, description, image and
    /// details), with optional actions run after the entry is undone or redone.
    /// </summary>
    public abstract class OperationReport
    {
        private int _itemCount = -1;

        protected OperationReport()
        {
        }

        /// <summary>
        /// Either action may be null when there is nothing to run after an undo or redo.
        /// </summary>
        protected OperationReport(Action undoAction, Action redoAction)
        {
            UndoAction = undoAction;
            RedoAction = redoAction;
        }

        public abstract string Title { get; }

        public abstract string Description { get; }

        public abstract string ImageName { get; }

        public abstract string Details { get; }

        /// <summary>
        /// A locked entry can't be undone past.
        /// </summary>
        public virtual bool IsLocked => false;

        public virtual bool IsDataModelChanged => true;

        /// <summary>
        /// Runs after the operation of this report was undone.
        /// </summary>
        public Action UndoAction { get; }

        /// <summary>
        /// Runs when the operation of this report is added to the history and after it is redone.
        /// </summary>
        public Action RedoAction { get; }

        /// <summary>
        /// Records the items the operation acted on, which decide between the singular and plural
        /// title in <see cref="GetTitle"/>.
        /// </summary>
        protected void SetItems<T>(IReadOnlyCollection<T> items)
        {
            _itemCount = items?.Count ?? -1;
        }

        /// <summary>
        /// The singular title when exactly one item was set, otherwise the plural one.
        /// </summary>
        protected string GetTitle(string singular, string plural)
        {
            return _itemCount == 1 ? singular : plural;
        }

        /// <summary>
        /// A report carrying the given details; reports that take no details return themselves.
        /// </summary>
        public virtual OperationReport WithDetails(object details)
        {
            return this;
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
