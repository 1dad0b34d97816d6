/*
 * The root of a polygon tree, which also keeps every node in the flat list AllPolys. Total is the
 * AllPolys count, less one when the first child is not AllPolys[0]. Clear empties both lists but
 * leaves the root's own Polygon untouched.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Geometry.Clipping
{
    public class PolyTree : PolyNode
    {
        public List<PolyNode> AllPolys { get; } = new List<PolyNode>();

        public int Total
        {
            get
            {
                var result = AllPolys.Count;
                if (result > 0 && Children[0] != AllPolys[0])
                    result--;
                return result;
            }
        }

        public PolyNode GetFirst() => Children.Count > 0 ? Children[0] : null;

        public void Clear()
        {
            for (var i = 0; i < AllPolys.Count; i++)
                AllPolys[i] = null;

            AllPolys.Clear();
            Children.Clear();
        }
    }
}
