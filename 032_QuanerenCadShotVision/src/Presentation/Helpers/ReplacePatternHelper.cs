/*
 * Holds a fixed collection of patterns, a settable HasRedone flag and a dictionary that maps
 * CadShot elements to their visuals; each instance starts with its own empty dictionary.
 */
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Core;
using System.Collections.Generic;

namespace Quaneren.CadShotVision.Presentation.Helpers
{
    internal sealed class ReplacePatternHelper
    {
        public ReplacePatternHelper( IReadOnlyCollection<Pattern> patterns )
        {
            Patterns = patterns;
        }

        /// <summary>
        /// Apart from the dictionary's contents, this is the only writable state.
        /// </summary>
        public bool HasRedone { get; set; }

        public IReadOnlyCollection<Pattern> Patterns { get; }

        public IDictionary<CadShotElement, CadShotVisual> PatternVisuals { get; } = new Dictionary<CadShotElement, CadShotVisual>();
    }
}
