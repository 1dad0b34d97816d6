/*
 * An undoable operation whose Invoke runs the function given at construction and returns that
 * function's result; the header goes into its report.
 */
using System;
using Quaneren.Presentation.Core.UndoRedo;


namespace Quaneren.Presentation.Core.PatternEditing.Tools.Coordinates
{
    public class OriginOperation : Operation
    {
        private readonly Func<Operation> _function;

        public OriginOperation(string header, Func<Operation> function)
        : base(new BasicOperationReport(header))
        {
            _function = function;
        }

        public override Operation Invoke()
        {
            return _function();
        }
    }
}
