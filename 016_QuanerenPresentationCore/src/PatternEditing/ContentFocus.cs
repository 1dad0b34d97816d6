/*
 * Moves keyboard focus when the mouse enters an attached control in the active window. MouseLeave
 * records the currently keyboard-focused Control in one static field shared by every attached
 * instance, except when the control being left is an EditorView. MouseEnter then restores focus to
 * that element if it sits inside the entered control, or else asks the control's IFocusable
 * DataContext to focus itself. The Enabled attached property defaults to false, and changes on a
 * Control are passed to BooleanPropertyBehaviorHelper along with GetEnabled.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Behaviors;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// A behavior supporting <see cref="IFocusable"/> DataContexts with MouseEnter events.
    /// </summary>
    public class ContentFocus : System.Windows.Interactivity.Behavior<Control>
    {
        #region Variables
        
        /// <summary>
        /// Dependency property storage for the Enabled GUI Parameter
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled",
                typeof (bool), typeof (ContentFocus),
                new UIPropertyMetadata(false, OnEnabledChanged));

        /// <summary>
        /// Static, so a focus recorded on leaving one control can be restored on entering another;
        /// null until the first MouseLeave that sees a focused Control.
        /// </summary>
        private static Control _lastFocusedElement; 

        #endregion

        #region Methods
        private static void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
        {
            var control = (Control) sender;
            // Stops hovering over a window that is not active from moving focus.
            if (!control.FindAncestor<Window>().IsActive)
            {
                return;
            }

            // Restore only an element that lies inside the entered control and is still enabled;
            // returning here means the DataContext is not asked to focus as well.
            if (_lastFocusedElement != null && 
                control.IsAncestorOf(_lastFocusedElement) && 
                _lastFocusedElement.IsEnabled)
            {
                _lastFocusedElement.Focus();
                return;
            }

            // A DataContext that does not implement IFocusable leaves focus unchanged.
            var focusable = control.DataContext as IFocusable;
            if (focusable == null)
            {
                return;
            }

            focusable.Focus();
        }

        /// <summary>
        /// Called after the behavior is attached to the <see cref="Behavior{T}.AssociatedObject"/>.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The handlers are static, so the same delegates can be removed in OnDetaching.
            AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
        }

        private static void AssociatedObject_MouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            // Leaving an EditorView keeps the previously recorded element; otherwise the field is
            // overwritten, with null when keyboard focus is not on a Control.
            if (!(sender as Control is EditorView))
            {
                _lastFocusedElement = Keyboard.FocusedElement as Control;
            }
        }

        /// <summary>
        /// Called when the behavior is being detached from its <see cref="Behavior{T}.AssociatedObject" />.
        /// </summary>
        protected override void OnDetaching()
        {
            // Removes the same static handlers added in OnAttached so a detached control no longer
            // reads or writes the shared field.
            AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
            base.OnDetaching();
        }

        private static void OnEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Values set on non-Control objects are ignored.
            if (!(obj is Control))
            {
                return;
            }

            BooleanPropertyBehaviorHelper.OnPropertyChanged(obj, typeof(ContentFocus), GetEnabled);
        }

        /// <summary>
        /// Gets the Enabled property.
        /// </summary>
        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        /// <summary>
        /// Sets the Enabled property.
        /// </summary>
        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        } 
        #endregion
    }
}
