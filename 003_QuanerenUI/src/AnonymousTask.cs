using System;

namespace Quaneren.UI
{
    /// <summary>
    /// An undo step made of delegates: one undo and one redo delegate, or a single delegate that
    /// serves both (it reverses itself on every run).
    /// </summary>
    public class AnonymousTask : Quaneren.UI.Task
    {
        public delegate void Doer();

        private readonly string _description;
        private readonly Doer _undo;
        private readonly Doer _redo;

        public AnonymousTask(string description, Doer toggle)
            : this(description, toggle, toggle)
        {
        }

        public AnonymousTask(string description, Doer undo, Doer redo)
        {
            _description = description;
            _undo = undo;
            _redo = redo;
        }

        /// <summary>For a change the caller has already made: with done set, it is not made again.</summary>
        public AnonymousTask(string description, Doer undo, Doer redo, bool done)
            : this(description, undo, redo)
        {
            if (!done)
                _redo();
        }

        public override string Description
        {
            get { return _description; }
        }

        public override void Undo()
        {
            _undo();
        }

        public override void Redo()
        {
            _redo();
        }
    }
}
