/*
 * Adds a rectangular table size to Plotter. Width, length and frame length are stored, but they
 * are replaced by values computed from the machine info and mount points when the machine supports
 * queries. The size methods and CalcMaxStartBounds also prefer the live machine info, so the
 * stored sizes only matter for machines that cannot be queried.
 */
namespace Quaneren.Plotting.Plotters
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.Serialization;

    using Quaneren.Core.Geometry;
    using Quaneren.Core.Mathematics;
    using Quaneren.Core.Plotting;
    using Quaneren.Plotting.Info;

    [DataContract(Name = "RectangularPlotter", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public abstract class RectangularPlotter : Plotter
    {
        [DataMember(Name = "Width")]
        PositiveDouble _width;
        [DataMember(Name = "Length")]
        PositiveDouble _length;
        [DataMember(Name = "FrameLength")]
        PositiveDouble _frameLength;

        public PositiveDouble Width { get { return _width; } }

        public PositiveDouble Length { get { return _length; } }

        public PositiveDouble FrameLength { get { return _frameLength; } }

        /// <summary>
        /// Passing mount points sizes the table for that set instead of the stored one; null uses
        /// the current list. Without query support the stored Length is returned and the argument
        /// is ignored.
        /// </summary>
        public double CalcTableLength(IEnumerable<MountPoint> mountPoints = null)
        {
            if (IsQueryMachineSupported)
            {
                if (mountPoints == null)
                    mountPoints = _mountPoints;
                return MachineInfo.CalcTableLength(mountPoints);
            }
            return (double)Length;
        }

        /// <summary>
        /// Same rule for width, falling back to the stored Width.
        /// </summary>
        public double CalcTableWidth(IEnumerable<MountPoint> mountPoints = null)
        {
            if (IsQueryMachineSupported)
            {
                if (mountPoints == null)
                    mountPoints = _mountPoints;
                return MachineInfo.CalcTableWidth(mountPoints);
            }
            return (double)Width;
        }

        public override RectangularBounds CalcMaxStartBounds(double                       lowerBoundX,
                                                             double                       lowerBoundY,
                                                             double                       jobWidth,
                                                             double                       jobHeight,
                                                             Dictionary<Tool, MountPoint> mountPointMap,
                                                             bool                         jobIsAbsolute)
        {
            double upperBoundX, upperBoundY;
            // These bounds come from the machine info's TableLength and TableWidth directly, not
            // from CalcTableLength or CalcTableWidth, so mount points do not enter here. Length
            // runs along X and width along Y.
            if (IsQueryMachineSupported)
            {
                upperBoundX = MachineInfo.TableLength;
                upperBoundY = MachineInfo.TableWidth;
            }
            else
            {
                upperBoundX = (double)Length;
                upperBoundY = (double)Width;
            }

            // Absolute jobs skip every offset and size adjustment, so the bounds run from the
            // given lower corner to the full table size.
            if (jobIsAbsolute)
                return new RectangularBounds(new Point2d(lowerBoundX, lowerBoundY), new Point2d(upperBoundX, upperBoundY));

            double posMtpX = 0;
            double negMtpX = 0;
            double posMtpY = 0;
            double negMtpY = 0;
            double maxExt = 0;

            // Positive offsets raise the lower corner, while non-positive offsets, kept as
            // magnitudes, lower the upper corner. The largest start or end extension of any
            // ContinuousSteeredTool is taken off every side.
            foreach (var item in mountPointMap)
            {
                var mtp = item.Value;
                if (mtp.Offset.X > 0)
                    posMtpX = System.Math.Max(posMtpX, mtp.Offset.X);
                else
                    negMtpX = System.Math.Max(negMtpX, System.Math.Abs(mtp.Offset.X));

                if (mtp.Offset.Y > 0)
                    posMtpY = System.Math.Max(posMtpY, mtp.Offset.Y);
                else
                    negMtpY = System.Math.Max(negMtpY, System.Math.Abs(mtp.Offset.Y));

                if (item.Key is ContinuousSteeredTool processTool)
                {
                    double ext = System.Math.Max(processTool.Extension.Start, processTool.Extension.End);
                    maxExt = System.Math.Max(maxExt, ext);
                }
            }
            // Example: a 1000 by 500 table, lower bound 0, a 200 by 100 job, offsets (10, -5) and
            // (-20, 15) and an extension of 2 give a lower corner of (12, 17) and an upper corner
            // of (1000-20-200-2, 500-5-100-2) = (778, 393).
            double bottomLeftX = lowerBoundX + posMtpX + maxExt;
            double bottomLeftY = lowerBoundY + posMtpY + maxExt;
            upperBoundX = upperBoundX - negMtpX - jobWidth  - maxExt;
            upperBoundY = upperBoundY - negMtpY - jobHeight - maxExt;

            // If the job and its margins do not fit, the upper corner is clamped to the lower one.
            // The result is then a zero size area at the lowest allowed position, never an
            // inverted rectangle.
            upperBoundX = System.Math.Max(bottomLeftX, upperBoundX);
            upperBoundY = System.Math.Max(bottomLeftY, upperBoundY);

            return new RectangularBounds(new Point2d(bottomLeftX, bottomLeftY), new Point2d(upperBoundX, upperBoundY));
        }

        protected RectangularPlotter(IEnumerable<MountPoint>           mountPoints,
                                     ConnectionInfo                    connectionInfo,
                                     QueryMachineInfoResult            machineInfo,
                                     QueryControllerSettingsResult     controllerSettings,
                                     PositiveDouble                    width,
                                     PositiveDouble                    length,
                                     PositiveDouble                    frameLength)
            : base(mountPoints, connectionInfo, machineInfo, controllerSettings)
        {
            // Runs after the base constructor has copied the mount points. With queryable machine
            // info, the given width and length are replaced by sizes computed from that list, and
            // the frame length is capped at the computed length.
            if (machineInfo != null && machineInfo.IsQueryMachineSupported)
            {
                width = new PositiveDouble(machineInfo.CalcTableWidth(_mountPoints));
                length = new PositiveDouble(machineInfo.CalcTableLength(_mountPoints));
                if ((double)frameLength >= (double)length)
                    frameLength = length;
            }
            _width = width;
            _length = length;
            _frameLength = frameLength;
        }

        /// <summary> This overload be used when the table size is output in the machineInfo </summary>
        protected RectangularPlotter(IEnumerable<MountPoint>           mountPoints,
                                     ConnectionInfo                    connectionInfo,
                                     QueryMachineInfoResult            machineInfo,
                                     QueryControllerSettingsResult     controllerSettings)
            : base(mountPoints, connectionInfo, machineInfo, controllerSettings)
        {
            // Machine info must not be null here, and the frame length is set equal to the table
            // length.
            var length = machineInfo.CalcTableLength(_mountPoints);
            _width = new PositiveDouble(machineInfo.CalcTableWidth(_mountPoints));
            _length = new PositiveDouble(length);
            _frameLength = new PositiveDouble(length);
        }
    }
}
