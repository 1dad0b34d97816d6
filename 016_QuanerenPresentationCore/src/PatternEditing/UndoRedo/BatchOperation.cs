/*
 * Holds a titled pair of entity visual lists, removed and added, plus a function that performs the
 * change and returns the operation that reverses it. Invoke hands the title and both lists to that
 * function. The With methods build copies that keep the title and the function but take new lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.UndoRedo
{
    /// <summary>
    /// Describes a pattern-level oeration executed as a unit, and perhaps revocable. 
    /// </summary>
    public class BatchOperation : Operation
    {
        private readonly Func<string, ReadOnlyCollection<EntityVisual>, ReadOnlyCollection<EntityVisual>, BatchOperation> _function;

        public BatchOperation(
            string header, 
            IEnumerable<EntityVisual> removed, 
            IEnumerable<EntityVisual> added,
            Func<string, ReadOnlyCollection<EntityVisual>, ReadOnlyCollection<EntityVisual>, BatchOperation> function)
            : base(new BasicOperationReport(header), null)
        {
            // Both sequences are copied into read-only lists here, so a null sequence throws at
            // construction.
            Removed = removed.ToList().AsReadOnly();
            Added = added.ToList().AsReadOnly();
            _function = function;
        }

        public override Operation Invoke()
        {
            // The caller should keep the operation the function returns, not this instance, for
            // the opposite direction.
            return _function(Report.Title, Removed, Added);
        }

        /// <summary>
        /// Note the parameter order: added comes first here but second in the constructor.
        /// </summary>
        public BatchOperation With(IEnumerable<EntityVisual> added, IEnumerable<EntityVisual> removed)
        {
            return new BatchOperation(Report.Title, removed, added, _function);
        }

        public BatchOperation WithAdded(IEnumerable<EntityVisual> added)
        {
            return new BatchOperation(Report.Title, Removed, added, _function);
        }

        public BatchOperation WithRemoved(IEnumerable<EntityVisual> removed)
        {
            return new BatchOperation(Report.Title, removed, Added, _function);
        }
        
        public ReadOnlyCollection<EntityVisual> Removed { get; private set; }

        public ReadOnlyCollection<EntityVisual> Added { get; private set; }
    }
}
