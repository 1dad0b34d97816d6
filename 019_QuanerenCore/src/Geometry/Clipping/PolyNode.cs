/*
 * A polygon-tree node with a list of integer points, a parent link and child nodes. AddChild sets
 * both links, while assigning Parent directly does not add the node to Children.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Geometry.Clipping
{
    public class PolyNode
    {
        public PolyNode Parent { get; set; }
        public List<IntPoint> Polygon { get; } = new List<IntPoint>();
        public List<PolyNode> Children { get; } = new List<PolyNode>();

        public bool IsOpen { get; set; }

        /// <summary>
        /// Flips the flag once per ancestor. No parent gives true, one parent gives false, and two
        /// give true.
        /// </summary>
        public bool IsHoleNode()
        {
            var result = true;
            for (var node = Parent; node != null; node = node.Parent)
                result = !result;
            return result;
        }

        internal void AddChild(PolyNode child)
        {
            Children.Add(child);
            child.Parent = this;
        }
    }
}
