/*
 * Named rendering groups for pattern-editor point visuals and anchors, shared as single static
 * instances so that every user refers to the same group object.
 */
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Core.Editors
{
  public static class PatternRenderingGroups
  {
    public static readonly RenderingGroup GeometryPoints = new RenderingGroup("GeometryPoints");
    public static readonly RenderingGroup NotchPoints = new RenderingGroup("NotchPoints");
    public static readonly RenderingGroup SnapPoints = new RenderingGroup("SnapPoints");
    public static readonly RenderingGroup GuidePoints = new RenderingGroup("GuidePoints");
    public static readonly RenderingGroup Anchors = new RenderingGroup("Anchors");
  }
}
