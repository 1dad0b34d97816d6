/*
 * Holds the break tool's two Boolean settings, whether geometry points are included in the marquee
 * and whether intersections are, and how each is stored. Each setting has a static default of
 * true, a static AtomicElement built in the static constructor under version 1 with a Boolean
 * reader and an as-is builder, and an instance field seeded from that default. Both elements share
 * one AtomicVersion alias over bool.
 */
using System;
using System.Reflection;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using Quaneren.Core.Tools;
using AtomicVersion = Quaneren.Core.Serialization.AtomicVersion<bool>;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    [Obfuscation(Exclude = true)]
    public class BreakToolSettings : EditingToolSettings
    {
        public static readonly Boolean IsGeometryPointsIncludedInMarqueeDefault = true;
        public static readonly AtomicElement<Boolean> IsGeometryPointsIncludedInMarqueeElement;

        public static readonly Boolean IsIntersectionsIncludedInMarqueeDefault = true;
        public static readonly AtomicElement<Boolean> IsIntersectionsIncludedInMarqueeElement;


        static BreakToolSettings()
        {
            // The name strings equal the private field names declared below,
            // _isGeometryPointsIncludedInMarquee and _isIntersectionsIncludedInMarquee.
            IsGeometryPointsIncludedInMarqueeElement = new AtomicElement<Boolean>("_isGeometryPointsIncludedInMarquee", IsGeometryPointsIncludedInMarqueeDefault,
                new AtomicVersion(1,
                    BreakToolSettingsXml.Constants.V0001.IsGeometryPointsIncludedInMarquee,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );

            IsIntersectionsIncludedInMarqueeElement = new AtomicElement<Boolean>("_isIntersectionsIncludedInMarquee", IsIntersectionsIncludedInMarqueeDefault,
                new AtomicVersion(1,
                    BreakToolSettingsXml.Constants.V0001.IsIntersectionsIncludedInMarquee,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );
        }


        /// <summary>
        /// Returns BreakTool's Type, which links these settings to that tool.
        /// </summary>
        public override Type ToolType
        {
            get { return typeof(BreakTool); }
        }

        /// <summary>
        /// Each field starts at true and changes only through its setter, which hands the property
        /// expression, the field by reference and the value to the inherited Set.
        /// </summary>
        private Boolean _isGeometryPointsIncludedInMarquee = IsGeometryPointsIncludedInMarqueeDefault;
        public Boolean IsGeometryPointsIncludedInMarquee
        {
            get
            {
                return _isGeometryPointsIncludedInMarquee;
            }

            set
            {
                Set(() => this.IsGeometryPointsIncludedInMarquee, ref _isGeometryPointsIncludedInMarquee, value);
            }
        }

        private Boolean _isIntersectionsIncludedInMarquee = IsIntersectionsIncludedInMarqueeDefault;
        public Boolean IsIntersectionsIncludedInMarquee
        {
            get
            {
                return _isIntersectionsIncludedInMarquee;
            }

            set
            {
                Set(() => this.IsIntersectionsIncludedInMarquee, ref _isIntersectionsIncludedInMarquee, value);
            }
        }
    }
}
