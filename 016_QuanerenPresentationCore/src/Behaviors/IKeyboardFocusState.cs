namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Interface the indicates if a source object has, or can, maintain keyboard focus state.
    /// </summary>
    public interface IKeyboardFocusState
    {
        /// <summary>
        /// The source argument identifies which element gained or lost focus.
        /// </summary>
        void GotKeyboardFocus(object source);
        void LostKeyboardFocus(object source);
    }
}
