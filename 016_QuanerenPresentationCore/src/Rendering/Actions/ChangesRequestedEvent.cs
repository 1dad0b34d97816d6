/*
 * An action carrying a required, non-null request parameter and a cancellation token.
 * DebugInformation prints the parameter through string formatting, for example "Parameter: "
 * followed by the parameter's string form.
 */
using System;
using System.Threading;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action carrying a request for changes.
    /// </summary>
    public class ChangesRequestedEvent : PrecedingAction
    {
        #region Constructors/Destructors

        public ChangesRequestedEvent(object parameter, CancellationToken cancellationToken)
        {
            // A null parameter throws ArgumentNullException; the token is a struct and is stored
            // as given, including an uncancellable default token.
            Parameter = parameter ?? throw new ArgumentNullException("parameter");
            CancellationToken = cancellationToken;
        }

        #endregion

        #region Properties

        public object Parameter { get; }

        public CancellationToken CancellationToken { get; }

        public override string DebugInformation
        {
            get { return string.Format("{0}: {1}", nameof(Parameter), Parameter); }
        }

        #endregion
    }
}
