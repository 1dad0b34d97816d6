namespace Quaneren.Presentation.Core.Controls
{
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Quaneren.Core;

    /// <summary>
    ///     <para>A Slider that supports larger arrow buttons and custom autoToolTip handling.</para>
    /// </summary>
    [TemplatePart(Name = "PART_LeftArrowButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_RightArrowButton", Type = typeof(Button))]
    public class UniformSlider : Slider
    {
        // If the slider is currently being dragged this property will be set
        public static readonly DependencyProperty IsDraggingThumbProperty =
            DependencyProperty.Register(nameof(IsDraggingThumb), typeof(bool), typeof(UniformSlider), new PropertyMetadata(false));

        /// <summary>
        /// Caches the base slider's private tooltip once a lookup succeeds. A null result is never
        /// cached, so later calls look again.
        /// </summary>
        private ToolTip _autoToolTipReference;
        public static readonly DependencyProperty AutoToolTipFormatProperty =
            DependencyProperty.Register(nameof(AutoToolTipFormat), typeof(string), typeof(UniformSlider), new PropertyMetadata(null));
        public static readonly DependencyProperty IsShowingArrowButtonsProperty =
            DependencyProperty.Register(nameof(IsShowingArrowButtons), typeof(bool), typeof(UniformSlider), new PropertyMetadata(false));
        private Button _partLeftArrowButton;
        private Button _partRightArrowButton;

        static UniformSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformSlider), new FrameworkPropertyMetadata(typeof(UniformSlider)));
        }

        /// <summary>
        /// Returns null when the part is missing or is not a T, so a template may leave out either
        /// arrow button.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class
        {
            return GetTemplateChild(partName) as T;
        }

        public override void OnApplyTemplate()
        {
            // Old handlers are detached before the template is replaced. Without this, buttons
            // from a previous template would keep changing Value, and applying the same parts
            // twice would fire each click twice.
            if(_partLeftArrowButton != null)
            {
                _partLeftArrowButton.Click -= _partLeftArrowButton_Click;
            }

            if(_partRightArrowButton != null)
            {
                _partRightArrowButton.Click -= _partRightArrowButton_Click;
            }

            // The base call must run first so that GetTemplateChild sees the new template's parts.
            base.OnApplyTemplate();

            _partLeftArrowButton = GetTemplatePart<Button>("PART_LeftArrowButton");
            _partRightArrowButton = GetTemplatePart<Button>("PART_RightArrowButton");

            if(_partLeftArrowButton != null)
            {
                _partLeftArrowButton.Click += _partLeftArrowButton_Click;
            }

            if(_partRightArrowButton != null)
            {
                _partRightArrowButton.Click += _partRightArrowButton_Click;
            }
        }

        private void _partLeftArrowButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click steps by SmallChange before MinMax is applied with Minimum and Maximum.
            // For example, a Value of 5 with a SmallChange of 1 becomes 4.
            Value = (Value - SmallChange).MinMax(Minimum, Maximum);
        }

        private void _partRightArrowButton_Click(object sender, RoutedEventArgs e)
        {
            Value = (Value + SmallChange).MinMax(Minimum, Maximum);
        }


        /// <summary>
        /// Uses reflection to get the slider's internal auto tooltip and caches the reference.
        /// </summary>
        private ToolTip GetAutoToolTip()
        {
            if (_autoToolTipReference != null)
                return (_autoToolTipReference);

            // GetField returns null if Slider has no such private field, and then formatting is
            // simply skipped. The field itself stays null until the base slider first creates its
            // auto tooltip.
            var autoToolTipFI = typeof(Slider).GetField("_autoToolTip", BindingFlags.NonPublic | BindingFlags.Instance);
            _autoToolTipReference = autoToolTipFI?.GetValue(this) as ToolTip;

            return (_autoToolTipReference);
        }

        /// <summary>
        /// Wraps the content that the base slider wrote with AutoToolTipFormat. For example, "{0}
        /// %" turns "42" into "42 %". A format with unbalanced braces throws FormatException.
        /// </summary>
        private void FormatAutoToolTip()
        {
            // Format the auto tooltip
            if (!string.IsNullOrWhiteSpace(AutoToolTipFormat))
            {
                // Re-format the tooltip if it has been set
                if (GetAutoToolTip() != null)
                    _autoToolTipReference.Content = string.Format(AutoToolTipFormat, _autoToolTipReference.Content);
            }
        }

        #region Overrides
        /// <summary>
        ///     Called when the thumb drag is started
        /// </summary>
        /// <param name="e"></param>
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // Now call the base class
            base.OnThumbDragStarted(e);
            // If the slider is currently being dragged this property will be set
            IsDraggingThumb = true;

            // Runs after the base call because the base handler writes the tooltip content that
            // this wraps. Calling it earlier would have its result overwritten.
            FormatAutoToolTip();
        }

        /// <summary>
        ///     Called when the thumb drag delta occurs
        /// </summary>
        /// <param name="e"></param>
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            // Same order as on drag start: the base call refreshes the content, and only then is
            // it reformatted.
            base.OnThumbDragDelta(e);
            // Format the auto tooltip
            FormatAutoToolTip();
        }

        /// <summary>
        ///     Called when the drag is completed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // Now call the base class
            base.OnThumbDragCompleted(e);
            // If the slider is currently being dragged this property will be set
            IsDraggingThumb = false;
        }
        #endregion

        #region Properties
        /// <summary>
        ///     Holds the auto tool tip format string
        /// </summary>
        public string AutoToolTipFormat
        {
            get { return (string)GetValue(AutoToolTipFormatProperty); }
            set { SetValue(AutoToolTipFormatProperty, value); }
        }

        /// <summary>
        ///     Container to determine if the slider thumb is currently being dragged.
        ///     Consumers can bind to this property to determine if a custom auto tool tip should be shown.
        /// </summary>
        public bool IsDraggingThumb
        {
            get { return (bool)GetValue(IsDraggingThumbProperty); }
            set { SetValue(IsDraggingThumbProperty, value); }
        }

        public bool IsShowingArrowButtons
        {
            get { return (bool)GetValue(IsShowingArrowButtonsProperty); }
            set { SetValue(IsShowingArrowButtonsProperty, value); }
        }

        #endregion
    }
}
