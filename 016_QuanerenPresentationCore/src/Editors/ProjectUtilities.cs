/*
 * Chooses the fill brush for a pattern and renders all of a project's patterns into one off-screen
 * bitmap. GetBitmapSource first builds brushes for a bitmap render target. For each pattern it
 * adds fill and outline descriptions, using GetPatternFillBrushIndex to pick the fill, and then
 * tool-coloured stroke descriptions. It renders everything within the combined bounds of all
 * patterns. Afterwards it frees the descriptions and the image brushes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Brush = SharpDX.Direct2D1.Brush;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;

namespace Quaneren.Presentation.Core.Editors
{
  public static class ProjectUtilities
  {
    /// <summary>
    /// When the pattern's cut and nested copies reach its total quota, the quota fill settings
    /// apply; otherwise the pattern's own fill settings apply. For example, with a quota of 5 and 5
    /// counted copies the quota style is used, unless that style is None. A quota of 0 always
    /// counts as reached.
    /// </summary>
    public static int GetPatternFillBrushIndex(PresentationProject project, Pattern pattern, ProjectBrushes brushes, INestSettings nestSettings)
    {
      // Maps a fill style to a brush index. Custom, Grade and Group each have a plain map and a
      // striped map. A grade property that is absent, or a group id not in the project, falls
      // through to Transparent.
      int GetFillBrushIndex(PatternFillColorStyle fillStyle, bool isStriped, HSLColor fillColor)
      {
        switch (fillStyle)
        {
          case PatternFillColorStyle.None:
            return brushes.Common[ProjectBrush.Transparent];
          case PatternFillColorStyle.Custom:
            if (!isStriped)
            {
              return brushes.Custom[fillColor];
            }
            else
            {
              return brushes.StripedCustom[fillColor];
            }
          case PatternFillColorStyle.Material:
            // A pattern counts as cut when any copy in any nest of the current material template
            // has this pattern as its source, matched by persistent id.
            var isCut = project.GetNests(project.CurrentMaterialTemplate).SelectMany(n => n.Copies).Any(c => c.Source.PersistentId == pattern.PersistentId);
            if (isCut)
            {
              return brushes.GetMaterialBrush(project.CurrentMaterialTemplate, isStriped);
            }
            else
            {
              // When the pattern is not cut, the fill falls back to the pattern's own fill
              // settings, even if the call came with the quota settings. A Material style is
              // changed to Custom first, so this single recursive call cannot loop back into
              // Material.
              var fillStyleBackup = pattern.PatternFillColorStyle;
              if (fillStyleBackup == PatternFillColorStyle.Material)
              {
                fillStyleBackup = PatternFillColorStyle.Custom;
              }

              return GetFillBrushIndex(fillStyleBackup, pattern.PatternFillStriped, pattern.PatternFillColor);
            }
          case PatternFillColorStyle.Grade:
            var grade = pattern.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();
            if (grade != null)
            {
              if (!isStriped)
              {
                return brushes.Grades[grade.Grade];
              }
              else
              {
                return brushes.StripedGrades[grade.Grade];
              }
            }
            break;
          case PatternFillColorStyle.Group:
            if (project.PatternGroups.TryGetValue(pattern.Group, out var patternGroup))
            {
              if (!isStriped)
              {
                return brushes.Groups[patternGroup.Color];
              }
              else
              {
                return brushes.StripedGroups[patternGroup.Color];
              }
            }
            break;
          default:
            // Any style value outside the five handled cases throws.
            throw new ArgumentOutOfRangeException();
        }
        return brushes.Common[ProjectBrush.Transparent];
      }

      var cutAndNestedCopyCount = project.GetCutAndNestedCopyCount(pattern, nestSettings.CutCopyRestrictionCondition);
      var quotaCount = pattern.Constraints.Quota.TotalQuota;

      if (cutAndNestedCopyCount >= quotaCount && pattern.QuotaFillColorStyle != PatternFillColorStyle.None)
      {
        return GetFillBrushIndex(pattern.QuotaFillColorStyle, pattern.QuotaFillStriped, pattern.QuotaFillColor);
      }

      return GetFillBrushIndex(pattern.PatternFillColorStyle, pattern.PatternFillStriped, pattern.PatternFillColor);
    }


    /// <summary>
    /// The bitmap has the requested pixel size. Sizes are truncated to whole pixels, so a width of
    /// 99.7 becomes 99.
    /// </summary>
    public static BitmapSource GetBitmapSource(PresentationProject project, Size imageSize, IToolCollectionSource toolCollectionSource, INestSettings nestSettings)
    {
      var toolCollection = toolCollectionSource.GetToolCollection();
      var toolMap = new Quaneren.Core.Plotting.ToolMap(project.ToolReferences, toolCollection);
      // The image area is the union of every pattern's presentation bounds, so it covers all the
      // patterns wherever they are placed.
      var imageBounds = new RectangularBounds(project.Patterns.Select(p => p.GetPresentationBounds())).ToRectangleF();
      var renderDescriptions = new RenderDescriptions();

      using (var generator = new RenderToBitmapGenerator(new Size2((int)imageSize.Width, (int)imageSize.Height)))
      {
        var (brushes, scalableBrushes, imageBrushes) = ProjectBrushes.Build(generator.RenderTarget, toolCollection, project);

        foreach (var pattern in project.Patterns)
        {
          var perimeterResult = pattern.GetPerimeterWithNotches();
          var fillBrush = GetPatternFillBrushIndex(project, pattern, brushes, nestSettings);
          // The rotation matrix comes before the translation, so with SharpDX's row-vector
          // convention each shape is rotated about its own origin first and then moved to the
          // pattern's location.
          var transform = Matrix3x2.Rotation((float)pattern.Rotation) * Matrix3x2.Translation(pattern.Location.ToVector2());

          // A real outline is drawn only for a derived perimeter that has segments. Every other
          // case gets the nesting box outline, stroked with the BoxPerimeter brush.
          if (perimeterResult.Perimeter.Any() && pattern.PerimeterType == PerimeterType.Derived)
          {
            renderDescriptions.AddRange(VisualBuilder.BuildPerimeterRenderDescriptions(perimeterResult, fillBrush, -1, false, transform));
          }
          else
          {
            renderDescriptions.AddRange(VisualBuilder.BuildBoxPerimeterRenderDescriptions(pattern.GetNestingBoxPerimeter(), fillBrush, brushes.Common[ProjectBrush.BoxPerimeter], transform));
          }

          // Perimeter and internal geometry are stroked with tool brushes over the fill, and each
          // is skipped when it is empty.
          if (perimeterResult.Perimeter.Any())
          {
            renderDescriptions.AddRange(VisualBuilder.BuildRenderDescriptions(toolMap, brushes, perimeterResult.Perimeter, transform));
          }

          if (perimeterResult.Internals.Any())
          {
            renderDescriptions.AddRange(VisualBuilder.BuildRenderDescriptions(toolMap, brushes, perimeterResult.Internals, transform));
          }
        }

        // Disposing the generator when the using block ends releases the render target. The
        // descriptions and image brushes are disposed here explicitly after the image is taken.
        // The "as" cast yields null if GetImage returns something other than a BitmapSource.
        var bitmapSource = generator.GetImage(imageBounds, renderDescriptions, imageBrushes, scalableBrushes) as BitmapSource;

        renderDescriptions.ForEach(d => d.DisposeUnsafe());
        imageBrushes.ForEach(b => b.Dispose());

        return bitmapSource;
      }
    }
  }
}
