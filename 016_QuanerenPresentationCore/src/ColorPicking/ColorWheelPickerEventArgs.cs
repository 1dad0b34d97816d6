/*
 * Wraps one HSLColor, fixed at construction, so it can be passed as event data; the private setter
 * keeps handlers from replacing it.
 */
using Quaneren.Core;


namespace Quaneren.Presentation.Core.ColorPicking
{
    public class ColorWheelPickerEventArgs
    {
        #region Constructors (1)

        public ColorWheelPickerEventArgs(HSLColor color)
        {
            this.Color = color;

        }

        #endregion Constructors

        #region Properties (1)

        public HSLColor Color { get; private set; }

        #endregion Properties
    }
}
