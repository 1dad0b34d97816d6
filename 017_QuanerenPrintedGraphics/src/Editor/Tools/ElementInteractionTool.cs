/*
 * Shared base for the marker tools. On each mouse move it hit-tests for the closest marker that
 * FilterMarker accepts. It then either swaps that marker's render descriptions for a hover version
 * or shows a preview marker at the pointer. Only one of the two is on the canvas at a time. The
 * hovered marker's normal descriptions are put back before another marker is hovered or the tool
 * is cleaned up. Subclasses supply the new marker and the hover descriptions, and decide in Accept
 * what to do with ExistingElement or the pointer position.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Editor.Visuals;

namespace Quaneren.PrintedGraphics.Editor.Tools
{
   public abstract class ElementInteractionTool : PrintShotTool
   {
      private RenderDescriptions _existingElementHoverDescriptions;

      private ElementVisual _visual;

      /// <summary>
      /// Built once in the constructor from the margin start and end points when IncludeMargin is
      /// set. IsWithinBounds reads IncludeMargin on each call but uses these bounds as built.
      /// </summary>
      private readonly RectangularBounds _marginBounds;

      /// <summary>
      /// NewElement is the marker behind the current preview; ExistingElement is the hovered
      /// marker, null when none.
      /// </summary>
      public MarkerElement NewElement { get; private set; }
      public MarkerElement ExistingElement { get; private set; }

      protected ElementInteractionTool(IPrintedGraphicsEditor editor) : base(editor)
      {
         _marginBounds = PrintedGraphicsEditor.Helper.Settings.IncludeMargin ? new RectangularBounds(new[] {
            PrintedGraphicsEditor.Helper.Settings.MarginStartPoint.ToPoint(), PrintedGraphicsEditor.Helper.Settings.MarginEndPoint.ToPoint() }) : new RectangularBounds();
      }

      protected abstract MarkerElement CreateElement(Point point);
      protected abstract IEnumerable<RenderDescription> CreateHoveredDescriptions();

      protected virtual bool FilterMarker(MarkerElement marker)
      {
         return true;
      }

      private ElementVisual CreateVisual(Point point)
      {
         NewElement = CreateElement(point);
         return new MarkerVisual(NewElement, PrintedGraphicsEditor);
      }

      protected override void HandleMouseDown(ProfileData data)
      {
         // Presses outside the canvas bounds are dropped; the test uses the point tracked at the
         // last move.
         if (Canvas.Bounds.Contains(LastTrackedCanvasPoint.ToVector2()))
         {
            base.HandleMouseDown(data);
         }
      }

      protected override void HandleMouseMove(ProfileData data)
      {
         base.HandleMouseMove(data);

         HitTestElement();
      }

      protected bool IsWithinBounds(Point2d point)
      {
         if (PrintedGraphicsEditor.Helper.Settings.IncludeMargin)
         {
            return _marginBounds.Contains(point);
         }
         else
         {
            return Canvas.Bounds.Contains(point.ToVector2());
         }
      }

      private void HitTestElement()
      {
         // The hit tester gets the raw tracked point, while the closest-element search and the
         // bounds test use its canvas form.
         Point canvasPoint = Canvas.GetCanvasPoint(_lastTrackedPoint);

         Editor.HitTester.TestForVisuals(_lastTrackedPoint);

         Element element = Editor.HitTester.GetClosestElement(canvasPoint.ToPoint(), e => e is MarkerElement marker && FilterMarker(marker));

         if (element == null)
         {
            // Pointer over no marker: any previous hover is undone, then the preview follows the
            // pointer inside the bounds or is removed outside them.
            TryRestoreExistingElementVisuals();

            if (IsWithinBounds(canvasPoint.ToPoint()))
            {
               UpdateVisual(canvasPoint);
            }
            else
            {
               CleanupVisual();
               TryRestoreExistingElementVisuals();
               CleanupExistingElementHoverVisual();
            }
         }
         else
         {
            CleanupVisual();
            TryRestoreExistingElementVisuals();

            // Must be set after TryRestoreExistingElementVisuals, which clears it, and before
            // CreateHoveredDescriptions, which subclasses build from ExistingElement.Location.
            ExistingElement = (MarkerElement)element;

            CleanupExistingElementHoverVisual();
            _existingElementHoverDescriptions = new RenderDescriptions(CreateHoveredDescriptions());
            // The element's registered descriptions are swapped out for the hover ones, so
            // TryRestoreExistingElementVisuals can swap them back.
            Canvas.ReplaceRenderDescriptions(Editor.Elements[element].RenderDescriptions, _existingElementHoverDescriptions);
         }
      }

      private void TryRestoreExistingElementVisuals()
      {
         if (ExistingElement != null)
         {
            // The element may no longer be in the editor, for instance after being removed; its
            // descriptions are then not restored, but ExistingElement is still cleared.
            if (Editor.Elements.ContainsKey(ExistingElement))
            {
               Canvas.ReplaceRenderDescriptions(_existingElementHoverDescriptions, Editor.Elements[ExistingElement].RenderDescriptions, true);
            }

            ExistingElement = null;
         }
      }

      private void CleanupExistingElementHoverVisual()
      {
         if (_existingElementHoverDescriptions != null)
         {
            Canvas.RemoveRenderDescriptions(_existingElementHoverDescriptions, true);
            _existingElementHoverDescriptions = null;
         }
      }

      /// <summary>
      /// Each call builds a new element and visual, so NewElement always matches the latest point;
      /// on later calls the old visual's descriptions are replaced.
      /// </summary>
      private void UpdateVisual(Point point)
      {
         if (_visual == null)
         {
            _visual = CreateVisual(point);
         }
         else
         {
            RenderDescriptions oldVisualDescriptions = _visual.RenderDescriptions;
            _visual = CreateVisual(point);

            Canvas.ReplaceRenderDescriptions(oldVisualDescriptions, _visual.RenderDescriptions);
         }
      }

      private void CleanupVisual()
      {
         if (_visual != null)
         {
            Canvas.RemoveRenderDescriptions(_visual.RenderDescriptions, false);
            _visual = null;
         }
      }

      /// <summary>
      /// Drops the hover descriptions without restoring the normal ones, since subclasses call this
      /// after the hovered marker was replaced or removed.
      /// </summary>
      protected override void Accept()
      {
         ExistingElement = null;

         CleanupExistingElementHoverVisual();
      }

      /// <summary>
      /// Undoes the preview and the hover before the base cleanup runs.
      /// </summary>
      public override void Cleanup()
      {
         CleanupVisual();
         TryRestoreExistingElementVisuals();
         CleanupExistingElementHoverVisual();

         base.Cleanup();
      }
   }
}
