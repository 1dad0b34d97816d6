using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Inputs
{
    /// <summary>
    ///     Represents a KeyBinding that can be configured
    /// </summary>
    public class ConfigurableKeyBinding : KeyBinding
    {
        /// <summary>
        /// Holds the real gesture while the binding is disabled. It is null whenever the binding is
        /// enabled.
        /// </summary>
        private InputGesture _cachedGesture = null;

        /// <summary>
        ///     Identifies the <see cref="IsEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.Register("IsEnabled", typeof (bool), typeof (ConfigurableKeyBinding), new PropertyMetadata(true, OnIsEnabledChanged));

        /// <summary>
        ///      Gets / sets whether the key binding is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        ///     Manages switch between the enabled and disabled gesture
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ConfigurableKeyBinding) d).OnIsEnabledChanged();
        }

        /// <summary>
        ///     Manages switch between the enabled and disabled gesture
        /// </summary>
        private void OnIsEnabledChanged()
        {
            // Disabling swaps in a gesture for Key.None, so the binding stays in its collection
            // but matches no real key. Re-enabling restores the saved gesture.
            if(IsEnabled)
            {
                // The null check covers the case where the binding is enabled without having been
                // disabled first. In that case the current gesture is left as it is.
                if (_cachedGesture != null)
                {
                    Gesture = _cachedGesture;
                    _cachedGesture = null;
                }
            }
            else
            {
                // If the binding is disabled twice in a row, this line caches the Key.None gesture
                // and the original gesture is lost.
                _cachedGesture = Gesture;
                Gesture = new KeyGesture(Key.None);
            }
        }
    }
}
