/*
 * Pairs a continuous entity with the visuals that draw it, and exposes their render descriptions
 * as one flat sequence together with a settable IsInCanvas flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
  public class ExtendTrimSegmentedEntityContainer
  {
    public ExtendTrimSegmentedEntityContainer(ContinuousEntity entity, IEnumerable<EntityVisual> visuals)
    {
      Entity = entity ?? throw new ArgumentNullException(nameof(entity));
      Visuals = visuals.ToList().AsReadOnly();
    }

    public ContinuousEntity Entity { get; }

    public ReadOnlyCollection<EntityVisual> Visuals { get; }

    /// <summary>
    /// Flattened again on each enumeration, so it reflects the visuals' current render
    /// descriptions.
    /// </summary>
    public IEnumerable<RenderDescription> RenderDescriptions => Visuals.SelectMany(v => v.RenderDescriptions);

    public bool IsInCanvas { get; set; }
  }
}
