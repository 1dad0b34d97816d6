/*
 * Bundles the inputs of one nesting step: the copies to move, the copies they must avoid, the
 * travel bounds, a default spacing and spacing overrides for single copies. The constructor copies
 * the given collections, so later changes to the caller's sequences or dictionary don't reach it.
 * Spacing lookups use a copy's override when it has one and the default otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;

namespace Quaneren.Mathematics
{
    public class NestArguments
    {
        public NestArguments(IEnumerable<Copy> items, IEnumerable<Copy> obstructions, MinMax bounds, double interSpacing, IDictionary<Copy, double> specificSpacings)
        {
            _items = new List<Copy>(items);
            // A copy that is also an item is left out of the obstructions, so a moving copy is not
            // tested against itself.
            _obstructions = new List<Copy>(obstructions.Where(o => !_items.Contains(o)));
            if (specificSpacings == null)
                _specificSpacings = new Dictionary<Copy, double>();
            else
                _specificSpacings = new Dictionary<Copy, double>(specificSpacings);

            _bounds = bounds;
            _interSpacing = interSpacing;
        }

        List<Copy> _items;
        List<Copy> _obstructions;

        Dictionary<Copy, double> _specificSpacings;

        MinMax _bounds;
        double _interSpacing;

        public IEnumerable<Copy> Items { get { return _items.AsReadOnly(); } }
        public IEnumerable<Copy> Obstructions { get { return _obstructions.AsReadOnly(); } }
        public MinMax Bounds { get { return _bounds; } }

        public double InterSpacing { get { return _interSpacing; } }
        public double GetCopySpacing(Copy copy)
        {
            double cspace;
            if (_specificSpacings.TryGetValue(copy, out cspace))
                return cspace;

            return InterSpacing;
        }

        public double GetCopySpacing(IEnumerable<Copy> copies)
        {
            // Uses the largest spacing of the given copies. For example, overrides of 2 and 5 with
            // a default of 3 give 5. An empty sequence makes Max throw.
            return copies.Select(GetCopySpacing).Max();
        }

        public double GetCopySpacing(params Copy[] copies)
        {
            return copies.Select(GetCopySpacing).Max();
        }
    }
}
