/*
 * Groups adjusters, two-point controls and enhancers into one object, each held in a readonly
 * collection that is created along with the object.
 */
using System.Collections.Generic;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Enhancers;

namespace Templates.Engine.IO.Serialization
{
    internal class ControlLoadResult
    {
        private readonly List<Adjuster> _adjusters = new List<Adjuster>();
        private readonly TwoPointControlCollection _twoPointControls = new TwoPointControlCollection();
        private readonly List<Enhancer> _enhancers = new List<Enhancer>();

        /// <summary>
        /// Returns the stored list itself, so callers fill it in place; with no setter, the list
        /// can never be replaced.
        /// </summary>
        public List<Enhancer> Enhancers
        {
            get { return _enhancers; }
        }

        public List<Adjuster> Adjusters
        {
            get { return _adjusters; }
        }

        public TwoPointControlCollection TwoPointControls
        {
            get { return _twoPointControls; }
        }
    }
}
