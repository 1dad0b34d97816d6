/*
 * Converts ProjectorSettings to and from XML elements through tables keyed by format version.
 * Builder writes through AtomicBuilder, and Reader reads through AtomicReader. Both tables hold
 * only key 1, paired with a Build0001 method. Constants.V0001 declares XNames made from plain
 * strings.
 */
using Quaneren.Core;
using Quaneren.Core.Operators;
using Quaneren.Core.Serialization;

using System;
using System.Collections.Generic;
using System.Xml.Linq;

using OpenCvSharp;

namespace Quaneren.Vision.Projection
{
  public static class ProjectorSettingsXml
  {
    #region Builder Class

    [Operator(OperatorCategory.Builder)]
    public static class Builder
    {
      #region Methods

      /// <summary>
      /// Maps each supported format version to the method that writes it; only version 1 is
      /// registered.
      /// </summary>
      private static Dictionary<int, AtomicElementBuilderMethod<ProjectorSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicElementBuilderMethod<ProjectorSettings>>()
        {
          { 1, Build0001 }
        };
      }

      #endregion

      #region Support Methods

      /// <summary>
      /// Passes the version table, element name, data and requested version to
      /// AtomicBuilder.BuildElement and returns its result unchanged.
      /// </summary>
      public static XElement BuildElement(XName name, ProjectorSettings data, int version)
      {
        return AtomicBuilder.BuildElement(Builders, name, data, version);
      }

      #endregion

      #region Builders

      /// <summary>
      /// Built once from GetBuilders during static initialization, before its first use, and then
      /// shared by every BuildElement call.
      /// </summary>
      private static readonly AtomicElementBuilderDictionary<ProjectorSettings> Builders
        = new AtomicElementBuilderDictionary<ProjectorSettings>(GetBuilders());

      /// <summary>
      /// Writes version 1 by passing the data and the number 1 to
      /// AtomicBuilder.BuildPropertyElements.
      /// </summary>
      private static IEnumerable<XElement> Build0001(ProjectorSettings data)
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

      private static Dictionary<int, AtomicObjectBuilderMethod<ProjectorSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicObjectBuilderMethod<ProjectorSettings>>()
        {
          { 1, Build0001 }
        };
      }

      #endregion

      #region Support Methods

      /// <summary>
      /// Passes the reader's version table, the element, the version and the error record to
      /// AtomicReader.BuildObject and returns its result.
      /// </summary>
      public static ProjectorSettings BuildObject(XElement element, int version, Func<ProjectorSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
      {
        return AtomicReader.BuildObject<ProjectorSettings>(Builders, element, version, errorRecord);
      }

      #endregion

      #region Builders

      private static readonly AtomicObjectBuilderDictionary<ProjectorSettings> Builders
        = new AtomicObjectBuilderDictionary<ProjectorSettings>(GetBuilders());

      /// <summary>
      /// Reads version 1 through the AtomicReader.BuildObject overload that takes a version number
      /// instead of a table.
      /// </summary>
      private static ProjectorSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
      {
        return AtomicReader.BuildObject<ProjectorSettings>(element, 1, errorRecord);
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
        /// XName.Get with one plain string gives a name in no namespace, and XName instances are
        /// atomized, so equal names compare by reference.
        /// </summary>
        public static readonly XName TurnOnProjectorWhenTakingPicture = XName.Get("TurnOnProjectorWhenTakingPicture");
        public static readonly XName FillColor = XName.Get("FillColor");
        public static readonly XName HideColor = XName.Get("HideColor");
        public static readonly XName HideBorderColor = XName.Get("HideBorderColor");
        public static readonly XName ProjectionDisplayCharacters = XName.Get("ProjectionDisplayCharacters");
        public static readonly XName ShowProjectionLabel = XName.Get("ShowProjectionLabel");
      }
    }

    #endregion Constants
  }
}
