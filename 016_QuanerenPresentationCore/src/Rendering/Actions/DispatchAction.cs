/*
 * Wraps a required delegate as an action; a null delegate throws ArgumentNullException.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class DispatchAction : PrecedingAction
    {
        #region Constructors
        public DispatchAction(Action action)
        {
            Action = action ?? throw new ArgumentNullException(nameof(action));
        }
        #endregion

        #region Properties
        public Action Action { get; }
        /// <summary>
        /// GetType on an Action delegate names the delegate type, not the method it points to.
        /// </summary>
        public override string DebugInformation => $"{nameof(Action)}: {Action.GetType()}";
        #endregion
    }
}
