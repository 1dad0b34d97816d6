/*
 * Event data naming the entity type whose plotting tool is being validated, with an optional
 * fallback tool reference; a null type is rejected.
 */
using System;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Editors
{
  public class PlottingToolValidationEventArgs : EventArgs
  {
    public PlottingToolValidationEventArgs(Type entityType, ToolReference fallbackToolReference = null)
    {
      EntityType = entityType ?? throw new ArgumentNullException(nameof(entityType));
      FallbackToolReference = fallbackToolReference;
    }


    public Type EntityType { get; }
    public ToolReference FallbackToolReference { get; }
  }
}
