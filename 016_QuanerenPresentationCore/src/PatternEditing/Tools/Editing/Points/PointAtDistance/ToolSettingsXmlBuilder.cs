using System.Collections.Generic;
using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance
{
  #region XML Builder

  /// <summary>
  /// Contains methods and objects to construct the XML representation of the ToolSettings class.
  /// </summary>
  public static class ToolSettingsXmlBuilder
  {
    #region Builder Container

    /// <summary>
    /// This dictionary determines which methods to call to build the object's XML representation.
    /// Version numbering is not required to be sequential, but should be numerically ascending to be
    /// logical when used in the XML Builder dictionary.  The version numbers are specified as raw
    /// integers because there may be different classes being built that have the same version.
    /// This allows the version number to be meaningful within the scope of the class being deliniated.
    /// </summary>
    private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders =
      new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

    /// <summary>
    /// This method returns the dictionary of method references for the specific element representations
    /// of the object's properties.
    /// </summary>
    private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
    {
      // Only version 1 is registered, so a request for any other version has no entry in this map.
      // A new format needs a new entry here and a matching entry in the reader map.
      return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>
      {
        { 1, Build0001 }
      };
    }
    #endregion

    #region Main Builder Method

    /// <summary>
    /// Builds the specified object into an XML Element.
    /// </summary>
    /// <remarks>
    /// This method is the one that drives the overall XML representation for the specified object.
    /// </remarks>
    public static XElement BuildElement(XName name, ToolSettings data, int version)
    {
      // The version argument picks the entry in Builders. The same number must later be passed to
      // the reader, or the element names it expects will not match.
      return AtomicBuilder.BuildElement(Builders, name, data, version);
    }

    #endregion

    #region Build Sequence

    /// <summary>
    /// Build element method for version 1 of the object formatted definition.
    /// </summary>
    /// <remarks>
    /// Each Build method is customized to handle complex versioning and transformations.
    /// Simple builds may occur where no custom logic is required.  In this case, a
    /// general-purpose method supports construction using reflection on the properties
    /// that form the XmlSchema for the underlying object.
    /// </remarks>
    private static IEnumerable<XElement> Build0001(ToolSettings data)
    {
      // The version passed here must equal this method's key in the map. It selects the element
      // names registered under AtomicVersion 1 on each ToolSettings AtomicElement.
      return AtomicBuilder.BuildPropertyElements(data, 1, null);
    }
    #endregion
  }
  #endregion XML Builder

}
