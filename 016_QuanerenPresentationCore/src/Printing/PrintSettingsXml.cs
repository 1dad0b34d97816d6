/*
 * Reads and writes PrintSettings as XML through versioned builder tables from the Quaneren
 * serialization library, and names the XML elements for its settings. Builder maps version 1 to a
 * method that writes the object's properties as child elements. It passes that table, the name,
 * the data and the version to AtomicBuilder.BuildElement. Reader maps version 1 to a method that
 * rebuilds the object from an element through AtomicReader. Constants lists the version-1 element
 * names in groups: section and page setup, common, summary, pattern and nest settings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using static Quaneren.Core.Extensions;
using Quaneren.Core.Serialization;
using System.Drawing.Printing;

namespace Quaneren.Presentation.Core.Printing
{
  public static class PrintSettingsXml
  {
    #region Builder

    public static class Builder
    {
      /// <summary>
      /// Created once from GetBuilders when the class is first used, and version 1 is its only
      /// entry. A new format version needs an entry here and a matching entry in Reader, so that
      /// what is written can also be read.
      /// </summary>
      private static readonly AtomicElementBuilderDictionary<PrintSettings> Builders = new AtomicElementBuilderDictionary<PrintSettings>(GetBuilders());

      private static Dictionary<int, AtomicElementBuilderMethod<PrintSettings>> GetBuilders()
      {
        var builders = new Dictionary<int, AtomicElementBuilderMethod<PrintSettings>>
        {
          {1, Build0001}
        };
        return builders;
      }

      /// <summary>
      /// Does not build the element itself, as ToolTipContainerXml.ElementBuilder does. Instead it
      /// passes the version table together with the name, data and version to
      /// AtomicBuilder.BuildElement.
      /// </summary>
      public static XElement BuildElement(XName name, PrintSettings data, int version)
      {
        return AtomicBuilder.BuildElement(Builders, name, data, version);
      }

      private static IEnumerable<XElement> Build0001(PrintSettings data)
      {
        // Writes the PrintSettings properties as child elements by calling
        // AtomicBuilder.BuildPropertyElements with version 1.
        return AtomicBuilder.BuildPropertyElements(data, 1);
      }
    }

    #endregion
    #region Reader

    public static class Reader
    {
      /// <summary>
      /// Holds the same single version as Builder.Builders, so settings written at version 1 have a
      /// matching reader.
      /// </summary>
      private static readonly AtomicObjectBuilderDictionary<PrintSettings > Builders = new AtomicObjectBuilderDictionary<PrintSettings >(GetBuilders());

      private static Dictionary<int, AtomicObjectBuilderMethod<PrintSettings >> GetBuilders()
      {
        var builders = new Dictionary<int, AtomicObjectBuilderMethod<PrintSettings >>
        {
          {1, Build0001}
        };
        return builders;
      }

      public static PrintSettings BuildObject(XElement element, int version, Func<PrintSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // Passes the version table, the element, the requested version and the error record to
        // AtomicReader.BuildObject.
        return AtomicReader.BuildObject(Builders, element, version, errorRecord);
      }

      private static PrintSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
      {
        // Rebuilds a PrintSettings from the element through the generic AtomicReader.BuildObject
        // at version 1, passing errorRecord along.
        return AtomicReader.BuildObject<PrintSettings>(element, 1, errorRecord);
      }
    }

    #endregion

    #region Constants

    /// <summary>
    /// The element names are grouped under V0001, the only format version listed here.
    /// </summary>
    public static class Constants
    {
      #region V0001

      public static class V0001
      {
        /// <summary>
        /// These names cover whether each settings section is expanded, followed by paper kind,
        /// page margin, page orientation and image quality.
        /// </summary>
        public static readonly XName IsPageSetupExpanded = XName.Get("IsPageSetupExpanded");
        public static readonly XName IsGeneralExpanded = XName.Get("IsGeneralExpanded");
        public static readonly XName IsSummaryExpanded = XName.Get("IsSummaryExpanded");
        public static readonly XName IsPatternsExpanded = XName.Get("IsPatternsExpanded");
        public static readonly XName IsMaterialsAndNestsExpanded = XName.Get("IsMaterialsAndNestsExpanded");
        public static readonly XName PaperKind = XName.Get("PaperKind");
        public static readonly XName PageMargin = XName.Get("PageMargin");
        public static readonly XName PageOrientation = XName.Get("PageOrientation");
        public static readonly XName ImageQuality = XName.Get("ImageQuality");

        #region Common

        /// <summary>
        /// Names for settings that are not tied to one kind of printout: full paths, data grid
        /// lines, and label font size and alignment.
        /// </summary>
        public static readonly XName IsShowingFullPaths = XName.Get("IsShowingFullPaths");
        public static readonly XName ShowDataGridRowLines = XName.Get("ShowDataGridRowLines");
        public static readonly XName ShowDataGridColumnLines = XName.Get("ShowDataGridColumnLines");
        public static readonly XName LabelFontSize = XName.Get("LabelFontSize");
        public static readonly XName LabelAlignment = XName.Get("LabelAlignment");

        #endregion

        #region Summary

        /// <summary>
        /// Names for the project summary: forcing it to portrait, and whether it includes patterns,
        /// materials and nests.
        /// </summary>
        public static readonly XName ForceProjectSummaryToPortrait = XName.Get("ForceProjectSummaryToPortrait");
        public static readonly XName IncludePatternsInProjectSummary = XName.Get("IncludePatternsInProjectSummary");
        public static readonly XName IncludeMaterialsInProjectSummary = XName.Get("IncludeMaterialsInProjectSummary");
        public static readonly XName IncludeNestsInProjectSummary = XName.Get("IncludeNestsInProjectSummary");

        #endregion

        #region Pattern

        /// <summary>
        /// Names for pattern pages: whether they are included, their header and footer, fill, and
        /// pattern names.
        /// </summary>
        public static readonly XName IncludePatterns = XName.Get("IncludePatterns");
        public static readonly XName ShowPatternPageHeader = XName.Get("ShowPatternPageHeader");
        public static readonly XName ShowPatternPageFooter = XName.Get("ShowPatternPageFooter");
        public static readonly XName UsePatternFill = XName.Get("UsePatternFill");
        public static readonly XName ShowPatternNames = XName.Get("ShowPatternNames");

        #endregion

        #region Nest

        /// <summary>
        /// Names for nest pages: whether they are included, their header and footer, copy fill,
        /// copy names and placement groups.
        /// </summary>
        public static readonly XName IncludeNests = XName.Get("IncludeNests");
        public static readonly XName ShowNestPageHeader = XName.Get("ShowNestPageHeader");
        public static readonly XName ShowNestPageFooter = XName.Get("ShowNestPageFooter");
        public static readonly XName UseCopyFill = XName.Get("UseCopyFill");
        public static readonly XName ShowCopyNames = XName.Get("ShowCopyNames");
        public static readonly XName ShowPlacementGroups = XName.Get("ShowPlacementGroups");

        #endregion
      }

      #endregion
    }

    #endregion
  }
}
