/*
 * Undoable task that adds a fixed set of copies to a copy collection on Redo and removes them on
 * Undo, calling InvalidatePatterns on the pattern collection after either step.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;

namespace Quaneren.UI
{
    public class MakeCopyTask : Task
    {
        private List<Copy> _copies;
        private CopyCollection _owner;
        private PatternCollection _pats = null;

        public MakeCopyTask(CopyCollection owner, IEnumerable<Copy> copies, PatternCollection pats)
        {
            _pats = pats;
            _copies = new List<Copy>(copies);
            // The copies are captured into a list here, so later changes to the caller's sequence
            // do not affect the task; an empty set throws before owner is checked.
            if (!(_copies.Count > 0))
                throw new System.ArgumentException("Must have at least one copy for task.", "copies");

            _owner = owner;
            if (_owner == null)
                throw new System.ArgumentNullException("owner", "Owner cannot be null.");
        }

        public override void Undo()
        {
            foreach (Copy copy in _copies)
                _owner.Remove(copy);
            _pats.InvalidatePatterns();
        }

        public override void Redo()
        {
            foreach (Copy copy in _copies)
                _owner.Add(copy);
            _pats.InvalidatePatterns();
        }

        public override string Description
        {
            get
            {
                return (_copies.Count > 1) ? "Drop Patterns" : "Drop Pattern";
            }
        }

    }

}
