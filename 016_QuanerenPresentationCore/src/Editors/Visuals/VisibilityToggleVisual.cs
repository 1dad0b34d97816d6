/*
 * Base for builder-made visuals that can be shown or hidden and hit-tested. Each constructor
 * forwards to the matching VisualBuilder constructor and records the starting visibility, which
 * defaults to true. IsHitTestable always starts true, and the render descriptions are changed only
 * by SetVisibility.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Rendering;
using SharpDX;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Editors.Visuals
{
    public abstract class VisibilityToggleVisual : VisualBuilder, IHitTestableVisual
    {
        public bool IsHitTestable { get; set; } = true;
        public bool IsVisible { get; private set; }

        protected VisibilityToggleVisual(
            IResourceLifetimeManager lifetimeManager,
            ToolMap toolMap,
            Matrix3x2 transform,
            bool isVisible = true)
            : base(lifetimeManager, toolMap, transform)
        {
            IsVisible = isVisible;
        }

        protected VisibilityToggleVisual(
            ToolMap toolMap,
            VisualResource visual,
            Matrix3x2 transform,
            bool isVisible = true)
            : base(toolMap, visual, transform)
        {
            IsVisible = isVisible;
        }

        protected VisibilityToggleVisual(VisualBuilder builder, bool isVisible = true) : base(builder)
        {
            IsVisible = isVisible;
        }

        /// <summary>
        /// Visibility and hit-testability change together. Hiding also turns off hit testing, and
        /// showing turns it back on even if IsHitTestable had been set to false separately. Every
        /// render description gets the same flag.
        /// </summary>
        public virtual void SetVisibility(bool show)
        {
            IsVisible = show;
            IsHitTestable = show;
            RenderDescriptions.ForEach(r => r.IsVisible = show);
        }
    }
}
