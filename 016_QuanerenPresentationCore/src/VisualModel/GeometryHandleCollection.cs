/*
 * An observable list of handles that can be looked up by their Property enum value and driven
 * through that lookup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel
{
    public class GeometryHandleCollection : ObservableCollection<GeometryHandle>
    {
        public void AddRange(IEnumerable<GeometryHandle> handles)
        {
            foreach (var handle in handles)
            {
                this.Add(handle);
            }
        }

        public GeometryHandle GetHandle(Enum handleProperty)
        {
            // SingleOrDefault gives null when no handle has the property and throws
            // InvalidOperationException when two do.
            return this.SingleOrDefault(handle => handle.Property != null && handle.Property.Equals(handleProperty));
        }

        public void InvokeVisualMutator(Enum property, Point2d point)
        {
            var handle = GetHandle(property);
            // A property with no handle gives null here, and the call then throws.
            handle.InvokeVisualMutator(point);
        }
    }
}
