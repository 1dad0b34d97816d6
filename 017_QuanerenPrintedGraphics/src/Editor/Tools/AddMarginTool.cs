/*
 * Lets the user drag a rectangle on the canvas to define the margin. A press stores the start
 * point. Moves with the button held rebuild the MarginGraphic preview from the start to the
 * current point. A release stores the end point and accepts only if it is far enough from the
 * start. Both points are kept inside the canvas bounds, and ToggleMarginVisibility is called with
 * different flag pairs on construction, accept and cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Graphics;

namespace Quaneren.PrintedGraphics.Editor.Tools
{
   public sealed class AddMarginTool : PrintShotTool
   {
      private Point? _startPoint;
      private Point? _endPoint;

      private IReadOnlyCollection<RenderDescription> _previewDescriptions;

      public AddMarginTool(IPrintedGraphicsEditor editor) : base(editor)
      {
         SetViewCursor(System.Windows.Input.Cursors.Cross);
         editor.ToggleMarginVisibility(false, true);
      }

      protected override IEnumerable<Profile> GetProfiles()
      {
         // MouseDown and MouseDownMove need the same button states, so moves reach this tool only
         // while that button is held; MouseUp needs both states released.
         yield return new MouseProfile("MouseDown", MouseEvent.MouseDown, System.Windows.Input.MouseButtonState.Pressed, System.Windows.Input.MouseButtonState.Released);
         yield return new MouseProfile("MouseDownMove", MouseEvent.MouseMove, System.Windows.Input.MouseButtonState.Pressed, System.Windows.Input.MouseButtonState.Released);
         yield return new MouseProfile("MouseUp", MouseEvent.MouseUp, System.Windows.Input.MouseButtonState.Released, System.Windows.Input.MouseButtonState.Released);

         foreach (Profile profile in GetBackProfiles())
         {
            yield return profile;
         }
      }

      /// <summary>
      /// Only the move and release ids are mapped here; "MouseDown" and the back profiles are
      /// resolved by the base.
      /// </summary>
      protected override Action<ProfileData> GetAction(string id)
      {
         switch (id)
         {
            case "MouseDownMove":
               return HandleMouseMove;
            case "MouseUp":
               return HandleMouseUp;
            default:
               return base.GetAction(id);
         }
      }

      protected override void HandleMouseDown(ProfileData data)
      {
         // The base move handler refreshes the tracked point from the input manager, so the start
         // point is read from the pointer position of this press.
         base.HandleMouseMove(data);

         _startPoint = GetBoundedTrackedPoint();
      }

      protected override void HandleMouseMove(ProfileData data)
      {
         // Moves before any press are ignored, as there is no start point to draw from.
         if (!_startPoint.HasValue)
         {
            return;
         }

         base.HandleMouseMove(data);

         Point currentTrackedPoint = GetBoundedTrackedPoint();

         IReadOnlyCollection<RenderDescription> newPreviewDescriptions = MarginGraphic.BuildMarginDescriptions(Editor, _startPoint.Value, currentTrackedPoint);

         // The first move adds the preview; later moves swap the old set for the new one in a
         // single replace.
         if (_previewDescriptions == null)
         {
            _previewDescriptions = newPreviewDescriptions;

            PrintedGraphicsEditor.Canvas.AddRenderDescriptions(_previewDescriptions);
         }
         else
         {
            IReadOnlyCollection<RenderDescription> oldPreviewDescriptions = _previewDescriptions;

            _previewDescriptions = newPreviewDescriptions;

            PrintedGraphicsEditor.Canvas.ReplaceRenderDescriptions(oldPreviewDescriptions, _previewDescriptions);
         }
      }

      private void HandleMouseUp(ProfileData data)
      {
         if (!_startPoint.HasValue)
         {
            return;
         }

         _endPoint = GetBoundedTrackedPoint();

         // A release within the FiducialDiameter circle around the start is not accepted. The
         // start point and preview then stay until the next press replaces the start.
         if (!_startPoint.Value.ToPoint().IsWithinCircle(_endPoint.Value.ToPoint(), PrintedGraphicsEditor.Helper.FiducialDiameter))
         {
            Accept();
         }
      }

      /// <summary>
      /// Clamps each coordinate to Canvas.Bounds; e.g. with Left 0 and Right 100, x = 130 becomes
      /// 100 and x = -5 becomes 0.
      /// </summary>
      private Point GetBoundedTrackedPoint()
      {
         Point trackedCanvasPoint = LastTrackedCanvasPoint;

         double x = Math.Max(Canvas.Bounds.Left, Math.Min(trackedCanvasPoint.X, Canvas.Bounds.Right));
         double y = Math.Max(Canvas.Bounds.Top, Math.Min(trackedCanvasPoint.Y, Canvas.Bounds.Bottom));

         return new Point(x, y);
      }

      /// <summary>
      /// Requires both points to be set, which HandleMouseUp ensures before calling.
      /// </summary>
      protected override void Accept()
      {
         PrintedGraphicsEditor.ToggleMarginVisibility(true, false);
         PrintedGraphicsEditor.AddMargin(_startPoint.Value, _endPoint.Value);
         // Cancel runs after AddMargin, so every accept is followed by
         // ToggleMarginVisibility(true, true) and then, through the base Cancel, by Cleanup
         // removing the preview.
         Cancel();
      }

      public override void Cancel()
      {
         PrintedGraphicsEditor.ToggleMarginVisibility(true, true);
         base.Cancel();
      }

      public override void Cleanup()
      {
         if (_previewDescriptions != null)
         {
            PrintedGraphicsEditor.Canvas.RemoveRenderDescriptions(_previewDescriptions);
            // Nulled so that a second Cleanup does not remove the same descriptions again.
            _previewDescriptions = null;
         }

         base.Cleanup();
      }
   }
}
