/*
 * A radio button with optional help text, where HasHelpText is kept in step with HelpText by a
 * change callback, and Space on key-down checks the button at once, bypassing the base key
 * handling.
 */
namespace Quaneren.Presentation.Core.Controls
{
    using System.Windows;
    using System.Windows.Input;

    public class UniformRadioButton : System.Windows.Controls.RadioButton
    {
        public static readonly DependencyProperty HelpTextProperty = DependencyProperty.Register(
            nameof(HelpText),
            typeof(string),
            typeof(UniformRadioButton),
            new PropertyMetadata(null, OnHelpTextPropertyChanged));

        /// <summary>
        /// Registered without a default value, so it starts at false, the default of bool, which
        /// matches HelpText's null start.
        /// </summary>
        public static readonly DependencyPropertyKey HasHelpTextPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasHelpText),
            typeof(bool),
            typeof(UniformRadioButton),
            new FrameworkPropertyMetadata());

        static UniformRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformRadioButton), new FrameworkPropertyMetadata(typeof(UniformRadioButton)));
        }

        /// <summary>
        ///     Gets or sets the help text for this button.
        /// </summary>
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        /// <summary>
        ///     Gets a value indicating whether this button has help text (that is, does <see cref="HelpText" /> contain a non-empty string).
        /// </summary>
        public bool HasHelpText
        {
            get { return (bool)GetValue(HasHelpTextPropertyKey.DependencyProperty); }
        }

        private void OnHelpTextPropertyChanged(object newValue)
        {
            var newText = (string)newValue;
            // Null, empty and whitespace-only text all count as none: "" or "   " gives false,
            // while " Help " gives true.
            SetValue(HasHelpTextPropertyKey, !string.IsNullOrWhiteSpace(newText));
        }

        private static void OnHelpTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformRadioButton)d).OnHelpTextPropertyChanged(e.NewValue);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Space is marked handled and not passed on, so the base class never sees this
            // key-down. It only ever sets true, so Space on a button that is already checked
            // leaves it checked. Every other key goes to the base handling.
            if(e.Key == Key.Space)
            {
                e.Handled = true;
                IsChecked = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
    }
}
