using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>The patterns of a project, with their selection and common bounds.</summary>
    [Serializable]
    public class PatternCollection : List<Pattern>
    {
        public IEnumerable<Pattern> Selected
        {
            get { return this.Where(p => p.IsSelected); }
        }

        /// <summary>The bounds of all placed patterns; an empty box at the origin when there are none.</summary>
        public MinMax MinMax
        {
            get
            {
                if (Count == 0)
                    return new MinMax();
                return new MinMax(this.SelectMany(p => new[] { p.MinMax.Min, p.MinMax.Max }));
            }
        }

        public void AddPattern(int index, Pattern pattern)
        {
            Insert(Math.Max(0, Math.Min(index, Count)), pattern);
            InvalidatePatterns();
        }

        /// <summary>Removes the pattern and gives the place it had (-1 when it was not here).</summary>
        public int RemovePattern(Pattern pattern)
        {
            int index = IndexOf(pattern);
            if (index >= 0)
            {
                RemoveAt(index);
                InvalidatePatterns();
            }
            return index;
        }

        /// <summary>Puts the new pattern in the old one's place.</summary>
        public void SwapPatterns(Pattern oldPattern, Pattern newPattern)
        {
            int index = IndexOf(oldPattern);
            if (index >= 0)
                this[index] = newPattern;
            else
                Add(newPattern);
            InvalidatePatterns();
        }

        [field: NonSerialized]
        public event EventHandler PatternsChanged;

        /// <summary>Tells the listeners that patterns were changed in place (moved, turned, flipped).</summary>
        public void InvalidatePatterns()
        {
            EventHandler handler = PatternsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
