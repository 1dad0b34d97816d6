/*
 * Builds the snap points of a line, which consist of the midpoint alone, drawn with the editor's
 * common snap-point brush and shown with a cross cursor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
  public static class LineSnapPointBuilder
  {
    static SnapPoint BuildMidSnapPoint(EntityVisualBuilder visualBuilder, Int32 brush, LineEntity entity)
    {
      var point = entity.Geometry.Center();
      var renderDescription = SnapPointBuilder.BuildSnapPoint(visualBuilder.Editor, point.ToVector2(), brush);
      return new SnapPoint(visualBuilder, point, Cursors.Cross, renderDescription, null,
        SnapPointProperty.Midpoint);
    }

    /// <summary>
    /// Because this is an iterator, the casts of Entity and Editor run only when the result is
    /// first enumerated, not when Build is called.
    /// </summary>
    public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
    {
      var entity = (LineEntity)visualBuilder.Entity;
      var brush = ((IPatternEditor)visualBuilder.Editor).Brushes.Common[PatternBrush.SnapPoint];

      yield return BuildMidSnapPoint(visualBuilder, brush, entity);
    }
  }
}
