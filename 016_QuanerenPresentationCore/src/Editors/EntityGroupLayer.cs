/*
 * A Layer subtype that adds no members or behaviour of its own.
 */
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Editors
{
  public class EntityGroupLayer : Layer
  {
    public EntityGroupLayer()
    {
    }
  }
}
