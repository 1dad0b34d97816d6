using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public sealed class Tool : ContentTool
  {
    #region Constants

    public static readonly string TrackId = "Track";

    public static readonly string AddRemoveId = "Select";
    
    #endregion

    #region Fields

    private readonly HandleInstance _handleInstance;
    
    private ToolPanelView _view;

    /// <summary>
    /// Kept in step with the settings default of pi over 4 by hand; the constructor overwrites it
    /// whenever settings are found.
    /// </summary>
    private double _angle = Math.PI / 4;

    #endregion

    #region Construction and Destruction

    public Tool(IToolHost host, Branch branch)
      : base(host, branch)
    {
      var visual = new VisualInstance(host.StickyInterval);

      _handleInstance = new HandleInstance(host.StickyInterval);

      InitializeBehavior(new Select(host, visual, _handleInstance));

      InitializeBehavior(new SelectAll(host));

      InitializeBehavior(new DeselectAll(host));

      InitializeBehavior(new Multiselect(host, visual));

      InitializeBehavior(new MarqueeSelect(host, visual, _handleInstance));

      InitializeBehavior(new Remove(host));

      ConfigureHandles(true);

      var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

      if (settings != null)
      {
        // The stored angle is taken as is, without the clamping that the Angle setter applies.
        _angle = settings.Angle;
      }
    }
    #endregion
    
    #region Properties

    /// <summary>
    /// Gets the name of the tool
    /// </summary>
    public override string Name => Quaneren.Presentation.Core.Properties.Resources.AngleGuideTool;

    /// <summary>
    /// Gets the description of the tool
    /// </summary>
    public override string Description => Quaneren.Presentation.Core.Properties.Resources.AngleGuideToolDescription;

    /// <summary>
    /// Gets the view for this tool to display in the UI
    /// </summary>
    /// <value>The view for this panel.</value>
    public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

    /// <summary>
    /// Gets the name of the image for this item.
    /// </summary>
    /// <value>The name of the image for this item.</value>
    public override string ImageName => "GuideAngle";

    #endregion
    
    #region Methods

    /// <inheritdoc />
    public override void Cleanup()
    {
      var settings = Host
        .EditingSource
        .SettingsSource
        .PatternEditorSettings
        .GetSettings<ToolSettings>();

      if (settings != null)
      {
        // The angle is written back only when AngleUpdate is on, but the settings are saved
        // whenever they exist.
        if (settings.AngleUpdate)
        {
          settings.Angle = _angle;
        }

        Host.EditingSource.SettingsSource.Save();
      }

      base.Cleanup();

      // Handles are restored after the base cleanup, then the cursor is reset to the default.
      ConfigureHandles(false);

      Host.SetViewCursor(string.Empty);
    }

    /// <summary>
    /// Configure the handles
    /// </summary>
    /// <param name="isConfigured">Should we configure?</param>
    private void ConfigureHandles(bool isConfigured)
    {
      // Applies to every interactable visual, so every handle shown on entry is hidden again on
      // exit.
      foreach (var handle in Host.Visuals
                                 .Interactable
                                 .SelectMany(v => v.Handles))
      {
        if (isConfigured)
        {
          handle.SetCursor(null);

          if (handle is SnappingHandle)
          {
            handle.Show();
          }
        }
        else
        {
          handle.RestoreCursor();

          if (handle is SnappingHandle)
          {
            handle.Hide();
          }
        }
      }
    }

    /// <summary>
    /// Determines whether this instance can accept.
    /// </summary>
    /// <returns><c>true</c> if this instance can accept; otherwise, <c>false</c>.</returns>
    protected override bool CanAccept()
    {
      return false;
    }

    private bool IsNearHandle(Point point)
    {
      // Hit radius is half the handle width plus the shared tolerance, in view coordinates.
      return Host.Visuals.SelectedInteractable
                         .SelectMany(v => v.Handles)
                         .Select(h => new { Position = Host.CanvasManager.GetViewPosition(h.Point), Size = h.Size.Width / 2 })
                         .Any(a => (a.Position - point).Length <= a.Size + GeometryHandle.Tolerance);
    }

    /// <summary>
    /// Handles the tracking.
    /// </summary>
    /// <param name="data">The data.</param>
    private void Track(ProfileData data)
    {
      var point = Host.TrackedPosition;

      // An existing guide takes precedence over a handle, so the cursor offers removal first.
      if (Host.Guides.ExistsNear(point))
      {
        Host.SetViewCursor("Resources/Cursors/RemoveAngleGuide.cur");
      }
      else
      {
        Host.SetViewCursor(IsNearHandle(point)
                              ? "Resources/Cursors/AddAngleGuide.cur"
                              : "Resources/Cursors/AddRemoveAngleGuide.cur");
      }

    }

    /// <summary>
    /// Handles adding or removing a guide
    /// </summary>
    /// <param name="data">Profile data</param>
    private void AddRemove(ProfileData data)
    {
      // Uses the tracked pointer position, which is where the button went down.
      var point = Host.TrackedPosition;

      var vector = Host.Guides.TryGet(point) as AngleGuideVisual;

      // A guide whose angle differs by more than 0.01 radians from the current one is replaced at
      // the same point rather than removed.
      if (vector != null && Math.Abs(vector.Angle - _angle) > 0.01)
      {
        Host.Guides.Remove(vector);
        Host.Guides.AddAngleGuide(vector.Point, _angle);
      }
      else
      {
        // A guide at the pointer is removed before any handle is considered.
        if (Host.Guides.TryRemoveAt(point))
        {
          Host.SetViewCursor("Resources/Cursors/AddAngleGuide.cur");
          return;
        }

        // With no handle under the pointer there is nothing to attach a new guide to.
        if (_handleInstance.Handle == null)
        {
          return;
        }

        // The handle is converted to view coordinates so a guide already anchored on it can be
        // toggled off.
        var handle = Host.CanvasManager.GetViewPosition(_handleInstance.Handle.Point);

        if (Host.Guides.TryRemoveAt(handle))
        {
          Host.SetViewCursor("Resources/Cursors/AddAngleGuide.cur");
          return;
        }

        // The guide is anchored at the handle's canvas point, so it snaps to the shape.
        Host.Guides.AddAngleGuide(_handleInstance.Handle.Point, _angle);

        Host.SetViewCursor("Resources/Cursors/RemoveAngleGuide.cur");
      }
    }

    /// <summary>
    /// Gets the Action associated with the given id.
    /// </summary>
    /// <param name="id">The id of the Action.</param>
    public override Action<ProfileData> GetAction(string id)
    {
      if (id == TrackId)
      {
        return Track;
      }

      if (id == AddRemoveId)
      {
        return AddRemove;
      }

      return null;
    }

    /// <summary>
    /// Gets the profiles.
    /// </summary>
    /// <param name="id">The id of the Action.</param>
    /// <returns>The list of profiles.</returns>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
      if (id == TrackId)
      {
        yield return new MouseProfile(TrackId,
                                      MouseEvent.MouseMove,
                                      MouseButtonState.Released,
                                      MouseButtonState.Released);
      }

      if (id == AddRemoveId)
      {
        yield return new MouseProfile(AddRemoveId,
                                      MouseEvent.MouseDown,
                                      MouseButtonState.Pressed,
                                      MouseButtonState.Released);
      }
    }

    /// <inheritdoc />
    public override IEnumerable<string> ActionIds
    {
      get
      {
        yield return TrackId;
        yield return AddRemoveId;
      }
    }

    public double Angle
    {
      get
      {
        return _angle;
      }

      // Any value under 0.001, negatives included, is stored as 0; for example -0.5 becomes 0,
      // unlike the distance tool which takes the absolute value.
      set
      {
        // ReSharper disable once ExplicitCallerInfoArgument
        Set(() => Angle, ref _angle, value < 0.001 ? 0 : value);
      }
    }

    #endregion

  }
}
