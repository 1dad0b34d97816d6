/*
 * Converts the plug-in settings to and from XML using versioned tables of build methods. Builder
 * writes a settings object as an element by picking the build method registered for the requested
 * version. Reader does the reverse through its own table. Both tables currently hold only version
 * 1, which writes or reads the object's properties with the atomic property helpers.
 * Constants.V0001 lists the element names used in version 1.
 */
using Quaneren.Core;
using static Quaneren.Core.Extensions;
using Quaneren.Core.Serialization;
using Plugin.HideShot.Editor.Tools.Painting;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Plugin.HideShot.Settings
{
    public static class HideShotSettingsXml
    {
        public static class Builder
        {
            /// <summary>
            /// Built once during static initialization from GetBuilders; the version passed to
            /// BuildElement selects an entry from it.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<HideShotSettings> Builders =
                new AtomicElementBuilderDictionary<HideShotSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<HideShotSettings>> GetBuilders()
            {
                // Each supported format version needs an entry keyed by its number; the Reader
                // table below is keyed the same way.
                return new Dictionary<int, AtomicElementBuilderMethod<HideShotSettings>>
                {
                    [1] = Build0001
                };
            }

            public static XElement BuildElement(XName name, HideShotSettings data, int version)
            {
                // Dispatch by version is left to AtomicBuilder, which receives the whole table
                // plus the element name to write.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(HideShotSettings data)
            {
                // Writes one element per property of the settings object under the version 1
                // layout.
                return AtomicBuilder.BuildPropertyElements(data, version: 1);
            }
        }

        public static class Reader
        {
            /// <summary>
            /// Reader counterpart of the Builder table, also filled from its own GetBuilders during
            /// static initialization.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<HideShotSettings> Builders =
                new AtomicObjectBuilderDictionary<HideShotSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<HideShotSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<HideShotSettings>>
                {
                    [1] = Build0001
                };
            }

            public static HideShotSettings BuildObject(
                XElement element, int version, System.Func<HideShotSettings> defaultValueFunction, 
                AtomicErrorRecord errorRecord)
            {
                // Passes the table, element, version and error record to AtomicReader, which
                // chooses the build method for the given version.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static HideShotSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads the settings back from the element's property elements under the version 1
                // layout, with problems going to errorRecord.
                return AtomicReader.BuildObject<HideShotSettings>(element, 1, errorRecord);
            }
        }
        
        public static class Constants
        {
            /// <summary>
            /// Element names for version 1; most match IHideShotSettings properties, while the
            /// window and calibration names have no counterpart on that interface.
            /// </summary>
            public static class V0001
            {
                public static readonly XName PixelsPerInch = XName.Get("PixelsPerInch");
                public static readonly XName CalibrationCirclesPerRow = XName.Get("CalibrationCirclesPerRow");
                public static readonly XName CalibrationCirclesPerColumn = XName.Get("CalibrationCirclesPerColumn");
                public static readonly XName CalibrationMatWidth = XName.Get("CalibrationMatWidth");
                public static readonly XName CalibrationMatHeight = XName.Get("CalibrationMatHeight");
                public static readonly XName IsMatWhite = XName.Get("IsMatWhite");
                public static readonly XName HideLocation = XName.Get("HideLocation");
                public static readonly XName BackgroundLocation = XName.Get("BackgroundLocation");
                public static readonly XName PaintToolBrushType = XName.Get("PaintToolBrushType");
                public static readonly XName SelectedPaintColor = XName.Get("SelectedPaintColor");
                public static readonly XName PaintBrushSize = XName.Get("PaintBrushSize");
                public static readonly XName MainWindowSize = XName.Get("MainWindowSize");
                public static readonly XName MainWindowLocation = XName.Get("MainWindowLocation");
                public static readonly XName MainWindowMaximized = XName.Get("MainWindowMaximized");
                public static readonly XName SelectedGrade = XName.Get("SelectedGrade");
                public static readonly XName RemoveNestAfterPlotting = XName.Get("RemoveNestAfterPlotting");
                public static readonly XName AskBeforeRemovingNest = XName.Get("AskBeforeRemovingNest");
                public static readonly XName GradeUngradedPatternsAsPerfect = XName.Get("GradeUngradedPatternsAsPerfect");
                public static readonly XName FillHideWithAGrade = XName.Get("FillHideWithAGrade");
                public static readonly XName DefaultInterCopySpacing = XName.Get("DefaultInterCopySpacing");
                public static readonly XName DefaultEdgeSpacing = XName.Get("DefaultEdgeSpacing");
                public static readonly XName ShowWelcomeDialog = XName.Get("ShowWelcomeDialog");
                public static readonly XName MaxPlotAccelerationPercent = XName.Get("MaxPlotAccelerationPercent");
                public static readonly XName AutomaticallyRefreshPerimeter = XName.Get("AutomaticallyRefreshPerimeter");
            }
        }
        
    }
}
