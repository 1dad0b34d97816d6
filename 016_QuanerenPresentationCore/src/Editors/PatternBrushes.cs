/*
 * Turns themed colours into brush indices that a pattern-editor canvas draws with. Build is the
 * entry point. It looks up each common colour on the UI thread in the main window's resources,
 * with a fallback colour for each. It then registers every common colour with the canvas, adds one
 * brush per tool from the tool's own colour, and sets the canvas background to the common
 * Background brush. An instance only holds the two resulting maps, Common and Tools, whose values
 * are the indices that canvas returned.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.Presentation.Core.Editors
{
  public class PatternBrushes
  {
    public PatternBrushes(BrushMap<PatternBrush> common, BrushMap<Tool> tools)
    {
      Common = common;
      Tools = tools;
    }


    private static Brush GetMediaBrushFromResource(object key, Brush defaultBrush)
    {
      // The fallback is returned when there is no application or main window, when the key is not
      // found, or when the resource found is not a Brush. For example, with no running Application
      // the Background brush falls back to white.
      return Application.Current?.MainWindow?.TryFindResource(key) as Brush ?? defaultBrush;
    }


    private static SolidColorBrush GetSolidBrush(byte a, byte r, byte g, byte b)
    {
      var brush = new SolidColorBrush(Color.FromArgb(a, r, g, b));
      // A frozen brush cannot be changed and can be read from threads other than the one that
      // created it. CanFreeze guards the call because Freeze throws when the brush cannot be
      // frozen.
      if (brush.CanFreeze)
      {
        brush.Freeze();
      }
      return brush;
    }


    /// <summary>
    /// Geometry, notch and snap points all read the centre-mark resource, so they share one colour
    /// but keep separate entries. RemoveIcon is always red and is never themed. There is no
    /// Transparent entry here, because AddCommonBrushes adds that one itself.
    /// </summary>
    private static Dictionary<PatternBrush, Brush> GetCommonBrushesFromResources()
    {
      return new Dictionary<PatternBrush, Brush>
      {
        {PatternBrush.Background, GetMediaBrushFromResource(AssetResourceKeys.ProjectBrushBackground, Brushes.White)},
        {PatternBrush.Disabled, GetMediaBrushFromResource(AssetResourceKeys.ProjectBrushDisabled, Brushes.Gray)},
        {PatternBrush.SpatialGridLine, GetMediaBrushFromResource(AssetResourceKeys.ProjectBrushSpatialGridLine, Brushes.LightGray)},
        {PatternBrush.GeometryPoint, GetMediaBrushFromResource(AssetResourceKeys.ProjectBrushCentermark, Brushes.Black)},
        {PatternBrush.NotchPoint, GetMediaBrushFromResource(AssetResourceKeys.ProjectBrushCentermark, Brushes.Black)},
        {PatternBrush.SnapPoint, GetMediaBrushFromResource(AssetResourceKeys.ProjectBrushCentermark, Brushes.Black)},
        {PatternBrush.GuidePoint, GetMediaBrushFromResource(AssetResourceKeys.PatternEditorGuideLineStrokeBrush, Brushes.DodgerBlue)},
        {PatternBrush.DisplayLine, GetMediaBrushFromResource(AssetResourceKeys.PatternEditorDisplayLineStrokeBrush, Brushes.DarkSlateBlue)},
        {PatternBrush.MeasureLine, GetMediaBrushFromResource(AssetResourceKeys.PatternEditorMeasureLineStrokeBrush, Brushes.OrangeRed)},
        {PatternBrush.MeasureText, GetMediaBrushFromResource(AssetResourceKeys.PatternEditorMeasureTextForeground, Brushes.Black)},
        {PatternBrush.RemoveIcon, Brushes.Red},
        {PatternBrush.Fiducial, GetMediaBrushFromResource(AssetResourceKeys.PatternEditorFiducialBrush, Brushes.Black)},
        {PatternBrush.MasterFiducial, GetMediaBrushFromResource(AssetResourceKeys.PatternEditorMasterFiducialBrush, GetSolidBrush(255, 40, 133, 204))},
      };
    }


    private static BrushMap<PatternBrush> AddCommonBrushes(Canvas canvas)
    {
      // The resource lookup touches WPF objects, so it runs synchronously on the canvas's
      // dispatcher, and this call waits until it finishes. Every key read below must exist in the
      // returned dictionary, or the indexer throws KeyNotFoundException.
      var commonColors = canvas.Dispatcher.Invoke(GetCommonBrushesFromResources);

      return new BrushMap<PatternBrush>()
      {
        {PatternBrush.Transparent, canvas.AddBrush(Colors.Transparent)},
        {PatternBrush.Background, canvas.AddBrush(commonColors[PatternBrush.Background])},
        {PatternBrush.Disabled, canvas.AddBrush(commonColors[PatternBrush.Disabled])},
        {PatternBrush.SpatialGridLine, canvas.AddBrush(commonColors[PatternBrush.SpatialGridLine])},
        {PatternBrush.GeometryPoint, canvas.AddBrush(commonColors[PatternBrush.GeometryPoint])},
        {PatternBrush.NotchPoint, canvas.AddBrush(commonColors[PatternBrush.NotchPoint])},
        {PatternBrush.SnapPoint, canvas.AddBrush(commonColors[PatternBrush.SnapPoint])},
        {PatternBrush.GuidePoint, canvas.AddBrush(commonColors[PatternBrush.GuidePoint])},
        {PatternBrush.DisplayLine, canvas.AddBrush(commonColors[PatternBrush.DisplayLine])},
        {PatternBrush.MeasureLine, canvas.AddBrush(commonColors[PatternBrush.MeasureLine])},
        {PatternBrush.MeasureText, canvas.AddBrush(commonColors[PatternBrush.MeasureText])},
        {PatternBrush.RemoveIcon, canvas.AddBrush(commonColors[PatternBrush.RemoveIcon])},
        {PatternBrush.Fiducial, canvas.AddBrush(commonColors[PatternBrush.Fiducial])},
        {PatternBrush.MasterFiducial, canvas.AddBrush(commonColors[PatternBrush.MasterFiducial])},
      };
    }


    public static PatternBrushes Build(Canvas canvas, ToolCollection toolCollection)
    {
      var common = AddCommonBrushes(canvas);
      // Each tool gets its own canvas brush, built from the tool's colour and keyed by the tool.
      var tools = toolCollection.ToBrushMap(t => canvas.AddBrush(t.Color.Color));

      // The canvas clear colour uses the same index as the common Background brush, so the two
      // always match.
      canvas.BackgroundBrushIndex = common[PatternBrush.Background];

      return new PatternBrushes(common, tools);
    }


    public BrushMap<PatternBrush> Common { get; }
    public BrushMap<Tool> Tools { get; }
  }
}
