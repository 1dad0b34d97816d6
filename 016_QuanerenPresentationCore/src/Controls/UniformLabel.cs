/*
 * A Label whose default style key is its own type, so it takes its theme style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformLabel : Label
    {
        #region Constructors

        static UniformLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformLabel), new FrameworkPropertyMetadata(typeof(UniformLabel)));
        }

        #endregion
    }
}
