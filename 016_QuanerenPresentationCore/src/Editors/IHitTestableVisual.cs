using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// A visual that hit testing (spatial grids, hit testers) may pick.
    /// </summary>
    public interface IHitTestableVisual
    {
        bool IsHitTestable { get; set; }

        RenderDescriptions RenderDescriptions { get; }
    }
}
