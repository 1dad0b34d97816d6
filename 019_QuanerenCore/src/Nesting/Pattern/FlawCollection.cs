using System.Collections.Generic;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// List of flaws of a material instance.
    /// </summary>
    public class FlawCollection : List<Flaw>
    {
        public FlawCollection()
        {
        }

        public FlawCollection(IEnumerable<Flaw> flaws) : base(flaws)
        {
        }
    }
}
