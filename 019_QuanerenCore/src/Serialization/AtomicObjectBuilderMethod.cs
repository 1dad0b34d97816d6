/*
 * Delegate that builds a T from an XML element, given an error record.
 */
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    public delegate T AtomicObjectBuilderMethod<out T>(XElement element, AtomicErrorRecord record);
}
