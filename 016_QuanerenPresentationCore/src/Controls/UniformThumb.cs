using System.Windows;
using System.Windows.Controls.Primitives;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// A Thumb with its own default style and a ParentHasKeyboardFocus flag that defaults to false.
    /// Nothing in this class sets the flag; it changes only when assigned or bound from outside,
    /// such as from the control hosting the thumb.
    /// </summary>
    public class UniformThumb : Thumb
    {
        #region Properties

        public bool ParentHasKeyboardFocus
        {
            get => (bool) GetValue(ParentHasKeyboardFocusProperty);
            set => SetValue(ParentHasKeyboardFocusProperty, value);
        }

        public static readonly DependencyProperty ParentHasKeyboardFocusProperty = DependencyProperty.Register(
            "ParentHasKeyboardFocus",
            typeof(bool),
            typeof(UniformThumb),
            new PropertyMetadata(false)
        );

        #endregion

        #region Constructors

        static UniformThumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformThumb), new FrameworkPropertyMetadata(typeof(UniformThumb)));
        }

        #endregion
    }
}
