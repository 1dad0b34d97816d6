/*
 * Writes a ToolSettings instance as an XML element in a chosen format version: BuildElement hands
 * the name, data and version to AtomicBuilder along with a table mapping each version number to a
 * builder method. Only version 1 is registered, and it emits the settings' property elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points {
    public static class ToolSettingsXmlBuilder {

        private static readonly AtomicElementBuilderDictionary<ToolSettings> Builders = new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders() {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>>{
{1, Build0001}// First version
            };
        }

        public static XElement BuildElement( XName name, ToolSettings data, int version ) {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #region versions

        private static IEnumerable<XElement> Build0001( ToolSettings data ) { 
            return AtomicBuilder.BuildPropertyElements( data, 1 );
        }
        #endregion
    }
}
