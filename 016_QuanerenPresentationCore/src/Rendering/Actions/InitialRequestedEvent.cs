/*
 * Carries a parameter and a cancellation token as an action; unlike ChangesRequested, the
 * parameter is not checked, so null is accepted.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class InitialRequestedEvent : PrecedingAction
    {
        #region Constructors
        public InitialRequestedEvent(object parameter, System.Threading.CancellationToken cancellationToken)
        {
            Parameter = parameter;
            CancellationToken = cancellationToken;
        }
        #endregion

        #region Properties
        public object Parameter { get; }
        public System.Threading.CancellationToken CancellationToken { get; }
        #endregion
    }
}
