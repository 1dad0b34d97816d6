/*
 * Starts a drag-and-drop operation from a FrameworkElement and keeps a shared preview, the cursor
 * and a dimmed source in step with it. A mouse-down or StartDragAndDrop arms the behavior. The
 * next mouse move with the left button pressed and DropData set hands the Preview to
 * DragDropService.Default, dims the source and calls DragDropWrapper.SafeDoDragDrop. Meanwhile
 * GiveFeedback sets the cursor, shares feedback and asks the service to move the preview. After
 * the call returns, feedback and preview are cleared, opacity and cursor are restored and the
 * behavior is disarmed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media.Effects;

namespace Quaneren.Presentation.Core.DragDropFramework
{
    public class DragDropStarter : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Toggling IsEnabled swaps the element's cursor between GrabCursor and none through the
        /// property-changed callback.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(nameof(IsEnabled), typeof(bool), typeof(DragDropStarter),
                new PropertyMetadata(true, OnIsEnabledPropertyChanged));
        public static readonly DependencyProperty SizePreviewToParentProperty =
            DependencyProperty.Register(nameof(SizePreviewToParent), typeof(bool), typeof(DragDropStarter),
                new PropertyMetadata(false));
        public static readonly DependencyProperty DropDataProperty =
            DependencyProperty.Register(nameof(DropData), typeof(object), typeof(DragDropStarter),
                new PropertyMetadata(null));
        public static readonly DependencyProperty DropEffectsProperty =
            DependencyProperty.Register(nameof(DropEffects), typeof(DragDropEffects), typeof(DragDropStarter),
                new PropertyMetadata(DragDropEffects.None));
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register(nameof(GroupName), typeof(object), typeof(DragDropStarter),
                new PropertyMetadata(null));
        public static readonly DependencyProperty GrabCursorProperty =
            DependencyProperty.Register(nameof(GrabCursor), typeof(Cursor), typeof(DragDropStarter),
                new PropertyMetadata(null));
        public static readonly DependencyProperty GrabbingCursorProperty =
            DependencyProperty.Register(nameof(GrabbingCursor), typeof(Cursor), typeof(DragDropStarter),
                new PropertyMetadata(null));
        public static readonly DependencyProperty PreviewProperty =
            DependencyProperty.Register(nameof(Preview), typeof(FrameworkElement), typeof(DragDropStarter),
                new PropertyMetadata(null));
        /// <summary>
        /// The default effect is one DropShadowEffect instance held in the metadata, so every
        /// starter that leaves PreviewEffect unset shares that object.
        /// </summary>
        public static readonly DependencyProperty PreviewEffectProperty =
            DependencyProperty.Register(nameof(PreviewEffect), typeof(Effect), typeof(DragDropStarter),
                new PropertyMetadata(
                    new DropShadowEffect()
                    {
                        ShadowDepth = 4,
                        BlurRadius = 4,
                        Color = System.Windows.Media.Colors.Black,
                        Opacity = .1,
                        RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality,
                    }));
        /// <summary>
        /// Opacity given to the source element, or to its visual-state DataContext, while the drag
        /// runs; it is reset to 1 afterwards.
        /// </summary>
        public static readonly DependencyProperty OriginalElementDragOpacityProperty =
            DependencyProperty.Register(nameof(OriginalElementDragOpacity), typeof(double), typeof(DragDropStarter),
                new PropertyMetadata(.5));
        /// <summary>
        /// Element whose coordinates measure the grab point passed to ChangePreview; when null the
        /// source element is used.
        /// </summary>
        public static readonly DependencyProperty ContainerElementProperty =
            DependencyProperty.Register(nameof(ContainerElement), typeof(FrameworkElement), typeof(DragDropStarter),
                new PropertyMetadata(null));
        public static readonly DependencyProperty IsUsingDropDataForPreviewContextProperty =
            DependencyProperty.Register(nameof(IsUsingDropDataForPreviewContext), typeof(bool), typeof(DragDropStarter),
                new PropertyMetadata(false));

        /// <summary>
        /// Set by a mouse-down or StartDragAndDrop and cleared on mouse-up or when a drag ends;
        /// mouse moves start a drag only while it is set.
        /// </summary>
        public bool BeginDragDrop { get; private set; }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }
        public bool SizePreviewToParent
        {
            get => (bool)GetValue(SizePreviewToParentProperty);
            set => SetValue(SizePreviewToParentProperty, value);
        }
        public object DropData
        {
            get => GetValue(DropDataProperty);
            set => SetValue(DropDataProperty, value);
        }
        public DragDropEffects DropEffects
        {
            get => (DragDropEffects)GetValue(DropEffectsProperty);
            set => SetValue(DropEffectsProperty, value);
        }
        public object GroupName
        {
            get => GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }
        public Cursor GrabCursor
        {
            get => (Cursor)GetValue(GrabCursorProperty);
            set => SetValue(GrabCursorProperty, value);
        }
        public Cursor GrabbingCursor
        {
            get => (Cursor)GetValue(GrabbingCursorProperty);
            set => SetValue(GrabbingCursorProperty, value);
        }
        public FrameworkElement Preview
        {
            get => (FrameworkElement)GetValue(PreviewProperty);
            set => SetValue(PreviewProperty, value);
        }
        public Effect PreviewEffect
        {
            get => (Effect)GetValue(PreviewEffectProperty);
            set => SetValue(PreviewEffectProperty, value);
        }
        public double OriginalElementDragOpacity
        {
            get => (double)GetValue(OriginalElementDragOpacityProperty);
            set => SetValue(OriginalElementDragOpacityProperty, value);
        }
        public FrameworkElement ContainerElement
        {
            get => (FrameworkElement)GetValue(ContainerElementProperty);
            set => SetValue(ContainerElementProperty, value);
        }
        public bool IsUsingDropDataForPreviewContext
        {
            get => (bool)GetValue(IsUsingDropDataForPreviewContextProperty);
            set => SetValue(IsUsingDropDataForPreviewContextProperty, value);
        }

        /// <summary>
        /// When the source's DataContext implements IDragDropVisualStates, the action is applied to
        /// it and true returned; otherwise nothing runs and callers set the property on the element
        /// itself.
        /// </summary>
        private bool TrySetVisualState(Action<DragDropFramework.IDragDropVisualStates> action)
        {
            var visualState = AssociatedObject.DataContext as DragDropFramework.IDragDropVisualStates;
            if (visualState == null) return false;

            action(visualState);

            return true;
        }

        private void AssociatedObject_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.Handled = true;

            // Without a GrabbingCursor the system drag cursors stay in use.
            if (this.GrabbingCursor !=null)
            {
                // keep a consistent grabbing cursor across the window
                e.UseDefaultCursors = false;
                Mouse.SetCursor(this.GrabbingCursor);
            }

            // Runs on each feedback event during the drag, so the service keeps the current data
            // and effects and is asked to move this group's preview.
            DragDropService.Default.ShareFeedback(this.DropData, this.DropEffects, this.GroupName);
            DragDropService.Default.UpdatePreview(this.GroupName);

            // HasFlag needs every bit of DropEffects among the effects the target allows: with
            // DropEffects Copy|Move and a target allowing only Move, CanDrop is false; with the
            // default None it is always true.
            TrySetVisualState(s => s.CanDrop = e.Effects.HasFlag(this.DropEffects));
        }

        /// <summary>
        /// Only arms the behavior: the drag still starts on the next mouse move with the left
        /// button pressed, and a null argument keeps the current DropData.
        /// </summary>
        public void StartDragAndDrop(object dropData = null)
        {
            // starts drag/drop programmatically
            if (dropData != null) this.DropData = dropData;

            BeginDragDrop = true;
            AssociatedObject.Cursor = this.GrabbingCursor;
        }

        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsEnabled) return;

            BeginDragDrop = true;
            AssociatedObject.Cursor = this.GrabbingCursor;
        }

        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Disarming comes before the IsEnabled check, so a press made while enabled cannot
            // start a drag after the behavior is disabled.
            BeginDragDrop = false;
            if (!this.IsEnabled) return;
            AssociatedObject.Cursor = this.GrabCursor;
        }

        public event EventHandler Canceled; /* informs the host of drag/drop cancellation */

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || DropData == null || !IsEnabled || !BeginDragDrop)
                return;

            if (Preview != null)
            {
                double suggestedWidth = this.AssociatedObject.ActualWidth;
                double suggestedHeight = this.AssociatedObject.ActualHeight;

                this.Preview.DataContext = this.IsUsingDropDataForPreviewContext ? this.DropData
                    : this.AssociatedObject.DataContext;
                // SizePreviewToParent forces the preview to the source element's current size;
                // otherwise only a NaN or non-positive width or height is filled in, so a preview
                // 0 wide and 40 high over a 120 by 30 element becomes 120 by 40.
                if (SizePreviewToParent)
                {
                    this.Preview.Width = suggestedWidth;
                    this.Preview.Height = suggestedHeight;
                }
                else
                {
                    if (double.IsNaN(this.Preview.Width) || this.Preview.Width <= 0)
                        this.Preview.Width = suggestedWidth;
                    if (double.IsNaN(this.Preview.Height) || this.Preview.Height <= 0)
                        this.Preview.Height = suggestedHeight;
                }
                // Arranged at the origin with its own size so it has a layout size before the
                // service hosts it.
                this.Preview.Arrange(new Rect(new Point(), new Size(this.Preview.Width, this.Preview.Height)));
                Preview.Effect = PreviewEffect;
                Preview.SnapsToDevicePixels = true;
                // The mouse position, relative to ContainerElement or else the source element, is
                // passed as the grab point for this group's preview.
                DragDropService.Default.ChangePreview(Preview, e.GetPosition(ContainerElement ?? AssociatedObject),
                    this.GroupName);
            }

            // Dims the source while it is dragged; a visual-state DataContext receives the opacity
            // instead of the element.
            if (!TrySetVisualState(s => s.OriginalElementDragOpacity = this.OriginalElementDragOpacity))
                AssociatedObject.Opacity = this.OriginalElementDragOpacity;

            var result = DragDropFramework.DragDropWrapper.SafeDoDragDrop(AssociatedObject, DropData, DropEffects);
            // The code after SafeDoDragDrop runs once it returns; a None result raises Canceled.
            if (result == DragDropEffects.None) this.Canceled?.Invoke(this, EventArgs.Empty); 

            // Cleanup runs whether the drop succeeded or not: this group's feedback and preview
            // end, the source regains full opacity and the grab cursor, and the behavior is
            // disarmed so another press is needed.
            DragDropService.Default.EndFeedback(this.GroupName);
            DragDropService.Default.ClearPreview(this.GroupName);

            if (!TrySetVisualState(s => s.OriginalElementDragOpacity = 1))
                AssociatedObject.Opacity = 1;
            AssociatedObject.Cursor = this.GrabCursor;
            BeginDragDrop = false;
        }

        /// <summary>
        /// Input handlers are attached on Loaded and removed on Unloaded, so the behavior reacts
        /// only while the element is loaded; the cursor starts out matching IsEnabled.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Cursor = this.IsEnabled ? this.GrabCursor : null;
            this.AssociatedObject.GiveFeedback += this.AssociatedObject_GiveFeedback;
            this.AssociatedObject.MouseDown += this.AssociatedObject_MouseDown;
            this.AssociatedObject.MouseUp += this.AssociatedObject_MouseUp;
            this.AssociatedObject.MouseMove += this.AssociatedObject_MouseMove;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Cursor = null;
            this.AssociatedObject.GiveFeedback -= this.AssociatedObject_GiveFeedback;
            this.AssociatedObject.MouseDown -= this.AssociatedObject_MouseDown;
            this.AssociatedObject.MouseUp -= this.AssociatedObject_MouseUp;
            this.AssociatedObject.MouseMove -= this.AssociatedObject_MouseMove;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;

            base.OnDetaching();
        }

        private void OnIsEnabledPropertyChanged(bool newValue)
        {
            // Before the behavior is attached there is no element to update, so the new value is
            // only kept in the property.
            if (this.AssociatedObject == null) return;
            this.AssociatedObject.Cursor = newValue ? this.GrabCursor : null;
        }

        /// <summary>
        /// Static callback required by PropertyMetadata; it forwards the new value to the instance
        /// method.
        /// </summary>
        private static void OnIsEnabledPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e) => ((DragDropStarter)sender).OnIsEnabledPropertyChanged((bool)e.NewValue);
    }
}
