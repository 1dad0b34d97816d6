/*
 * Rebuilds AppSettings from an XElement. BuildObject hands the version-keyed builder table, the
 * element, the requested version and the error record to AtomicReader. The only registered
 * builder, for version 1, delegates back to AtomicReader with version 1.
 */
using Quaneren.Core.Serialization;

using System.Collections.Generic;
using System.Xml.Linq;

namespace Workflow {
  public static class AppSettingsXmlReader {
    private static readonly AtomicObjectBuilderDictionary<AppSettings> Builders = new(GetBuilders());

    private static Dictionary<int, AtomicObjectBuilderMethod<AppSettings>> GetBuilders() => new() {
      { 1, Build0001 }
    };

    public static AppSettings BuildObject(XElement element, int version, AtomicErrorRecord errorRecord) {
      return AtomicReader.BuildObject(Builders, element, version, errorRecord);
    }

    private static AppSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
      return AtomicReader.BuildObject<AppSettings>(element, 1, errorRecord);
    }
  }
}
