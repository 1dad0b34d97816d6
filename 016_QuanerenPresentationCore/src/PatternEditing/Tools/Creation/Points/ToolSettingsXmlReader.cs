/*
 * Reads a ToolSettings instance back from XML by format version: BuildObject passes the element,
 * version and error record to AtomicReader together with a table mapping each version number to a
 * reader method. Only version 1 is registered, and it rebuilds the object from its element at
 * format version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points {
    public static class ToolSettingsXmlReader {

        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders() {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>{
{1, Build0001}//version 1
            };
        }

        public static ToolSettings BuildObject( XElement element, int version, System.Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord ) {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #region versions

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
            return AtomicReader.BuildObject<ToolSettings>( element, 1, errorRecord );
        }
        #endregion
    }
}
