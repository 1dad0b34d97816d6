/*
 * Marks a marker as master. Hovering offers only non-master markers. Accepting either rebuilds the
 * hovered marker as a master or places a new master at the pointer. A master already in the same
 * image section is demoted by swapping it for a non-master marker at the same location. All swaps
 * go to the editor in one ReplaceElements call, before the base Accept clears the hover state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Editor.Reports;
using Quaneren.PrintedGraphics.Editor.Visuals;

namespace Quaneren.PrintedGraphics.Editor.Tools
{
   public sealed class AddMasterMarkerTool : ElementInteractionTool
   {
      public AddMasterMarkerTool(IPrintedGraphicsEditor editor) : base(editor)
      {

      }

      protected override MarkerElement CreateElement(Point point)
      {
         // Built with the flag set to true; demoted masters below are rebuilt with false.
         return new MarkerElement(point.ToPoint(), true);
      }

      protected override IEnumerable<RenderDescription> CreateHoveredDescriptions()
      {
         return MarkerVisual.BuildMarkDescriptions(PrintedGraphicsEditor, ExistingElement.Location, true, false);
      }

      protected override bool FilterMarker(MarkerElement marker)
      {
         return !marker.IsMaster;
      }

      protected override void Accept()
      {
         List<Element> elementsToFreeze = new List<Element>();
         List<Element> elementsToAdd = new List<Element>();

         Point2d location;

         // A hovered marker is replaced by a new one at its location rather than changed in place.
         if (ExistingElement != null)
         {
            elementsToFreeze.Add(ExistingElement);
            elementsToAdd.Add(CreateElement(ExistingElement.Location.ToPoint()));
            location = ExistingElement.Location;
         }
         else if (IsWithinBounds(LastTrackedCanvasPoint.ToPoint()))
         {
            // A null in the freeze list keeps it paired, index by index, with the add list when
            // nothing is replaced.
            elementsToFreeze.Add(null);
            elementsToAdd.Add(CreateElement(LastTrackedCanvasPoint));
            location = LastTrackedCanvasPoint.ToPoint();
         }
         else
         {
            // With nothing hovered and the pointer outside the allowed bounds there is nothing to
            // add, so only the hover state is cleared.
            base.Accept();
            return;
         }

         List<MarkerElement> masterMarkers = PrintedGraphicsEditor.Markers.Where(m => m.IsMaster).ToList();
         if (masterMarkers.Any())
         {
            bool previousMasterDefinitionFound = false;
            // Demotes at most one master. The search ends at the first section, in CurrentSections
            // order, that contains both the new location and a master. For example, with masters
            // in sections A and B and the location in B, only B's master is swapped.
            foreach (Quaneren.Vision.ImageProcessing.ImageSection imageSection in PrintedGraphicsEditor.Helper.CurrentSections)
            {
               if (imageSection.CanvasBoundsContain(location))
               {
                  foreach (MarkerElement masterMarker in masterMarkers)
                  {
                     if (imageSection.CanvasBoundsContain(masterMarker.Location))
                     {
                        elementsToFreeze.Add(masterMarker);
                        elementsToAdd.Add(new MarkerElement(masterMarker.Location, false));
                        previousMasterDefinitionFound = true;
                        break;
                     }
                  }
                  if (previousMasterDefinitionFound)
                  {
                     break;
                  }
               }
            }
         }

         Editor.ReplaceElements(elementsToFreeze.AsReadOnly(), elementsToAdd.AsReadOnly(), PrintShotChanges.AddMasterMarker, new MarkAsMasterReport());
         base.Accept();
      }
   }
}
