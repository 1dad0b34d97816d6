/*
 * Base for editor tools. It wraps the ICadShotEditor they act on and gives subclasses short routes
 * to its status text, its view cursor and point conversion through the canvas viewer. Accept and
 * Cancel both end the tool through ExitTool. Cleanup puts the cursor and the status back to their
 * defaults.
 */
using System.Windows.Input;
using Quaneren.CadShotVision.Presentation;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;

namespace Quaneren.CadShotVision.Tools
{
    public abstract class EditorTool : ObservableObject
    {
        protected EditorTool(ICadShotEditor editor)
        {
            Editor = editor;
        }

        protected ICadShotEditor Editor { get; }

        protected Canvas Canvas => Editor.Canvas;

        protected virtual Cursor InitialStateCursor => null;

        protected virtual Cursor SubsequentStateCursor => null;

        protected void SetStatusText(string status)
        {
            Editor.Status = status;
        }

        protected void SetViewCursor(Cursor cursor)
        {
            Editor.View.Cursor = cursor;
        }

        protected Cursor GetViewCursor()
        {
            return Editor.View.Cursor;
        }

        /// <summary>
        /// Maps through Canvas.Viewer.GetViewPoint; GetCanvasPoint below is the counterpart that
        /// maps into canvas space.
        /// </summary>
        protected Point2d GetViewerPoint(Vector2 point)
        {
            return Editor.Canvas.Viewer.GetViewPoint(point).ToPoint2d();
        }

        protected Point2d GetCanvasPoint(Vector2 point)
        {
            return Editor.Canvas.Viewer.GetCanvasPoint(point).ToPoint2d();
        }

        /// <summary>
        /// Passes true to ExitTool, while Accept passes false; that flag is the only difference
        /// between the two exits.
        /// </summary>
        protected virtual void Cancel()
        {
            Editor.ExitTool(true);
        }

        protected virtual void Accept()
        {
            Editor.ExitTool(false);
        }

        /// <summary>
        /// Clears the view cursor and restores the editor's default status. The overrides in
        /// PreviewTool, ProfileTool and AddRemovePointsTool call this after their own cleanup.
        /// </summary>
        public override void Cleanup()
        {
            Editor.View.Cursor = null;

            Editor.Status = Editor.DefaultStatus;
        }
    }
}
