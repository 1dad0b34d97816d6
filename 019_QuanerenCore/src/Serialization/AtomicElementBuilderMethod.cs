/*
 * Delegate that turns one value into a sequence of XML elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    public delegate IEnumerable<XElement> AtomicElementBuilderMethod<in T>(T data);
}
