/*
 * Unit settings extended with display labels and tooltips for length, speed, acceleration,
 * resolution and angle units.
 */
using Quaneren.Core;
using System;

namespace Quaneren.Presentation.Core.Data
{
    public interface IPresentationUnitSettings : IUnitSettings
    {
        string LengthUnitsLabel { get; }

        string LengthUnitsToolTip { get; }

        string LengthPerSecondUnitsLabel { get; }

        string LengthPerSecondUnitsToolTip { get; }

        string LengthUnitsPerSecondSquaredLabel { get; }

        string LengthUnitsPerSecondSquaredToolTip { get; }

        string DotsPerLengthUnitLabel { get; }

        string DotsPerLengthUnitToolTip { get; }

        string AngleUnitsLabel { get; }

        /// <summary>
        /// Only length units get a change event on this interface; the other units have none here.
        /// </summary>
        event EventHandler<LengthUnitsChangedEventArgs> LengthUnitsChanged;
    }
}
