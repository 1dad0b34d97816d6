/*
 * A templated label that exposes a title, a description and an icon as dependency properties for
 * its theme style to display.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformFeatureLabel : Control
    {
        static UniformFeatureLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformFeatureLabel), new FrameworkPropertyMetadata(typeof(UniformFeatureLabel)));
        }

        /// <summary>
        /// Title and Description are typed object, so they take plain text or any other content;
        /// both default to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(UniformFeatureLabel), new PropertyMetadata(null));

        public object Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(object), typeof(UniformFeatureLabel), new PropertyMetadata(null));

        public object Description
        {
            get => GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }


        /// <summary>
        /// Icon is restricted to ImageSource and also defaults to null, which leaves the template
        /// to decide what shows without one.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(UniformFeatureLabel), new PropertyMetadata(null));

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
