/*
 * Builds the report for patterns that came from a plugin, with the title, description and image
 * picked by the plugin type and a details text headed by the displacement applied. The constructor
 * calls the three static lookups once and stores their results in getter-only properties, so the
 * text is fixed from then on. Each lookup covers PatternEditor, Slicer, Revolver and Digitizing,
 * and any other value throws. A new plugin type therefore needs a case in all three lookups.
 */
using System;
using System.Collections.Generic;

using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Project.Features
{
    public class ImportPatternsFromPluginReport : OperationReport
    {
        public ImportPatternsFromPluginReport(PluginType pluginType, IEnumerable<Pattern> patterns, Point2d displacement)
            : base()
        {
            // The values are computed here rather than in getters, so an unsupported plugin type
            // throws while the report is being built, not later when it is shown.
            Title = GetTitle(pluginType);
            Description = GetDescription(pluginType);
            ImageName = GetImageName(pluginType);
            // Each axis is printed with three decimals in the current culture; for example, a
            // displacement of (1.5, -2) gives "Displacement: 1.500, -2.000".
            Details = ReportHelpers.BuildPatternIdentificationList($"Displacement: {displacement.X:F3}, {displacement.Y:F3}", patterns);
        }

        #region Properties
        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName { get; }

        public override string Details { get; }

        /// <summary>
        /// Maps the plugin type to a localized title resource. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetTitle(PluginType pluginType)
        {
            switch (pluginType)
            {
                case PluginType.PatternEditor:
                    return Properties.Resources.ImportNewPatterns;
                case PluginType.Slicer:
                    return Properties.Resources.ImportSlicedPatterns;
                case PluginType.Revolver:
                    return Properties.Resources.ImportRevolverPatterns;
                case PluginType.Digitizing:
                    return Properties.Resources.ImportDigitizedPattern;
                default:
                    throw new ArgumentOutOfRangeException(nameof(pluginType), pluginType, null);
            }
        }

        /// <summary>
        /// Maps the plugin type to a localized description resource, with the same cases and the
        /// same exception as GetTitle.
        /// </summary>
        private static string GetDescription(PluginType pluginType)
        {
            switch (pluginType)
            {
                case PluginType.PatternEditor:
                    return Properties.Resources.NewPatternsDescription;
                case PluginType.Slicer:
                    return Properties.Resources.SlicedPatternsWereImported;
                case PluginType.Revolver:
                    return Properties.Resources.RevolverPatternsWereImported;
                case PluginType.Digitizing:
                    return Properties.Resources.DigitizedPatternsWereImported;
                default:
                    throw new ArgumentOutOfRangeException(nameof(pluginType), pluginType, null);
            }
        }

        /// <summary>
        /// Returns an image key rather than localized text. These literals must match the image
        /// names used for display.
        /// </summary>
        private static string GetImageName(PluginType pluginType)
        {
            switch (pluginType)
            {
                case PluginType.PatternEditor:
                    return @"Editor";
                case PluginType.Slicer:
                    return @"Slicer";
                case PluginType.Revolver:
                    return @"Revolver";
                case PluginType.Digitizing:
                    return @"Digitize";
                default:
                    throw new ArgumentOutOfRangeException(nameof(pluginType), pluginType, null);
            }
        }
        #endregion
    }
}
