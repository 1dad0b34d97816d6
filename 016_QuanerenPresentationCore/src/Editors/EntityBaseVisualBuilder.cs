/*
 * Base for visuals that colour entities by tool. GetBrushIndex gives -1 for elements that are not
 * an Entity, and leaves the choice for an entity to the subclass's GetToolBrushIndex.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using SharpDX;

namespace Quaneren.Presentation.Core.Editors
{
  public abstract class EntityBaseVisualBuilder : VisibilityToggleVisual
  {
    protected EntityBaseVisualBuilder(IResourceLifetimeManager lifetimeManager, ToolMap toolMap)
      : base(lifetimeManager, toolMap, Matrix3x2.Identity, true)
    {
    }


    protected EntityBaseVisualBuilder(ToolMap toolMap, VisualResource resource)
      : base(toolMap, resource, Matrix3x2.Identity, true)
    {
    }


    protected abstract int GetToolBrushIndex(Entity entity);


    public override int GetBrushIndex<T>(T element)
    {
      var entity = element as Entity;
      if (entity == null)
      {
        // -1 is the value this type returns for "no brush" when the element is not an Entity.
        return -1;
      }
      return GetToolBrushIndex(entity);
    }
  }
}
