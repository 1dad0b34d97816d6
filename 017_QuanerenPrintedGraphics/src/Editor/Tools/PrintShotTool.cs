/*
 * Base for the print-shot tools; it keeps the editor typed as IPrintedGraphicsEditor and stores
 * the pointer position seen at the last move.
 */
using System.Windows;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Tools;

namespace Quaneren.PrintedGraphics.Editor.Tools
{
   public abstract class PrintShotTool : PreviewToolBase
   {
      protected Point _lastTrackedPoint;

      protected PrintShotTool(IPrintedGraphicsEditor editor) : base(editor)
      {
         PrintedGraphicsEditor = editor;
      }

      protected IPrintedGraphicsEditor PrintedGraphicsEditor { get; }

      /// <summary>
      /// Converted on each read, so it follows the current canvas mapping but always of the point
      /// stored at the last move.
      /// </summary>
      public Point LastTrackedCanvasPoint => Canvas.GetCanvasPoint(_lastTrackedPoint);

      protected override void HandleMouseMove(Quaneren.Presentation.Core.Inputs.ProfileData data)
      {
         _lastTrackedPoint = Editor.InputEventManager.TrackedPoint;
      }

      public override void Cancel()
      {
         // Cleanup runs before the base Cancel, so each tool's own cleanup happens on every
         // cancel.
         Cleanup();

         base.Cancel();
      }
   }
}
