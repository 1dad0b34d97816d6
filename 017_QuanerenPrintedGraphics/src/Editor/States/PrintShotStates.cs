/*
 * Defines the editor states for the print-shot tools: two drag states that carry the bitmap
 * description being dragged, and one tool state per tool. DragSeparators restricts the drag
 * displacement to the one axis a separator can move along. ToolState<T> binds a state to its tool,
 * so callers can reach the tool and run its Cleanup through the state.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging.States;
using Quaneren.PrintedGraphics.Editor.Tools;
using Quaneren.PrintedGraphics.Editor.Tools.Separators;
using System.Windows;

namespace Quaneren.PrintedGraphics.Editor.States
{
   public sealed class DragMarkers : Drag
   {
      public BitmapDescription BitmapDescription { get; }

      public DragMarkers(Point startPoint, BitmapDescription bitmapDescription) : base(startPoint)
      {
         // A null bitmap description is rejected here, so BitmapDescription is never null
         // afterwards.
         BitmapDescription = bitmapDescription ?? throw new System.ArgumentNullException(nameof(bitmapDescription));
      }
   }

   public sealed class DragSeparators : Drag
   {
      private readonly bool _isVertical;

      public BitmapDescription BitmapDescription { get; }

      public DragSeparators(Point startPoint, bool isVertical, BitmapDescription bitmapDescription) : base(startPoint)
      {
         _isVertical = isVertical;
         BitmapDescription = bitmapDescription ?? throw new System.ArgumentNullException(nameof(bitmapDescription));
      }

      /// <summary>
      /// Keeps one axis of the base displacement: a vertical separator keeps only X, a horizontal
      /// one only Y. For example, base (5, 3) becomes (5, 0) when vertical and (0, 3) otherwise.
      /// </summary>
      public override SharpDX.Vector2 GetDisplacement(Point point)
      {
         SharpDX.Vector2 displacement = base.GetDisplacement(point);

         if (!_isVertical)
         {
            return new SharpDX.Vector2(0, displacement.Y);
         }
         else
         {
            return new SharpDX.Vector2(displacement.X, 0);
         }
      }
   }

   public abstract class ToolState<T> : ViewerNavigation, IToolState where T : PrintShotTool
   {
      public T Tool { get; }

      protected ToolState(T tool)
      {
         Tool = tool;
      }

      public void CleanupTool()
      {
         // Tool may be null, in which case nothing runs.
         Tool?.Cleanup();
      }
   }

   public sealed class AddRemoveMarkers : ToolState<AddRemoveMarkersTool>
   {
      public AddRemoveMarkers(AddRemoveMarkersTool tool) : base(tool)
      {

      }
   }

   public sealed class AddMasterMarker : ToolState<AddMasterMarkerTool>
   {
      public AddMasterMarker(AddMasterMarkerTool tool) : base(tool)
      {

      }
   }

   public class AddMargin : ToolState<AddMarginTool>
   {
      public AddMargin(AddMarginTool tool) : base(tool)
      {

      }
   }

   public sealed class AddHorizontalSeparator : ToolState<AddHorizontalSeparatorTool>
   {
      public AddHorizontalSeparator(AddHorizontalSeparatorTool tool) : base(tool)
      {

      }
   }

   public sealed class AddVerticalSeparator : ToolState<AddVerticalSeparatorTool>
   {
      public AddVerticalSeparator(AddVerticalSeparatorTool tool) : base(tool)
      {

      }
   }
}
