/*
 * A list of Nest objects that can be created empty or filled from an existing sequence.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Nesting
{
    public class NestCollection : List<Nest>
    {
        public NestCollection()
        {
        }

        public NestCollection(IEnumerable<Nest> nests) : base(nests)
        {
        }
    }
}
