/*
 * A drag action for notches on pattern entities. When NotchUtilities reports a draggable notch, it
 * finds the entity with that persistent id among the editor's patterns and enters the DragNotches
 * state with that pattern and entity. On later events it rebuilds a notch preview for each
 * selected element at the tracked point. Each new set of previews replaces the last one on the
 * canvas. The new list is kept in the state so that the next move replaces it in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.States;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;
using SharpDX;
using Drag = Quaneren.Presentation.Imaging.Actions.Drag;

namespace Quaneren.CadShotVision.Presentation.Actions
{
  public sealed class DragNotches : Drag
  {
    private readonly ICadShotEditor _editor;
    
    public DragNotches(ICadShotEditor editor)
      : base(editor)
    {
      _editor = editor;
    }

    public override string Id
    {
      get { return "DragNotches"; }
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      // Reuses the standard Drag inputs under this action's own id, so the same gesture reaches
      // both drag actions.
      return StandardActionInputs.GetProfilesWithNewId("Drag", Id);
    }
    
    private void TryBeginDragging()
    {
      Guid notchId;
      if (!CanBeginDragging() || 
          !NotchUtilities.CanDragNotches(Editor, out notchId))
      {
        return;
      }
      
      ContinuousEntity targetEntity = null;
      Pattern targetPattern = null;
      
      // found works in reverse: it turns false at the first match, which stops the outer loop, so
      // only the first entity with the id is used.
      var found = true;
      foreach (var element in _editor.Patterns.Keys)
      {
        if (!found)
        {
          break;
        }

        foreach (var e in element.Pattern.Entities)
        {
          if (e.PersistentId != notchId)
          {
            continue;
          }
          
          found = false;
          targetPattern = element.Pattern;
          // An entity that is not a ContinuousEntity leaves targetEntity null, and the drag does
          // not start.
          targetEntity = e as ContinuousEntity;
          break;
        }
      }

      if (targetPattern == null || targetEntity == null)
      {
        return;
      }
      
      Editor.CurrentState = new States.DragNotches(Editor.InputEventManager.ClickPoint,
        targetPattern, targetEntity, Editor.Canvas);

      Editor.View.Cursor = Cursors.SizeAll;
    }

    private void TryDraggingElements()
    {
      var state = Editor.CurrentState as States.DragNotches;
      if (state == null)
      {
        return;
      }
      
      var cp = Editor.Canvas.GetCanvasPoint(Editor.InputEventManager.TrackedPoint).ToPoint();
      var imageBounds = Editor.GetTransformedImageBounds();

      if (!imageBounds.Contains(cp))
      {
        DoDragDrop();
        return;
      }

      var descriptions = new List<RenderDescription>();
      foreach (var element in Editor.Elements.Selected)
      {
        // The element's location plus the pattern location is mapped to view space to get a
        // displacement. Adding that displacement to the tracked point gives where this element's
        // notch goes.
        var displacement = state.GetDisplacement(
          Editor.Canvas.Viewer.GetViewPoint((element.Location + state.Pattern.Location).ToVector2()).ToPoint());
        
        var start = (Editor.InputEventManager.TrackedPoint.ToVector2() + displacement).ToPoint();
        // The notch is rebuilt from that point on the dragged entity and drawn in the notch colour
        // with the pattern transform.
        var notch = NotchUtilities.GetNotchFromPoint(Editor, start, state.Pattern, state.Entity);
        var notchDescriptions = notch.GetNotchPrimitives(state.Entity)
          .Select(e => VisualBuilderHelper.CreateEntityDescription(_editor, e, state.PatternTransform,
            Settings.Settings.Default.NotchColor));
        
        descriptions.AddRange(notchDescriptions);
      }
      
      // The previous previews are replaced rather than added to, so only one set stays on screen
      // during each move.
      Editor.Canvas.ReplaceRenderDescriptions(state.DraggedDescriptions, descriptions);
      state.DraggedDescriptions = descriptions;
    }

    public override void Execute(ProfileData data)
    {
      TryBeginDragging();
      TryDraggingElements();
    }
  }
}
