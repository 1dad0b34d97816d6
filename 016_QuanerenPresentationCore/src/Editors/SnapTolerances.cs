/*
 * Holds a snap distance and a show distance and rejects a snap distance greater than the show
 * distance. Equal values are accepted.
 */
using System;

namespace Quaneren.Presentation.Core.Editors
{
    public class SnapTolerances
    {
        public SnapTolerances(double snapDistance, double showDistance)
        {
            if (snapDistance > showDistance)
                throw new ArgumentException("The snap distance can not be greater then the show distance.");
            SnapDistance = snapDistance;
            ShowDistance = showDistance;
        }

        public double SnapDistance { get; }
        public double ShowDistance { get; }
    }
}
