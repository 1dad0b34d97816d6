using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance
{
  #region XML Reader

  /// <summary>
  /// Contains methods and objects to construct an instance of the ToolSettings class from an
  /// XML Element representation.
  /// </summary>
  public static class ToolSettingsXmlReader
  {
    #region Builder Container

    /// <summary>
    /// This dictionary determines which methods to call to build the object's property values.
    /// Version numbering is not required to be sequential, but should be numerically ascending to be logical
    /// when used in the XML Builder dictionary.  The version numbers are specified as raw
    /// integers because there may be different classes being built that have the same version.
    /// This allows the version number to be meaningful within the scope of the class being deliniated.
    /// </summary>
    private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

    /// <summary>
    /// This method returns the dictionary of method references for the specific object representations
    /// of the object's properties.
    /// </summary>
    private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
    {
      // Keys must match the builder map. A file written as version 1 can only be read back if
      // version 1 is registered here too.
      return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
      {
        { 1, Build0001 }
      };
    }
    #endregion

    #region Main Builder Method

    /// <summary>
    /// Does the work of creating an object from the designated XML Element.
    /// </summary>
    /// <remarks>
    /// This method is the one that drives the overall construction sequence for the specified object.
    /// </remarks>
    public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
    {
      // defaultValueFunction is accepted but not passed on. Problems found while reading go to
      // errorRecord, which the caller supplies.
      return AtomicReader.BuildObject(Builders, element, version, errorRecord);
    }
    #endregion

    #region Build Sequence

    /// <summary>
    /// Build method for version 1 of the formatted object definition.
    /// </summary>
    /// <remarks>
    /// Each Build method is customized to handle complex versioning and transformations.
    /// Simple builds may occur where no custom logic is required.  In this case, a
    /// general-purpose method supports construction using reflection on the properties
    /// that form the XmlSchema for the underlying object.
    /// </remarks>
    private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
    {
      // Relies on each AtomicElement on ToolSettings having an AtomicVersion numbered 1. An
      // element without one is not read for this version.
      return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord, null);
    }
    #endregion
  }
  #endregion XML Reader
}
