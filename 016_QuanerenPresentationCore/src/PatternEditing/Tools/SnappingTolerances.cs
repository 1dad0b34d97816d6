/*
 * Holds a snapping tolerance and a visibility tolerance, both fixed at construction. Snapping may
 * equal visibility but never exceed it, and a larger snapping value throws ArgumentException.
 */
using System;

namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
    public class SnappingTolerances
    {
        public SnappingTolerances(double snapping, double visibility)
        {
            if (snapping > visibility)
            {
                throw new ArgumentException("Snapping tolerance cannot be greater then the visibility tolerance.");
            }
            Snapping = snapping;
            Visibility = visibility;
        }

        public double Snapping { get; private set; }

        public double Visibility { get; private set; }
    }
}
