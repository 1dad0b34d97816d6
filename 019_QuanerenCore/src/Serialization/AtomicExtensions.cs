/*
 * Walks up Parent links to the topmost ancestor; an element with no parent is returned itself.
 */
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    public static class AtomicExtensions
    {
        public static XElement GetRootElement(this XElement element)
        {
            while (true)
            {
                if (element.Parent == null)
                    return element;

                element = element.Parent;
            }
        }
    }
}
