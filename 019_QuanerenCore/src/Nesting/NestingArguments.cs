using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting
{
    /// <summary>
    /// What NestHelpers works on: the copies to place, the obstructions they must keep clear of, the
    /// bounds of the table (or material) they must stay within, the outline of the hide they are on
    /// (null for a roll) and the spacing between a copy and an obstruction.
    /// </summary>
    public class NestingArguments
    {
        public NestingArguments(IEnumerable<Copy> copies, IEnumerable<Obstruction> obstructions, RectangularBounds tableBounds,
            Poly2d nestPerimeter = null, double spacing = 0)
        {
            Copies = copies.ToList().AsReadOnly();
            Obstructions = (obstructions ?? Enumerable.Empty<Obstruction>()).ToList().AsReadOnly();
            TableBounds = tableBounds;
            NestPerimeter = nestPerimeter;
            Spacing = spacing;
        }

        public ReadOnlyCollection<Copy> Copies { get; }

        public ReadOnlyCollection<Obstruction> Obstructions { get; }

        public RectangularBounds TableBounds { get; }

        public Poly2d NestPerimeter { get; }

        public double Spacing { get; }

        /// <summary>
        /// An obstruction's own spacing when it overrides it, else the arguments' spacing.
        /// </summary>
        public double GetSpacing(Obstruction obstruction)
        {
            return obstruction.UseSpacingOverride ? obstruction.SpacingOverride : Spacing;
        }
    }
}
