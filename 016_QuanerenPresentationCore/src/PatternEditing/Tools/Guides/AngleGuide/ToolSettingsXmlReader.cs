/*
 * Rebuilds an angle-guide ToolSettings object from XML, mirroring ToolSettingsXmlBuilder. The
 * Builders table maps format version numbers to reader methods; BuildObject passes the table,
 * element, version and error record to AtomicReader.BuildObject, which selects the matching
 * reader. Version 1 is the only one registered, read by Build0001.
 */
using Quaneren.Core.Serialization;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide
{
  public static class ToolSettingsXmlReader
  {   
    #region Static Fields
    
    [NotNull]
    private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders 
      = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

    #endregion

    #region Private Methods

    [NotNull]
    private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
    {
      // Each supported stored format needs an entry here keyed by its version number; only version
      // 1 is present.
      return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
      {
        {
          1, Build0001
        }
      };
    }

    #endregion

    #region Public Methods

    [NotNull]
    public static ToolSettings BuildObject([NotNull] XElement element,
                                                       int version,
                                                       [CanBeNull] Func<ToolSettings> defaultValueFunction,
                                                       [CanBeNull] AtomicErrorRecord errorRecord)
    {
      // The version argument picks the reader from Builders; the error record, which may be null,
      // is forwarded for reporting read problems.
      return AtomicReader.BuildObject(Builders, element, version, errorRecord);
    }

    [NotNull]
    private static ToolSettings Build0001([NotNull] XElement element,
                                                      [CanBeNull] AtomicErrorRecord errorRecord)
    {
      // Reads the element's properties with the version 1 layout, with null passed as the last
      // argument.
      return AtomicReader.BuildObject<ToolSettings>(element,
        1,
        errorRecord,
        null);
    }
    #endregion
  }
}
