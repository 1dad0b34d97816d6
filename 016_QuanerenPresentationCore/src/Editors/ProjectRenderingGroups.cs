/*
 * Named rendering groups for project-level labels, placement groups, flip icons and images, held
 * as single shared instances.
 */
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Core.Editors
{
  public static class ProjectRenderingGroups
  {
    public static readonly RenderingGroup Labels = new RenderingGroup("Labels");
    public static readonly RenderingGroup PlacementGroups = new RenderingGroup("PlacementGroups");
    public static readonly RenderingGroup FlipIcons = new RenderingGroup("FlipIcons");
    public static readonly RenderingGroup Images = new RenderingGroup("Images");
  }
}
