/*
 * Adds a bindable HelpText string to a plain Control; the static constructor makes WPF pick the
 * theme style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformHelpPopupButton : Control
    {
        #region Properties
        
        public string HelpText
        {
            get => (string) GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }

        /// <summary>
        /// The typed null selects the callback overload, so no change callback is registered and
        /// HelpText starts as null.
        /// </summary>
        public static readonly DependencyProperty HelpTextProperty = DependencyProperty.Register("HelpText", typeof(string),
            typeof(UniformHelpPopupButton), new PropertyMetadata(default(PropertyChangedCallback)));

        #endregion

        #region Constructors

        static UniformHelpPopupButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformHelpPopupButton), new FrameworkPropertyMetadata(typeof(UniformHelpPopupButton)));
        }

        #endregion
    }
}
