using System;

namespace Quaneren.Presentation.Core.UndoRedo {
    /// <summary>
    /// Defines an operation that accepts a custom action including providing the ability to undo
    /// the action.
    /// </summary>
    /// <typeparam name="T">The type of item passed to action.</typeparam>
    /// <seealso cref="Quaneren.Presentation.Core.UndoRedo.Operation" />
    public class DualActionOperation<T> : Operation {
        private readonly DualActionFunction<T> _function;

        //--------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="DualActionOperation{T}"/> class.
        /// </summary>
        /// <param name="report">The report that is used to explain the operation to the user.</param>
        /// <param name="item">The item being passed to the delegates.</param>
        /// <param name="lastAction">The action to use for undo/go backward. </param>
        /// <param name="nextAction">The action to use for redo/go forward.</param>
        /// <param name="function">The function used to call load the undo/redo actions.</param>
        /// <param name="cleanupAction">The optional action to use when forwarding says you should cleanup <see cref="Operation.Cleanup" />.</param>
        public DualActionOperation(OperationReport report, T item, Action<T> lastAction,
            Action<T> nextAction, DualActionFunction<T> function, CleanupAction cleanupAction = null)
            : base(report, cleanupAction) {
            // Item may be null or default; it is handed unchanged to both actions, so they must
            // accept that value.
            Item = item;
            // Both actions are required up front so undo and redo can never reach a missing
            // delegate later.
            LastAction = lastAction ?? throw new ArgumentNullException(nameof(lastAction));
            NextAction = nextAction ?? throw new ArgumentNullException(nameof(nextAction));
            // The function decides how the paired actions run, so without it Invoke would have no
            // way to execute anything.
            _function = function ?? throw new ArgumentNullException(nameof(function));
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets the item being passed to the undo and redo actions.
        /// </summary>
        public T Item { get; }

        /// <summary>
        /// Gets the action to use for undo/moving backwards.
        /// </summary>
        public Action<T> LastAction { get; }

        /// <summary>
        /// Gets the action to use for redo/moving forwards.
        /// </summary>
        public Action<T> NextAction { get; }

        //--------------------------------------------------------------------------
        /// <inheritdoc />
        public override Operation Invoke() => _function.Invoke(this, Item, LastAction, NextAction);
    }
}
