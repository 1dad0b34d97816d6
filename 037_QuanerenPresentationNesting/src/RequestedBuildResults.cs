/*
 * Read-only bundle of the results of a nest build. It holds the nest before and after the build, a
 * flag for whether the build concerns the current nest, the background, material, flaw and copy
 * visuals, and a spatial grid of the copies.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Presentation.Nesting
{
    public class RequestedBuildResults
    {
        /// <summary>
        /// Stores every argument as given, with no null checks or copies. The properties only
        /// expose these references.
        /// </summary>
        public RequestedBuildResults(Nest oldNest, Nest newNest, bool isCurrentNest, BackgroundVisual background, MaterialVisual material, FlawVisualDictionary flaws, CopyVisualDictionary copies, SpatialGrid<Copy> spatialGrid)
        {
            OldNest = oldNest;
            NewNest = newNest;
            IsCurrentNest = isCurrentNest;

            Background = background;
            Material = material;
            Flaws = flaws;
            Copies = copies;
            SpatialGrid = spatialGrid;
        }

        public Nest                             OldNest         { get; }
        public Nest                             NewNest         { get; }
        public bool                             IsCurrentNest   { get; }

        public BackgroundVisual                 Background      { get; }
        public MaterialVisual                   Material        { get; }
        public FlawVisualDictionary             Flaws           { get; }
        public CopyVisualDictionary             Copies          { get; }
        public SpatialGrid<Copy>                SpatialGrid     { get; }
    }
}
