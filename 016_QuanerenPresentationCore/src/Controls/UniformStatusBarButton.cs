/*
 * A UniformButton with its own default style key and an added CornerRadius value for its template,
 * which defaults to zero on every corner.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformStatusBarButton : UniformButton
    {
        #region Constructors

        static UniformStatusBarButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformStatusBarButton), new FrameworkPropertyMetadata(typeof(UniformStatusBarButton)));
        }

        #endregion

        #region Properties

        public CornerRadius CornerRadius
        {
            get => (CornerRadius) GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), typeof(UniformStatusBarButton), new PropertyMetadata(default(CornerRadius)));

        #endregion
    }
}
