/*
 * A popup button subclass that gets its own default theme style and adds one boolean dependency
 * property for that style to read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    [Obfuscation(Exclude = true)]
    public class UniformPopupButton : UniformPopupButtonBase
    {
        static UniformPopupButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformPopupButton), new FrameworkPropertyMetadata(typeof(UniformPopupButton)));
        }

        /// <summary>
        /// Defaults to false; nothing in this class reacts when it changes, so any effect comes
        /// from the style or template.
        /// </summary>
        public static readonly DependencyProperty IsUsingEmbeddedStyleProperty =
            DependencyProperty.Register(
                "IsUsingEmbeddedStyle",
                typeof(bool),
                typeof(UniformPopupButton),
                new PropertyMetadata(false));

        public bool IsUsingEmbeddedStyle
        {
            get => (bool)GetValue(IsUsingEmbeddedStyleProperty);
            set => SetValue(IsUsingEmbeddedStyleProperty, value);
        }
    }
}
