/*
 * Toggles a window between full screen and normal when Ctrl+Shift and a stored key are pressed
 * together. The attached Key property is the entry point: setting it on an element adds a
 * FullScreenWindowOnKey behavior carrying that key to the element's behavior collection, and later
 * changes retarget or remove that behavior. The behavior handles KeyDown on its window. A ribbon
 * window hides its title bar and quick access toolbar, any other window loses its border, and both
 * are maximized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class FullScreenWindowOnKey : Behavior<Window>
    {
        /// <summary>
        /// The key this behavior instance reacts to. It is set by the constructor and rewritten
        /// when the attached Key changes.
        /// </summary>
        public static readonly DependencyProperty StoredKeyProperty =
            DependencyProperty.Register(nameof(StoredKey), typeof(Key), typeof(FullScreenWindowOnKey), new PropertyMetadata(Key.None));

        /// <summary>
        /// Attached property read only by the change callback, which creates and retargets behavior
        /// instances; the key handler reads StoredKey instead.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.RegisterAttached(nameof(Key), typeof(Key), typeof(FullScreenWindowOnKey),
                                                new UIPropertyMetadata(Key.None, OnPropertyKeyChanged));

        /// <summary>
        /// Starts false, so the first matching key press enters full screen.
        /// </summary>
        private bool _isFullScreen;

        public FullScreenWindowOnKey(Key key)
        {
            this.StoredKey = key;
        }

        public Key StoredKey
        {
            get => (Key)this.GetValue(StoredKeyProperty);
            set => this.SetValue(StoredKeyProperty, value);
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must be exactly Ctrl and Shift; adding Alt or the Windows key prevents the
            // toggle.
            if (e.Key != this.StoredKey || Keyboard.Modifiers != (ModifierKeys.Control | ModifierKeys.Shift))
            {
                return;
            }

            this._isFullScreen = !this._isFullScreen;
            if (this.AssociatedObject is RibbonWindow ribbonWindow)
            {
                ribbonWindow.IsTitleBarVisible = !this._isFullScreen;

                if (ribbonWindow.HasRibbon)
                {
                    var ribbon = VisualContentHelper.FindChild<Ribbon>(ribbonWindow);
                    // Queued on the ribbon's dispatcher, so the toolbar moves after this handler
                    // returns. The lambda reads _isFullScreen when it runs, not when it is queued.
                    ribbon?.Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        ribbon.QuickAccessToolBarLocation = this._isFullScreen
                                                                ? QuickAccessToolBarLocation.Hidden
                                                                : QuickAccessToolBarLocation.AboveRibbon;
                    }));
                }
            }
            else
            {
                // Leaving full screen always restores SingleBorderWindow, whatever style the
                // window had before.
                this.AssociatedObject.WindowStyle = this._isFullScreen ? WindowStyle.None : WindowStyle.SingleBorderWindow;
            }

            this.AssociatedObject.WindowState = this._isFullScreen ? WindowState.Maximized : WindowState.Normal;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.KeyDown += this.AssociatedObject_KeyDown;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.KeyDown -= this.AssociatedObject_KeyDown;
            base.OnDetaching();
        }

        private static void OnPropertyKeyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is FrameworkElement))
            {
                return;
            }

            // Reads the new key through the property, which gives the same value as e.NewValue.
            var key = GetKey(obj);

            var behaviors = Interaction.GetBehaviors(obj);
            var behaviorsOfType = behaviors.OfType<FullScreenWindowOnKey>().ToList();

            var behaviorType = typeof(FullScreenWindowOnKey);
            // Creates the behavior through its (Key) constructor via reflection and adds it to the
            // element's Interaction behaviors, which attaches it.
            Action addBehavior = () =>
            {
                var constructor = behaviorType.GetConstructor(new[] { typeof(Key) });
                if (constructor != null)
                {
                    behaviors.Add((Behavior)constructor.Invoke(new object[] { key }));
                }
            };

            // With no behavior of this type yet, one is added carrying the new key. For example,
            // setting Key to F11 adds a behavior with StoredKey F11.
            if (behaviorsOfType.Count == 0)
            {
                addBehavior();
                return;
            }

            // Later changes only act on behaviors whose stored key equals the old key: None
            // detaches and removes them, any other key replaces their stored key.
            var oldKey = (Key)e.OldValue;
            // Continuing the example, changing F11 to F12 retargets the behavior whose StoredKey
            // is F11, and changing it to None detaches and removes it. Enumeration runs over the
            // separate behaviorsOfType list, so removing from behaviors inside the loop is
            // allowed.
            foreach (var behavior in behaviorsOfType.Where(b => b.StoredKey == oldKey))
            {
                if (key == Key.None)
                {
                    behavior.Detach();
                    behaviors.Remove(behavior);
                }
                else
                {
                    behavior.StoredKey = key;
                }
            }
        }

        public static Key GetKey(DependencyObject obj)
        {
            return (Key)obj.GetValue(KeyProperty);
        }

        public static void SetKey(DependencyObject obj, Key value)
        {
            obj.SetValue(KeyProperty, value);
        }
    }
}
