/*
 * Turns AppSettings into an XElement. BuildElement picks the builder registered for the requested
 * version, or the last registered one if that version is absent. It records the version actually
 * used in a Version attribute.
 */
using Quaneren.Core.Serialization;

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Workflow {
  public static class AppSettingsXmlBuilder {
    private static readonly AtomicElementBuilderDictionary<AppSettings> Builders = new(GetBuilders());

    private static Dictionary<int, AtomicElementBuilderMethod<AppSettings>> GetBuilders() => new() {
      { 1, Build0001 }
    };

    public static XElement BuildElement(XName name, AppSettings data, int version) {
      // With only version 1 registered, a request for version 3 falls back to 1, and 1 is what
      // gets written.
      int dictionaryVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;

      XAttribute versionAttribute = new(
        AppSettingsXmlConstants.Version,
        dictionaryVersion);

      AtomicElementBuilderMethod<AppSettings> builder = Builders[dictionaryVersion];

      return new(name, versionAttribute, builder(data));
    }

    private static IEnumerable<XElement> Build0001(AppSettings data) => AtomicBuilder.BuildPropertyElements(data, 1);
  }
}
