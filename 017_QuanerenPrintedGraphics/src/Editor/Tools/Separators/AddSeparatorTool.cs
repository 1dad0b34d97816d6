/*
 * Previews and adds a separator line at the pointer within the transformed image bounds. Each move
 * rebuilds the SeparatorVisual preview at the current location. Accept adds a Separator element at
 * that same location with the tool's orientation, through one AddElements call. Accept here calls
 * neither base.Accept nor Cancel.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Editor.Visuals;

namespace Quaneren.PrintedGraphics.Editor.Tools.Separators
{
   public abstract class AddSeparatorTool : PrintShotTool
   {
      private readonly bool _isVertical;
      private IReadOnlyCollection<RenderDescription> _previewDescriptions;

      protected AddSeparatorTool(IPrintedGraphicsEditor editor, bool isVertical) : base(editor)
      {
         _isVertical = isVertical;

         // A vertical separator moves left and right, so it gets the west-east sizing cursor; a
         // horizontal one gets north-south.
         SetViewCursor(isVertical ? System.Windows.Input.Cursors.SizeWE : System.Windows.Input.Cursors.SizeNS);
      }

      /// <summary>
      /// Each coordinate of the tracked canvas point goes through MinMax with the image bounds on
      /// that axis. The preview and Accept both read from this same tracked point, so the separator
      /// is added where the preview was drawn.
      /// </summary>
      private Point2d GetCurrentLocation()
      {
         RectangularBounds bounds = Editor.GetTransformedImageBounds();
         double x = LastTrackedCanvasPoint.X.MinMax(bounds.Min.X, bounds.Max.X);
         double y = LastTrackedCanvasPoint.Y.MinMax(bounds.Min.Y, bounds.Max.Y);

         return new Point2d(x, y);
      }

      protected override void HandleMouseMove(ProfileData data)
      {
         base.HandleMouseMove(data);

         IReadOnlyCollection<RenderDescription> newPreviewDescriptions = SeparatorVisual.BuildDescriptions(PrintedGraphicsEditor, _isVertical, GetCurrentLocation());

         // The first move adds the preview; later moves replace it.
         if (_previewDescriptions == null)
         {
            _previewDescriptions = newPreviewDescriptions;

            Editor.Canvas.AddRenderDescriptions(_previewDescriptions);
         }
         else
         {
            IReadOnlyCollection<RenderDescription> oldPreviewDescriptions = _previewDescriptions;
            _previewDescriptions = newPreviewDescriptions;

            Editor.Canvas.ReplaceRenderDescriptions(oldPreviewDescriptions, _previewDescriptions);
         }
      }

      protected override void Accept()
      {
         Separator separator = new Separator(GetCurrentLocation(), _isVertical);
         Editor.AddElements(new[] { separator }, PrintShotChanges.AddSeparators);
      }

      public override void Cleanup()
      {
         // A preview exists only after a first move.
         if (_previewDescriptions != null)
         {
            Editor.Canvas.RemoveRenderDescriptions(_previewDescriptions);
         }

         base.Cleanup();
      }
   }
}
