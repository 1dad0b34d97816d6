/*
 * Converts VisionSystemSettings to and from XML elements through tables keyed by format version.
 * Builder.BuildElement hands its table to AtomicBuilder, and Reader.BuildObject hands its table to
 * AtomicReader. Both tables map only version 1 to a Build0001 method. Reader.BuildObject also
 * falls back to a caller-supplied default when reading yields null. Constants.V0001 declares
 * XNames for the calibration table settings.
 */
using Quaneren.Core;
using Quaneren.Core.Operators;
using Quaneren.Core.Serialization;

using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Vision.Settings
{
  public static class VisionSystemSettingsXml
  {
    #region Builder Class

    [Operator(OperatorCategory.Builder)]
    public static class Builder
    {
      #region Methods

      /// <summary>
      /// Version table for writing, holding one entry: version 1 mapped to Build0001.
      /// </summary>
      private static Dictionary<int, AtomicElementBuilderMethod<VisionSystemSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicElementBuilderMethod<VisionSystemSettings>>()
        {
          { 1, Build0001 }
        };
      }

      #endregion

      #region Support Methods

      /// <summary>
      /// Returns whatever AtomicBuilder.BuildElement produces from the table, the element name, the
      /// data and the requested version.
      /// </summary>
      public static XElement BuildElement(XName name, VisionSystemSettings data, int version)
      {
        return AtomicBuilder.BuildElement(Builders, name, data, version);
      }

      #endregion

      #region Builders

      /// <summary>
      /// Created once during static initialization from GetBuilders, so every BuildElement call
      /// shares this table.
      /// </summary>
      private static readonly AtomicElementBuilderDictionary<VisionSystemSettings> Builders
        = new AtomicElementBuilderDictionary<VisionSystemSettings>(GetBuilders());

      /// <summary>
      /// Writes version 1 by passing the data and the number 1 to
      /// AtomicBuilder.BuildPropertyElements.
      /// </summary>
      private static IEnumerable<XElement> Build0001(VisionSystemSettings data)
      {
        return AtomicBuilder.BuildPropertyElements(data, 1);
      }

      #endregion Builders
    }

    #endregion Builder Class

    #region Reader Class

    [Operator(OperatorCategory.Builder)]
    public static class Reader
    {
      #region Methods

      /// <summary>
      /// Version table for reading, holding one entry: version 1 mapped to Build0001.
      /// </summary>
      private static Dictionary<int, AtomicObjectBuilderMethod<VisionSystemSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicObjectBuilderMethod<VisionSystemSettings>>()
        {
          { 1, Build0001 }
        };
      }

      #endregion

      #region Support Methods

      /// <summary>
      /// When AtomicReader returns nothing for a missing or unreadable element, defaultValueFunction
      /// (if supplied) provides the value returned instead.
      /// </summary>
      public static VisionSystemSettings BuildObject(XElement element, int version, Func<VisionSystemSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        // The reader's version table is passed with the element, so the result depends on what
        // AtomicReader does for this version.
        VisionSystemSettings result = AtomicReader.BuildObject<VisionSystemSettings>(Builders, element, version, errorRecord);
        // The fallback runs only on a null result. A non-null result is returned whatever
        // errorRecord holds. With a null result and no default function, null reaches the caller.
        if (result == null && defaultValueFunction != null)
          return defaultValueFunction();
        return result;
      }

      #endregion

      #region Builders

      /// <summary>
      /// Created once during static initialization from GetBuilders and shared by every BuildObject
      /// call.
      /// </summary>
      private static readonly AtomicObjectBuilderDictionary<VisionSystemSettings> Builders
        = new AtomicObjectBuilderDictionary<VisionSystemSettings>(GetBuilders());

      /// <summary>
      /// Reads version 1 through the AtomicReader.BuildObject overload that takes the version
      /// number directly instead of a table.
      /// </summary>
      private static VisionSystemSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
      {
        return AtomicReader.BuildObject<VisionSystemSettings>(element, 1, errorRecord);
      }

      #endregion Builders
    }

    #endregion Reader Class 

    #region Constants

    public static class Constants
    {
      public static class V0001
      {
        /// <summary>
        /// Plain-string XNames in no namespace. Atomization makes equal names the same instance.
        /// </summary>
        public static readonly XName CalibrationCirclesPerRow = XName.Get("CalibrationCirclesPerRow");
        public static readonly XName CalibrationCirclesPerColumn = XName.Get("CalibrationCirclesPerColumn");
        public static readonly XName CalibrationMatWidth = XName.Get("CalibrationMatWidth");
        public static readonly XName CalibrationMatHeight = XName.Get("CalibrationMatHeight");
        public static readonly XName IsMatWhite = XName.Get("IsMatWhite");
        public static readonly XName HasLocationMarkers = XName.Get("HasLocationMarkers");
        public static readonly XName TableLengthUnits = XName.Get("TableLengthUnits");
        public static readonly XName IsMatRotated = XName.Get("IsMatRotated");
      }
    }

    #endregion Constants
  }
}
