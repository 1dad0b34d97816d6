/*
 * Dictionary from string keys to string values, adding no members.
 */
using System.Collections.Generic;

namespace Quaneren.Conversion.Pan
{
    public class PanXmlFileMap : Dictionary<string, string>
    {
        public PanXmlFileMap() : base() { }
    }
}
