/*
 * Defines the editor surface that plotting actions use: the canvas to render, the hit tester and
 * input state, the per-copy visual and recut maps, and scrolling.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Plotting.Recuts;
using System.Collections.Generic;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Plotting
{
    public interface IPlottingView : IResourceLifetimeManager
    {
        CanvasStatistics CanvasStatistics { get; }
        ProjectDefinition ProjectDefinition { get; }
        InputEventManager InputEventManager { get; }
        PlottingHitTester HitTester { get; }
        Canvas Canvas { get; }

        PlottingVisualDictionary Visuals { get; }
        /// <summary>
        /// MarkCopyForRecut indexes Visuals directly with a hit copy but probes this map with
        /// TryGetValue, so a copy may lack an entry here.
        /// </summary>
        Dictionary<Copy, CopyRecut> RecutMap { get; }
        SpatialGrid<Copy> SpatialGrid { get; }

        /// <summary>
        /// ScrollLeft and ScrollRight act only when this is Scrollable.
        /// </summary>
        PlottingViewMode ViewMode { get; }

        RectangularBounds GetBounds(Nest currentNest);
        void ScrollCanvasLeft();
        void ScrollCanvasRight();
    }
}
