/*
 * Checks that enumerating a RenderDescriptions yields both the items added directly and those
 * added as a named group through AddRange, in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.Rendering.Elements;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class RenderDescriptionsTests
    {
        [Fact]
        public void CopyingRenderDescriptionsKeepsGroupedItems()
        {
            var inList = new RenderDescription(new BypassElement());
            var inGroup = new RenderDescription(new BypassElement());
            var descriptions = new RenderDescriptions { inList };
            // AddRange takes a read-only list and a group name. The grouped item must still come
            // out when the collection is copied with ToArray.
            descriptions.AddRange(new List<RenderDescription> { inGroup }.AsReadOnly(), "ruler");

            Assert.Equal(new[] { inList, inGroup }, descriptions.ToArray());
        }
    }
}
