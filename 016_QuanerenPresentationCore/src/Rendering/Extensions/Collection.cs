/*
 * Runs an action on every render description whose Element is a GeometryElement, in collection
 * order. Descriptions whose element is null or of another type are skipped, because the `is` test
 * fails for them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class Collection
    {
        public static void AllGeometry(this ReadOnlyCollection<RenderDescription> renderDescriptions, Action<GeometryElement> function)
        {
            renderDescriptions.Where(d => d.Element is GeometryElement).Select(d => d.Element as GeometryElement).ForEach(function);
        }
    }
}
