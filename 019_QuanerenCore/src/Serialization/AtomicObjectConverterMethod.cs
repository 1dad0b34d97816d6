/*
 * Delegate that writes data as an XML element with the given name and version.
 */
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    public delegate XElement AtomicObjectConverterMethod<in T>(XName name, T data, int version);
}
