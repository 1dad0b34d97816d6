/*
 * Holds two angles and a component value for one slice, all fixed at construction, along with a
 * TranslateTransform that is created per instance and can be changed later.
 */
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ColorPicking
{
    internal class ColorWheelPickerSliceLocation
    {
        #region Constructors (1)

        public ColorWheelPickerSliceLocation(double angle1, double angle2, double componentValue)
        {
            this.Angle1 = angle1;
            this.Angle2 = angle2;
            this.ComponentValue = componentValue;
            this.Transform = new TranslateTransform();
        }

        #endregion Constructors

        #region Properties (4)

        public double Angle1 { get; private set; }

        public double Angle2 { get; private set; }

        public double ComponentValue { get; private set; }

        /// <summary>
        /// A plain average of the two angles, so 30 and 90 give 60.
        /// </summary>
        public double MeanAngle
        {
            get { return (Angle1 + Angle2) / 2; }
        }

        public TranslateTransform Transform { get; private set; }

        #endregion Properties
    }
}
