/*
 * Holds the break-at-corners tool's minimum angle and how it is stored as a version-1 Double
 * element read with ReadAsDouble. The setter keeps every value it stores between ToRadians(1.0)
 * and ToRadians(180).
 */
using System;
using System.Reflection;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using Quaneren.Core.Tools;
using AtomicVersion = Quaneren.Core.Serialization.AtomicVersion<double>;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    [Obfuscation(Exclude = true)]
    public class BreakAtCornersToolSettings : EditingToolSettings
    {
        public static readonly Double MinimumAngleDefault = 0.523598775;
        public static readonly AtomicElement<Double> MinimumAngleElement;


        static BreakAtCornersToolSettings()
        {
            MinimumAngleElement = new AtomicElement<Double>("_minimumAngle", MinimumAngleDefault,
                new AtomicVersion(1,
                    BreakAtCornersToolSettingsXml.Constants.V0001.MinimumAngle,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
            );
        }

        public override Type ToolType
        {
            get { return typeof(BreakAtCornersTool); }
        }

        private Double _minimumAngle = BreakAtCornersToolSettings.MinimumAngleDefault;
        public Double MinimumAngle
        {
            get
            {
                return _minimumAngle;
            }

            set
            {
                // Math.Max first raises values below ToRadians(1.0) to that bound, and Math.Min
                // then lowers values above ToRadians(180) to that bound. For example, 0 is stored
                // as ToRadians(1.0), and a value between the two bounds is kept unchanged.
                Set(() => this.MinimumAngle, ref _minimumAngle, System.Math.Min(System.Math.Max(value, CallabexMath.ToRadians(1.0d)), CallabexMath.ToRadians(180)));
            }
        }
    }
}
