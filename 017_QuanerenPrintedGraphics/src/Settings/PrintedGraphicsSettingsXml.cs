/*
 * Converts PrintedGraphicsSettings to and from XML through versioned lookup tables: Builder maps
 * format versions to element writers and Reader maps them to object readers, with version 1 the
 * only entry in each. The version-1 writer and reader go through AtomicBuilder and AtomicReader
 * property handling with format version 1. Separate helpers write and read a List<double> as a
 * container element with one child per value. Constants.V0001 holds the XML element names for the
 * version-1 settings properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PrintedGraphics.Settings
{
  public static class PrintedGraphicsSettingsXml
  {
    public static class Builder
    {
      /// <summary>
      /// Built once, when the class is first used, from GetBuilders; supporting a new format
      /// version means adding its number and writer to that dictionary.
      /// </summary>
      private static readonly AtomicElementBuilderDictionary<PrintedGraphicsSettings> Builders = new AtomicElementBuilderDictionary<PrintedGraphicsSettings>(GetBuilders());
      
      private static Dictionary<int, AtomicElementBuilderMethod<PrintedGraphicsSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicElementBuilderMethod<PrintedGraphicsSettings>>
               {
                 {1, Build0001},
               };
      }
      
      public static XElement BuildElement(XName name, PrintedGraphicsSettings data, int version)
      {
        // AtomicBuilder picks the writer matching the requested version from Builders.
        return AtomicBuilder.BuildElement(Builders, name, data, version);
      }

      public static XElement BuildFromList(XName name, List<double> data, int version)
      {
        // Each value is built with the same name as the container, in list order; for example
        // [1.5, 3.0] gives a container holding two value elements.
        return new XElement(name, data.Select(d => AtomicBuilder.BuildAsIs(name, d, version)));
      }
      
      private static IEnumerable<XElement> Build0001(PrintedGraphicsSettings data)
      {
        // Writes the settings' properties as child elements tagged with format version 1.
        return AtomicBuilder.BuildPropertyElements(data, 1);
      }
    }

    public static class Reader
    {
      /// <summary>
      /// Mirrors the Builder table: version numbers map to reader methods, and version 1 is the
      /// only one.
      /// </summary>
      private static readonly AtomicObjectBuilderDictionary<PrintedGraphicsSettings> Builders = new AtomicObjectBuilderDictionary<PrintedGraphicsSettings>(GetBuilders());
      
      private static Dictionary<int, AtomicObjectBuilderMethod<PrintedGraphicsSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicObjectBuilderMethod<PrintedGraphicsSettings>>
               {
                 {1, Build0001},
               };
      }
      
      public static PrintedGraphicsSettings BuildObject(XElement element, int version, System.Func<PrintedGraphicsSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // AtomicReader picks the reader matching the requested version from Builders and records
        // problems in errorRecord.
        return AtomicReader.BuildObject(Builders, element, version, errorRecord);
      }

      public static List<double> BuildList(XElement element, int version, System.Func<List<double>> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // Reads every child element in document order, regardless of its name, parsing each as a
        // double with a fallback function returning 0 and problems going to errorRecord; an
        // element with no children yields an empty list.
        return new List<double>(element.Elements().Select(e => AtomicReader.ReadAsDouble(e.Value, () => 0, errorRecord)));
      }
      
      private static PrintedGraphicsSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
      {
        // Rebuilds the settings object from the element's properties using format version 1.
        return AtomicReader.BuildObject<PrintedGraphicsSettings>(element, 1, errorRecord);
      }
    }
    
    public static class Constants
    {
      /// <summary>
      /// Element names for version 1 of the format; XName.Get is called without a namespace, so
      /// these are plain local names.
      /// </summary>
      public static class V0001
      {
        public static readonly XName PixelsPerInch = XName.Get("PixelsPerInch");
        public static readonly XName CalibrationCirclesPerRow = XName.Get("CalibrationCirclesPerRow");
        public static readonly XName CalibrationCirclesPerColumn = XName.Get("CalibrationCirclesPerColumn");
        public static readonly XName CalibrationMatWidth = XName.Get("CalibrationMatWidth");
        public static readonly XName CalibrationMatHeight = XName.Get("CalibrationMatHeight");
        public static readonly XName IsMatWhite = XName.Get("IsMatWhite");
        public static readonly XName MaterialType = XName.Get("MaterialType");
        public static readonly XName AutomaticallySetMaterialWidthToTableWidth = XName.Get("AutomaticallySetMaterialWidthToTableWidth");
        public static readonly XName ShowMaterialWidthConfirmation = XName.Get("ShowMaterialWidthConfirmation");
        public static readonly XName ShowUserNestWarning = XName.Get("ShowUserNestWarning");
        public static readonly XName HasLocationMarkers = XName.Get("HasLocationMarkers");
        public static readonly XName RemoveNestAfterPlotting = XName.Get("RemoveNestAfterPlotting");
        public static readonly XName AllowedPercentageMissed = XName.Get("AllowedPercentageMissed");
        public static readonly XName RepeatedPrintRows = XName.Get("RepeatedPrintRows");
        public static readonly XName RepeatedPrintColumns = XName.Get("RepeatedPrintColumns");
        public static readonly XName MaterialRigidity = XName.Get("MaterialRigidity");
        public static readonly XName VerticalSeparatorLocations = XName.Get("VerticalSeparatorLocations");
        public static readonly XName HorizontalSeparatorLocations = XName.Get("HorizontalSeparatorLocations");
        public static readonly XName MarginStartPoint = XName.Get("MarginStartPoint");
        public static readonly XName RunCount = XName.Get("RunCount");
        public static readonly XName MarginEndPoint = XName.Get("MarginEndPoint");
        public static readonly XName IncludeMargin = XName.Get("IncludeMargin");
        public static readonly XName RemoveFalsePositivesOnStart = XName.Get("RemoveFalsePositivesOnStart");
        public static readonly XName AddMissingMarkersOnStart = XName.Get("AddMissingMarkersOnStart");
        public static readonly XName MaximumTolerancePercentage = XName.Get("MaximumTolerancePercentage");
        public static readonly XName AlwaysShowEditorDuringAutomation = XName.Get("AlwaysShowEditorDuringAutomation");
        public static readonly XName ShowWelcomeDialog = XName.Get("ShowWelcomeDialog");
        public static readonly XName PlaceLargeSinglePatternUsingSingleImage = XName.Get("PlaceLargeSinglePatternUsingSingleImage");
        public static readonly XName OverridePatternSliceLength = XName.Get("OverridePatternSliceLength");
        public static readonly XName PatternSliceLength = XName.Get("PatternSliceLength");
      }
    }
  }
}
