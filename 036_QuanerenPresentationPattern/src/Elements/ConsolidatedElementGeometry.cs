/*
 * Base for element view models that preview the selectable geometry points of a figure on the
 * editor canvas. A subclass supplies the points through GetGeometryPointsForSelectionPreview.
 * CreateGeometryPointSelectionPreview sends them to the canvas as a change request.
 * Canvas_ChangesRequested answers that request by building a marker and a label for each point,
 * adding both to the canvas and to the point, and recording them.
 * RemoveGeometryPointSelectionPreview undoes what was recorded, and Cleanup detaches the editor
 * events hooked up in the constructor.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Pattern.Parameters;

using SharpDX;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Elements
{
  [Obfuscation(Exclude = true)]
  public abstract class ConsolidatedElementGeometry
    : ObservableObject
    , IContentFocusable
  {


    #region Fields

    protected const string Ellipsis = "...";

    /// <summary>
    /// Maps each preview marker and label to its geometry point, so removal can detach it from both
    /// the canvas and the point.
    /// </summary>
    private readonly Dictionary<RenderDescription, object> _previewRenderDescriptions = new Dictionary<RenderDescription, object>();

    #endregion




    #region Constructors

    /// <exception cref="ArgumentNullException">The argument <paramref name="editor"/> is <see langword="null"/>.</exception>
    protected ConsolidatedElementGeometry(IEditor editor)
    {
      // A null editor throws here, before any event is subscribed.
      Editor = editor ?? throw new ArgumentNullException(nameof(editor));

      Editor.Canvas.ChangesRequested   += Canvas_ChangesRequested;
      Editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
      Editor.GeometryPointSelectionRequested += Editor_GeometryPointSelectionRequested;
    }

    #endregion




    /// <summary>
    /// Asks the canvas to drop any remaining preview through a change request wrapping
    /// RemoveGeometryPointSelectionPreview, rather than calling it directly.
    /// </summary>
    public override void Cleanup()
    {
      Editor.Canvas.ChangesRequested   -= Canvas_ChangesRequested;
      Editor.Canvas.RequestChanges(new LocalFunctionParameter(RemoveGeometryPointSelectionPreview));

      Editor.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
      Editor.GeometryPointSelectionRequested -= Editor_GeometryPointSelectionRequested;
    }




    /// <summary>
    /// Gets the maximum number of digits used to round a length to be able to compare for lengths
    /// that may have no exactly equal values, but physically do (use <see cref="IsEqual"/>).
    /// </summary>
    public static readonly int RoundingDigits = 3;


    /// <summary>
    /// Rounds both values to RoundingDigits places and, since float.Epsilon is far below any
    /// rounding step, needs the rounded values to match: 1.0004 and 0.9996 both become 1.000 and
    /// are equal, while 1.0004 and 1.0006 become 1.000 and 1.001.
    /// </summary>
    protected static bool IsEqual(double value1, double value2)
      => Math.Abs(Math.Round(value1, RoundingDigits) - Math.Round(value2, RoundingDigits)) < float.Epsilon;




    protected virtual void Canvas_ChangesRequested(object sender, ChangesRequested e)
    {
      // Only preview-build requests with at least one point are handled; any other change request
      // or an empty point list leaves the canvas untouched.
      if (e.Parameter is not BuildGeometryPointPreviewParameter p || !p.GeometryPoints.Any())
      {
        return;
      }

      int _brush           = Editor.Brushes.Common[PatternBrush.GeometryPoint];
      int _backgroundBrush = Editor.Brushes.Common[PatternBrush.Background];

      foreach (GeometryPoint geometryPoint in p.GeometryPoints)
      {
        double  endAngle    = EntityHelpers.GetTangentAngle(geometryPoint.ParentVisual.Entity, geometryPoint.PointIndex);
        // The unit vector (1,0) is rotated by the tangent angle plus a quarter turn and scaled by
        // DefaultFontPadding, so the label sits beside the point across the curve.
        Vector2 textOffset  = (new Point2d(1d, 0d).Rotate(endAngle + (Math.PI / 2d)) * Editor.DefaultFontPadding).ToVector2();
        // Without a label, the point shows its one-based index, so PointIndex 0 is drawn as "1".
        string  textToRender = geometryPoint.PointLabel ?? $"{geometryPoint.PointIndex + 1}";

        var selectionPreview = BuildSelectionPreviewRenderDescription(geometryPoint, geometryPoint.Position, _brush, _backgroundBrush);
        var selectionText    = GeometryPointBuilder.BuildGeometryPointSelectionText(Editor, geometryPoint.Position, textOffset, textToRender, _brush);

        // The marker and label go onto the canvas and are also attached to the point, so removal
        // must undo both.
        Editor.Canvas.AddRenderDescriptions(new RenderDescription[] { selectionPreview, selectionText });

        geometryPoint.AddAdditionalRenderDescriptions(selectionPreview, selectionText);

        _previewRenderDescriptions.Add(selectionPreview, geometryPoint);
        _previewRenderDescriptions.Add(selectionText   , geometryPoint);
      }
    }

    protected virtual void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
    {
      // Raises PropertyChanged for all properties; bindings showing lengths must
      // pick up the new unit.
      RaisePropertyChanged(string.Empty);
    }

    protected virtual void Editor_GeometryPointSelectionRequested(object sender, GeometryPointSelectionRequestedEventArgs e)
    {
      return;
    }



    #region IContentFocusable Members

    public event EventHandler FocusRequested;

    public virtual void Focus()
    {
      FocusRequested?.Invoke(this, EventArgs.Empty);
    }

    public virtual void Focus(object state)
    {
      // A geometry point becomes a focus target of its property; any other state, null included,
      // is passed on unchanged.
      if (state is GeometryPoint geometryPoint)
      {
        FocusRequested?.Invoke(this, new FocusTargetEventArgs(geometryPoint.Property));
        return;
      }

      FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
    }

    #endregion




    #region Parameters

    public   IPatternEditor             Editor          { get; }
    public   IEditorSettings            EditorSettings  => Editor.EditingSource.SettingsSource.PatternEditorSettings;     
    public   IPresentationSettingsSource SettingsSource  => Editor.EditingSource.SettingsSource;
    public LengthConverter LengthConverter => Editor.EditingSource.SettingsSource.LengthConverter;

    #endregion




    #region Geometry point preview

    /// <summary>
    /// Picks the marker from the point's existing element. For a rectangle, end points pass the
    /// background brush and -1 in place of the two brushes. An ellipse gets a selection ellipse.
    /// Any other type throws NotSupportedException mid-loop in Canvas_ChangesRequested.
    /// </summary>
    protected virtual RenderDescription BuildSelectionPreviewRenderDescription(GeometryPoint geometryPoint, Point2d position, int brush, int backgroundBrush)
    {
      switch (geometryPoint.RenderDescription.Element)
      {
        case RectangleElement _:
          // Create new render description copy that has the selection element for visual feedback,
          // i.e. select geometry point (use the new brush color at the same position).
          return geometryPoint.PointType.Equals(GeometryPointType.End)
            ? GeometryPointBuilder.BuildGeometryPointSelectionRectangle(Editor, position, backgroundBrush, -1)
            : GeometryPointBuilder.BuildGeometryPointSelectionRectangle(Editor, position, brush, backgroundBrush);

        case EllipseElement _:
          return GeometryPointBuilder.BuildGeometryPointSelectionEllipse(Editor, position, brush, backgroundBrush);

        default:
          throw new NotSupportedException("Geometry point render description element type not supported for building selection preview render description.");
      }
    }

    /// <summary>
    /// Yields no points by default, so CreateGeometryPointSelectionPreview sends nothing unless a
    /// subclass overrides this.
    /// </summary>
    protected virtual IEnumerable<GeometryPoint> GetGeometryPointsForSelectionPreview()
    {
      yield break;
    }

    /// <summary>
    /// Creates a selection preview of geometry points that can be selected in the figure. 
    /// </summary>
    protected void CreateGeometryPointSelectionPreview()
    {
      var geometryPoints = GetGeometryPointsForSelectionPreview().ToList().AsReadOnly();
      
      if (geometryPoints.Count == 0)
      {
        return;
      }

      // The second argument is true unless Ctrl is held when the request is made.
      Editor.Canvas.RequestChanges(new BuildGeometryPointPreviewParameter(geometryPoints, !Editor.CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl)));
    }

    protected virtual void RemoveGeometryPointSelectionPreview()
    {
      // Select data to be removed first, since the enumeration iterator fails if the dictionary is modified.
      if (_previewRenderDescriptions.Count == 0)
      {
        return;
      }

      var renderDescriptionsToBeRemoved = _previewRenderDescriptions.Where(p => p.Value is GeometryPoint)
                                                                    .Select(p => new { RenderDescription = p.Key, GeometryPoint = (GeometryPoint)p.Value })
                                                                    .ToList();
      if (renderDescriptionsToBeRemoved.Count == 0)
      {
        return;
      }

      // All tracked descriptions leave the canvas in one call before each is detached from its
      // point and forgotten.
      Editor.Canvas.RemoveRenderDescriptions(renderDescriptionsToBeRemoved.Select(entry => entry.RenderDescription), true);

      foreach (var entry in renderDescriptionsToBeRemoved)
      {
        entry.GeometryPoint.RemoveAdditionalRenderDescriptions(entry.RenderDescription);
        _previewRenderDescriptions.Remove(entry.RenderDescription);
      }
    }

    protected virtual void RefreshGeometryPointSelectionPreview()
    {
      // Removal always comes first, so switching the setting off only clears the preview.
      RemoveGeometryPointSelectionPreview();

      if (IsShowingGeometryPointSelectionPreview)
      {
        CreateGeometryPointSelectionPreview();
      }
    }



    public bool IsShowingGeometryPointSelectionPreview
    {
      get => EditorSettings.IsShowingGeometryPointSelectionPreview;
      set
      {
        EditorSettings.IsShowingGeometryPointSelectionPreview = value;
        RaisePropertyChanged(() => IsShowingGeometryPointSelectionPreview);
        RefreshGeometryPointSelectionPreview();
      }
    }

    #endregion



  }
}
