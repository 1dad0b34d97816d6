/*
 * Carries a change request as an action: a required parameter and the cancellation token supplied
 * with it.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ChangesRequested : PrecedingAction
    {
        #region Constructors
        public ChangesRequested(object parameter, System.Threading.CancellationToken cancellationToken)
        {
            // Null is rejected here, unlike InitialRequestedEvent, which accepts a null parameter.
            Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
            CancellationToken = cancellationToken;
        }
        #endregion

        #region Properties
        public object Parameter { get; }
        public System.Threading.CancellationToken CancellationToken { get; }
        /// <summary>
        /// Shows the parameter through its ToString.
        /// </summary>
        public override string DebugInformation => $"{nameof(Parameter)}: {Parameter}";
        #endregion
    }
}
