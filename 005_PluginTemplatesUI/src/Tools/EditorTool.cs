using System.Windows.Input;

using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Settings;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Properties;

using SharpDX;

namespace Plugin.Templates.UI.Tools
{
  /// <summary>
  /// Represents a common base for template editor tools.
  /// </summary>
  public abstract class EditorTool : ContentTool,
                                     ISettingsHost
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="EditorTool"/> class.
    /// </summary>
    /// <param name="editor">The editor.</param>
    protected EditorTool(IEditor editor)
    {
      Editor = editor;
    }

    /// <summary>
    /// Gets the editor context.
    /// </summary>
    protected IEditor Editor { get; }

    /// <inheritdoc/>
    public TemplatesSettings SettingsSource => Editor.Settings;

    /// <summary>
    /// Gets the selected pattern.
    /// </summary>
    protected TemplatePatternVisual SelectedPattern => Editor.Patterns[Editor.SelectedPattern];

    /// <summary>
    /// Shortcut to the editor canvas, whose viewer converts client points in GetViewerPoint and
    /// GetCanvasPoint.
    /// </summary>
    protected Quaneren.Presentation.Core.Rendering.Canvas Canvas => Editor.Canvas;

    /// <summary>
    /// Gets the default cursor for editing the initial state.
    /// </summary>
    protected virtual Cursor InitialStateCursor => null;

    /// <summary>
    /// Gets the default cursor for editing subsequent states.
    /// </summary>
    protected virtual Cursor SubsequentStateCursor => null;

    /// <summary>
    /// Sets the status text.
    /// </summary>
    /// <param name="status">The status.</param>
    protected void SetStatusText(string status)
    {
      Editor.Status = status;
    }

    /// <summary>
    /// Sets the view cursor.
    /// </summary>
    /// <param name="cursor">The cursor.</param>
    protected void SetViewCursor(Cursor cursor)
    {
      Editor.View.Cursor = cursor;
    }

    /// <summary>
    /// Gets the view point of the specified client point.
    /// </summary>
    /// <param name="point">The client point.</param>
    /// <returns>The view point.</returns>
    protected Point2d GetViewerPoint(Vector2 point)
    {
      // Client coordinates are mapped through the canvas viewer into view space, without the
      // canvas transform.
      return Editor.Canvas.Viewer.GetViewPoint(point).ToPoint2d();
    }

    /// <summary>
    /// Gets the canvas point of the specified client point.
    /// </summary>
    /// <param name="point">The client point.</param>
    /// <returns>The canvas point.</returns>
    protected Point2d GetCanvasPoint(Vector2 point)
    {
      // Client coordinates are mapped through the canvas viewer into canvas space, the space
      // patterns are edited in.
      return Editor.Canvas.Viewer.GetCanvasPoint(point).ToPoint2d();
    }

    /// <summary>
    /// Toggles the control visuals.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> [enable].</param>
    protected void ToggleControlVisuals(bool enable)
    {
      // The editor-level control state is switched first, then each control visual of the selected
      // pattern is set to match; both use the current SelectedPattern index.
      Editor.SetControlState(enable, new[] { Editor.SelectedPattern });

      // Enabling makes the handles Available; disabling leaves them in the Modify state rather
      // than hiding them.
      SelectedPattern.ControlVisuals.ForEach(v => v.SetVisualState(enable ? VisualAvailabilityState.Normal : VisualAvailabilityState.Disabled));
    }
    /// <inheritdoc/>
    public override void Cleanup()
    {
      // Cleanup clears the cursor and restores the ready status so the next tool starts from a
      // neutral view.
      Editor.View.Cursor = null;
      Editor.Status = Resources.Ready;
    }
  }
}
