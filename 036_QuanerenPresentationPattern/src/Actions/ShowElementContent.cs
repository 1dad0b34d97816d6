/*
 * Opens the properties panel when the selection assistant has something near the cursor, and
 * provides static helpers that pick which properties view the pattern editor shows for one entity
 * or for a multi-entity selection. Execute only checks that an entity or interactive point is
 * close, then switches the panel to properties. The two helpers choose a concrete view by matching
 * the entity's runtime type and assign it to IPatternEditor.PanelContent. ShowElementProperties
 * reuses the current view when its entity has exactly the same type, refreshing it instead of
 * building a new one.
 */
namespace Quaneren.Presentation.Pattern.Actions {
  using Core.Editors;
  using Core.Inputs;
  using Core.Inputs.Profiles.Mouse;
  using Core.Rendering;
  using Core.Rendering.Elements;
  using Core.Rendering.Extensions;
  using Elements;
  using Elements.Arc;
  using Elements.Barcode;
  using Elements.Bezier;
  using Elements.BezierGroup;
  using Elements.Circle;
  using Elements.Ellipse;
  using Elements.Font;
  using Elements.Line;
  using Elements.Point;
  using Elements.Poly;
  using Elements.Rectangle;
  using Elements.Spline;
  using Elements.Text;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Input;
  using Core;
  using Quaneren.Core.Entities;
  using GalaSoft.MvvmLight.Command;
  using Pattern.States;
  using SharpDX;
  using Snapping;

  public sealed class ShowElementContent : Pattern.Action {
    public ShowElementContent(IEditor editor) : base(editor, false) {
    }

    public override string Id {
      get { return "ShowElementContent"; }
    }

    public override IEnumerable<Profile> Profiles {
      get {
        // Single mouse-down profile bound to this action's Id.
        yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, 2);
      }
    }

    public override void Execute(ProfileData data) {
      // Both the closest entity and the closest interactive point must be null for this early
      // return; either one alone is enough to open the panel.
      if (SelectionAssistant.ClosestEntity == null && SelectionAssistant.ClosestInteractivePoint == null) {
        return;
      }

      View.Focusable = false;
      ActivatePanelContent(PanelContentType.Properties);
      // The clicked object is cleared after activation so actions that read
      // InteractiveObjectClicked next start from null.
      InteractiveObjectClicked = null;
    }

    public static void ShowElementProperties(IEditor editor, Entity entity) {
      // The panel is refreshed in place only when it is already an ElementProperties whose entity
      // has exactly the same runtime type (GetType equality, not a subtype check). For example,
      // going from one circle to another circle refreshes the view, while going from a circle to a
      // line builds a new LineProperties.
      if ((editor as IPatternEditor).PanelContent is ElementProperties properties && properties.Entity.GetType() == entity.GetType()) {
        properties.Refresh(entity);
      } else {
        // There is no default branch, so an entity type not listed here leaves the current panel
        // content unchanged.
        switch (entity) {
          case ArcEntity _:
            (editor as IPatternEditor).PanelContent = new ArcProperties(editor, entity);
            break;

          case BarcodeEntity _:
            (editor as IPatternEditor).PanelContent = new BarcodeProperties(editor, entity);
            break;

          case BezierEntity _:
            (editor as IPatternEditor).PanelContent = new BezierProperties(editor, entity);
            break;

          case BezierGroupEntity _:
            (editor as IPatternEditor).PanelContent = new BezierGroupProperties(editor, entity);
            break;

          case CircleEntity _:
            (editor as IPatternEditor).PanelContent = new CircleProperties(editor, entity);
            break;

          case EllipseEntity _:
            (editor as IPatternEditor).PanelContent = new EllipseProperties(editor, entity);
            break;

          case FontEntity _:
            (editor as IPatternEditor).PanelContent = new FontProperties(editor, entity);
            break;

          case LineEntity _:
            (editor as IPatternEditor).PanelContent = new LineProperties(editor, entity);
            break;

          case PointEntity _:
            (editor as IPatternEditor).PanelContent = new PointProperties(editor, entity);
            break;

          case PolyEntity _:
            (editor as IPatternEditor).PanelContent = new PolyProperties(editor, entity);
            break;

          case RectangleEntity _:
            (editor as IPatternEditor).PanelContent = new RectangleProperties(editor, entity);
            break;

          case SplineEntity _:
            (editor as IPatternEditor).PanelContent = new SplineProperties(editor, entity);
            break;

          case TextEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Text.TextProperties(editor, entity);
            break;
        }
      }
    }

    /// <summary>
    /// The input must be non-empty, because First() throws on an empty sequence. The list is built
    /// once so the sequence is enumerated only here.
    /// </summary>
    public static void ShowConsolidatedProperties(IEditor editor, IEnumerable<Entity> entities) {
      var selection = entities.ToList();
      var type = selection.First().GetType();

      // If every item has the same exact type, a type-specific consolidated view is used; three
      // CircleEntity items give ConsolidatedCircleProperties. Mixed selections fall through to the
      // text/font, discrete or generic views below, in that order.
      if (selection.All(e => e.GetType() == type)) {
        var first = selection.First();

        // As in ShowElementProperties, a type with no case leaves the panel unchanged.
        switch (first) {
          case ArcEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Arc.ConsolidatedArcProperties(editor, selection);
            break;

          case BarcodeEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Barcode.ConsolidatedBarcodeProperties(editor, selection);
            break;

          case BezierEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Bezier.ConsolidatedBezierProperties(editor, selection);
            break;

          case BezierGroupEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.BezierGroup.ConsolidatedBezierGroupProperties(editor, selection);
            break;

          case CircleEntity _:
            (editor as IPatternEditor).PanelContent = new ConsolidatedCircleProperties(editor, selection);
            break;

          case EllipseEntity _:
            (editor as IPatternEditor).PanelContent = new ConsolidatedEllipseProperties(editor, selection);
            break;

          case FontEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Font.ConsolidatedFontProperties(editor, selection);
            break;

          case LineEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Line.ConsolidatedLineProperties(editor, selection);
            break;

          case PointEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Point.ConsolidatedPointProperties(editor, selection);
            break;

          case PolyEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Poly.ConsolidatedPolyProperties(editor, selection);
            break;

          case RectangleEntity _:
            (editor as IPatternEditor).PanelContent = new ConsolidatedRectangleProperties(editor, selection);
            break;

          case SplineEntity _:
            (editor as IPatternEditor).PanelContent = new ConsolidatedSplineProperties(editor, selection);
            break;

          case TextEntity _:
            (editor as IPatternEditor).PanelContent = new Elements.Text.ConsolidatedTextProperties(editor, selection);
            break;
        }
      } else if (selection.All(e => e is TextEntity || e is FontEntity)) {
        (editor as IPatternEditor).PanelContent = new ConsolidatedTextFontProperties(editor, selection);
      } else if (selection.All(e => e is DiscreteEntity)) {
        (editor as IPatternEditor).PanelContent = new ConsolidatedDiscreteProperties(editor, selection);
      } else {
        (editor as IPatternEditor).PanelContent = new ConsolidatedElementProperties(editor, selection);
      }
    }
  }
}
