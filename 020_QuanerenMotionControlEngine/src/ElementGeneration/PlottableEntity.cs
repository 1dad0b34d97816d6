/*
 * Wraps a core entity with the pattern it belongs to and keeps the start and end points and
 * vectors used when it is printed or plotted. Transform changes the entity in place and then
 * recalculates these cached values, so they always describe the transformed geometry. Continuous
 * entities copy their own points and vectors. Text entities take their start and end from the
 * printer text info. Other discrete entities use their center for both ends.
 */
using System;
using System.Diagnostics;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Printing;

namespace Quaneren.MotionControl.Engine.ElementGeneration
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    // A helper class that holds information about the entity and how to print it.
    public class PlottableEntity
    {
        /// <summary>
        /// Until Transform or CalculateEntitySettings runs, the entity counts as not printing. The
        /// glyph index stays -1 and the nozzle row stays NotPrinting until Transform runs.
        /// </summary>
        public ElementGenerator.PrintMode PrintMode { get; private set; } = ElementGenerator.PrintMode.NotPrinting;

        public int PrinterGlyphIndex { get; private set; } = -1;
        public ElementGenerator.PrintNozzleRow PrintNozzleRow { get; private set; } = ElementGenerator.PrintNozzleRow.NotPrinting;

        /// <summary>
        /// Start, End and the vectors keep their default values until CalculateEntitySettings runs.
        /// </summary>
        public PlottableEntity(ContinuousEntity entity, PlotPatternInfo patternInfo)
        {
            Entity = entity;
            ParentPatternInfo = patternInfo;
        }

        /// <summary>
        /// Discrete entities have no direction, so both vectors start as the zero-theta vector.
        /// Later steps only change Start and End, so the vectors keep this value.
        /// </summary>
        public PlottableEntity(DiscreteEntity entity, PlotPatternInfo patternInfo)
        {
            Entity = entity;
            ParentPatternInfo = patternInfo;
            StartVector = ElementGenerator.GetZeroThetaVector();
            EndVector = ElementGenerator.GetZeroThetaVector();
        }

        public PlotPatternInfo ParentPatternInfo { get; }
        public Core.Entities.Entity Entity { get; }
        public Point2d Start { get; private set; }
        public Point2d StartVector { get; private set; }
        public Point2d EndVector { get; private set; }
        public Point2d End { get; private set; }

        // Helper property to determine if the entity should plot as a vertical line.
        public bool IsVerticalLine
        {
            get
            {
                // Points closer than 0.011 count as the same point, so they never form a vertical
                // line. For example, Start (1.000, 0) and End (1.015, 5) are far apart with an X
                // gap of 0.015 ≤ 0.020, so a LineEntity gives true.
                if (Start.IsWithinCircle(End, 0.011))
                {
                    return false;
                }
                return Math.Abs(Start.X - End.X) <= 0.020 && Entity is LineEntity;
            }
        }

        public PrinterTextInformation PrinterTextInfo { get; private set; }

        public bool IsGlyphing { get; private set; }

        public void Transform(ITransform2d tm, bool isGlyphing, ElementGenerator.PrintMode printMode, int printerGlyphIndex, ElementGenerator.PrintNozzleRow printNozzleRow)
        {
            // The entity must be transformed before the settings are recalculated, because Start
            // and End are read from the transformed entity.
            Entity.Transform(tm);
            CalculateEntitySettings(isGlyphing, printMode);
            PrinterGlyphIndex = printerGlyphIndex;
            PrintNozzleRow = printNozzleRow;
        }

        /// <summary>
        /// Unlike Transform, this does not change the glyph index or nozzle row.
        /// </summary>
        public void CalculateEntitySettings(bool isGlyphing, ElementGenerator.PrintMode printMode)
        {
            IsGlyphing = isGlyphing;

            PrintMode = printMode;

            // An entity that is neither continuous nor discrete matches no case, so Start and End
            // keep their earlier values.
            switch (Entity)
            {
                case ContinuousEntity continuous:
                    SetContinuousSettings(continuous);
                    break;
                case DiscreteEntity discrete:
                    SetDiscreteSettings(discrete);
                    break;
            }
        }

        private void SetContinuousSettings(ContinuousEntity entity)
        {
            Start = entity.Start;
            StartVector = entity.StartVector;

            End = entity.End;
            EndVector = entity.EndVector;
        }

        private void SetDiscreteSettings(DiscreteEntity entity)
        {
            switch (entity)
            {
                case IDiscreteTextEntity discreteText:
                    // Transformed before calling the below methods
                    PrinterTextInfo = PrintedTextUtilities.GetTextEntityPrinterTextInfo(discreteText);
                    Start = PrinterTextInfo.StartPosition;
                    End = PrinterTextInfo.EndPosition;
                    break;
                default:
                    // A point-like discrete entity starts and ends at its center, so the travel
                    // between its two ends has zero length.
                    Start = entity.Center;
                    End = entity.Center;
                    break;
            }
        }
    }
}
