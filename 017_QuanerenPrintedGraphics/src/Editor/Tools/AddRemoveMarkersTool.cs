/*
 * Adds or removes ordinary markers with one click: a hovered marker is removed, otherwise a new
 * non-master marker is placed at the pointer if it lies within the allowed bounds.
 */
using System.Collections.Generic;
using System.Windows;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Editor.Visuals;

namespace Quaneren.PrintedGraphics.Editor.Tools
{
   public sealed class AddRemoveMarkersTool : ElementInteractionTool
   {
      public AddRemoveMarkersTool(IPrintedGraphicsEditor editor) : base(editor)
      {

      }

      protected override MarkerElement CreateElement(Point point)
      {
         return new MarkerElement(point.ToPoint(), false);
      }

      protected override IEnumerable<RenderDescription> CreateHoveredDescriptions()
      {
         // The hover highlight keeps the marker's own master flag. Because FilterMarker stays at
         // its default, master markers can be hovered and removed too.
         return MarkerVisual.BuildMarkDescriptions(PrintedGraphicsEditor, ExistingElement.Location, ExistingElement.IsMaster, true);
      }

      protected override void Accept()
      {
         if (ExistingElement != null)
         {
            Editor.RemoveElements(new[] { ExistingElement }, PrintShotChanges.RemoveMarkers);
         }
         else if (IsWithinBounds(LastTrackedCanvasPoint.ToPoint()))
         {
            Editor.AddElements(new[] { CreateElement(LastTrackedCanvasPoint) }, PrintShotChanges.AddMarkers);
         }

         // Runs in every case so the hover state is cleared.
         base.Accept();
      }
   }
}
