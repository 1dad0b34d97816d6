/*
 * Builds a Root from nested XML with AtomicReader.BuildObject. It checks that a property marked
 * [AtomicResolve] on a nested object is filled with the enclosing [AtomicInstance] object whose
 * type fits the property. Root declares one AtomicElement per field. The version-1 reader of each
 * element recurses into BuildObject for Other or Child and passes down the same error record. The
 * writers only emit empty elements, because the test only reads.
 */
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class AtomicReaderTests
    {
        public interface ISource
        {
        }

        /// <summary>
        /// Settings as the applications hold them: the root is the source its children resolve,
        /// and another whole-object instance is read before it.
        /// </summary>
        [AtomicInstance]
        public class Root : ISource
        {
            /// <summary>
            /// The element is named after the _other field and has a null default. Its version-1
            /// reader recurses into BuildObject, and its writer returns an empty element with the
            /// given name.
            /// </summary>
            public static readonly AtomicElement<Other> OtherElement = new AtomicElement<Other>(nameof(_other), () => null,
                new AtomicVersion<Other>(1, "Other", (e, v, d, r) => AtomicReader.BuildObject<Other>(e, v, r), (n, o, v) => new XElement(n)));

            public static readonly AtomicElement<Child> ChildElement = new AtomicElement<Child>(nameof(_child), () => null,
                new AtomicVersion<Child>(1, "Child", (e, v, d, r) => AtomicReader.BuildObject<Child>(e, v, r), (n, c, v) => new XElement(n)));

            public Other _other;
            public Child _child;
        }

        [AtomicInstance]
        public class Other
        {
        }

        public class Child
        {
            /// <summary>
            /// Child itself is not an [AtomicInstance]. Root is the one instance here that
            /// implements ISource, so Source must receive Root.
            /// </summary>
            [AtomicResolve]
            public ISource Source { get; set; }
        }

        [Fact]
        public void ResolvedPropertyGetsTheInstanceOfItsType()
        {
            var record = new AtomicErrorRecord();

            // The XML lists Other before Child, so another [AtomicInstance] object already exists
            // when Child is read. Resolution must still pick Root by type, not whichever instance
            // came last.
            var root = AtomicReader.BuildObject<Root>(new XElement("Root", new XElement("Other"), new XElement("Child")), 1, record);

            Assert.NotNull(root._other);
            Assert.Same(root, root._child.Source);
        }
    }
}
