using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using JetBrains.Annotations;
using SharpDX;

namespace Quaneren.Presentation.Imaging.Tools
{
    /// <summary>
    /// Represents an interactor for and <see cref="IEditor"/> to allow the user to work with a custom tool.
    /// </summary>
    public abstract class EditorTool : ObservableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorTool"/> class.
        /// </summary>
        /// <param name="editor">The editor associated with this tool.</param>
        protected EditorTool(IEditor editor)
        {
            // The editor is not null-checked here; every helper below dereferences it.
            Editor = editor;
        }

        /// <summary>
        /// Gets the associated <see cref="IEditor"/>.
        /// </summary>
        protected IEditor Editor { get; }

        /// <summary>
        /// Gets the <see cref="Canvas"/>.
        /// </summary>
        [CanBeNull]
        protected Canvas Canvas => Editor.Canvas;

        /// <summary>
        /// Gets the cursor to be set while the tool is active in its initial tool state.
        /// </summary>
        [CanBeNull]
        protected virtual Cursor InitialStateCursor => null;

        /// <summary>
        /// Gets the cursor to be set when the tool is active in a subsequent tool state.
        /// </summary>
        [CanBeNull]
        protected virtual Cursor SubsequentStateCursor => null;

        #region Protected Methods
        /// <summary>
        /// Sets the <see cref="Editor"/>'s status property.
        /// </summary>
        /// <param name="status">The new status string.</param>
        protected void SetStatusText(string status)
        {
            Editor.Status = status;
        }

        /// <summary>
        /// Sets the <see cref="Editor"/>'s <see cref="View"/>'s <see cref="FrameworkElement.Cursor"/> property.
        /// </summary>
        /// <param name="cursor">The new cursor.</param>
        protected void SetViewCursor(Cursor cursor)
        {
            // These cursor helpers assume Editor.View is set.
            Editor.View.Cursor = cursor;
        }

        /// <summary>
        /// Gets the <see cref="Editor"/>'s <see cref="View"/>'s <see cref="FrameworkElement.Cursor"/> property.
        /// </summary>
        /// <returns>Current cursor.</returns>
        protected Cursor GetViewCursor()
        {
            return Editor.View.Cursor;
        }

        /// <summary>
        /// Gets the point in view space.
        /// </summary>
        /// <param name="point">The point in canvas space.</param>
        /// <returns>The viewer point.</returns>
        protected Point2d GetViewerPoint(Vector2 point)
        {
            // The reverse of GetCanvasPoint: canvas space to view space. Both assume Canvas is not
            // null even though the property is marked CanBeNull.
            return Editor.Canvas.Viewer.GetViewPoint(point).ToPoint2d();
        }

        /// <summary>
        /// Gets the point in canvas space.
        /// </summary>
        /// <param name="point">The point in scaled viewer space.</param>
        /// <returns>The viewer point.</returns>
        protected Point2d GetCanvasPoint(Vector2 point)
        {
            return Editor.Canvas.Viewer.GetCanvasPoint(point).ToPoint2d();
        }

        /// <summary>
        /// Cancels the tool.
        /// </summary>
        public virtual void Cancel()
        {
            // true marks the exit as a cancel; Accept passes false.
            Editor.ExitTool(true);
        }

        /// <summary>
        /// Accepts the changes in the tool.
        /// </summary>
        protected virtual void Accept()
        {
            Editor.ExitTool(false);
        }

        /// <summary>
        /// Resets the view cursor and restores the editor's default status.
        /// </summary>
        public override void Cleanup()
        {
            // Resets only the cursor and status; subclasses release their own resources before
            // calling this.
            Editor.View.Cursor = null;
            Editor.Status = Editor.DefaultStatus;
        }
        #endregion
    }
}
