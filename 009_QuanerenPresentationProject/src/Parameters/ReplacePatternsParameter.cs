/*
 * Is itself a dictionary from pattern to pattern, filled from the map it is given. It also carries
 * a cancellation token, a dependency container, bounds, a read-only view of the visuals keyed by
 * Guid, and a geometry resource generation mode that defaults to GeometryResourceGeneration.New.
 */
using System;
using System.Threading;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;

using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Project.Parameters
{
    public class ReplacePatternsParameter : Dictionary<Pattern, Pattern>
    {
        public ReplacePatternsParameter(CancellationToken cancellationToken, VisualDependencyContainer dependencyContainer, PatternVisualDictionary visuals,
            Dictionary<Pattern, Pattern> patterns, RectangularBounds bounds, GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
        {
            CancellationToken = cancellationToken;
            DependencyContainer = dependencyContainer;
            // The visuals are exposed only through a read-only dictionary, so code handling this
            // parameter cannot add or remove entries through it.
            Visuals = visuals.ToReadOnly();
            Bounds = bounds;
            // Entries are copied in one by one with Add, so later changes to the passed map do not
            // affect this dictionary.
            foreach (var kvp in patterns) Add(kvp.Key, kvp.Value);
            ResourceGeneration = resourceGeneration;
        }

        #region Properties
        public CancellationToken CancellationToken { get; }

        public VisualDependencyContainer DependencyContainer { get; }

        public RectangularBounds Bounds { get; }

        public ReadOnlyDictionary<Guid, PatternVisual> Visuals { get; }

        public GeometryResourceGeneration ResourceGeneration { get; }
        #endregion
    }
}
