/*
 * Records a pattern replacement as an undoable operation that keeps the old and new patterns and
 * hands its work to a supplied function. Invoke passes the operation itself and both patterns to
 * that function and returns whatever operation it produces.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Core.PatternEditing.UndoRedo
{
    /// <summary>
    /// Describes a pattern-level oeration executed as a unit, and perhaps revocable. 
    /// </summary>
    public class ReplaceOperation : Operation
    {
        private readonly Pattern _oldPattern;
        private readonly Pattern _newPattern;
        private readonly ReplaceFunction _function;

        public ReplaceOperation(string header, Pattern oldPattern, Pattern newPattern, ReplaceFunction function)
            : base(new BasicOperationReport(header), null)
        {
            // Only the function is checked here, so either pattern may be null.
            if (function == null)
                throw new NullReferenceException("Replace operation requires a non-null function delegate.");
            _oldPattern = oldPattern;
            _newPattern = newPattern;
            _function = function;
        }

        public override Operation Invoke()
        {
            return _function(this, _oldPattern, _newPattern);
        }

        public Pattern OldPattern
        {
            get { return _oldPattern; }
        }

        public Pattern NewPattern
        {
            get { return _newPattern; }
        }
    }
}
