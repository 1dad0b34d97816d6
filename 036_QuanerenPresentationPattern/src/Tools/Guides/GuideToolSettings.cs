/*
 * Declares persisted settings for the angle, distance and tangent guide tools. Each class pairs a
 * default value with a static AtomicElement<double> that names the element after its backing
 * field, reads version 1 as a double and builds it unchanged, and ToolType ties the settings to
 * its tool. The setters store values as given; snapping near-zero values happens in the tools.
 */
using System;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Guides
{
    [Obfuscation(Exclude = true)]
    public class AngleGuideToolSettings : EditingToolSettings
    {
        /// <summary>
        /// PI/4 radians, about 0.785; static field initializers run before the static constructor
        /// body, so this value is ready when AngleElement is built.
        /// </summary>
        public static readonly double AngleDefault = Math.PI / 4;
        public static readonly AtomicElement<double> AngleElement;

        static AngleGuideToolSettings()
        {
            // nameof(_angle) yields the literal "_angle", so renaming the field changes the name
            // this element carries.
            AngleElement =
                new AtomicElement<double>(
                    nameof(_angle),
                    AngleDefault,
                    new AtomicVersion<double>(
                        1,
                        AngleGuideToolSettingsXml.Constants.V0001.Angle,
                        AtomicReader.ReadAsDouble,
                        AtomicBuilder.BuildAsIs)
                );
        }

        public override Type ToolType => typeof(AngleGuideTool);

        /// <summary>
        /// A new instance starts at AngleDefault until something sets Angle.
        /// </summary>
        private double _angle = AngleDefault;

        public double Angle
        {
            get => _angle;

            set => Set(() => Angle, ref _angle, value);
        }
    }

    [Obfuscation(Exclude = true)]
    public class DistanceGuideToolSettings : EditingToolSettings
    {
        public static readonly double RadiusDefault = 6;
        public static readonly AtomicElement<double> RadiusElement;

        static DistanceGuideToolSettings()
        {
            RadiusElement =
                new AtomicElement<double>(
                    nameof(_radius),
                    RadiusDefault,
                    new AtomicVersion<double>(
                        1,
                        DistanceGuideToolSettingsXml.Constants.V0001.Radius,
                        AtomicReader.ReadAsDouble,
                        AtomicBuilder.BuildAsIs)
                );
        }

        public override Type ToolType => typeof(DistanceGuideTool);

        private double _radius = RadiusDefault;

        public double Radius
        {
            get => _radius;

            set => Set(() => Radius, ref _radius, value);
        }
    }

    [Obfuscation(Exclude = true)]
    public class TangentGuideToolSettings : EditingToolSettings
    {
        public static readonly double OffsetDefault = 0;
        public static readonly AtomicElement<double> OffsetElement;

        static TangentGuideToolSettings()
        {
            OffsetElement =
                new AtomicElement<double>(
                    nameof(_offset),
                    OffsetDefault,
                    new AtomicVersion<double>(
                        1,
                        TangentGuideToolSettingsXml.Constants.V0001.Offset,
                        AtomicReader.ReadAsDouble,
                        AtomicBuilder.BuildAsIs)
                );
        }

        public override Type ToolType => typeof(TangentGuideTool);

        private double _offset = OffsetDefault;

        /// <summary>
        /// Offset accepts any double here, including tiny non-zero values that
        /// TangentGuideTool.Offset would snap to 0.
        /// </summary>
        public double Offset
        {
            get => _offset;

            set => Set(() => Offset, ref _offset, value);
        }
    }
}
