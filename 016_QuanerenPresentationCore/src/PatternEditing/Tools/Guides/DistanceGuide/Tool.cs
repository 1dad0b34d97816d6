/*
 * Lets the user place and remove circular distance guides on handles in the pattern editor. The
 * constructor wires selection behaviors that share one visual instance and one handle instance,
 * shows snapping handles, and loads the stored radius. On mouse move with no buttons down, Track
 * picks a cursor showing what a click would do; on mouse down, AddRemove resizes, removes or adds
 * a guide. Cleanup writes the radius back to settings when RadiusUpdate is set, saves, and
 * restores handle cursors and visibility. GetAction, GetProfiles and ActionIds tie the two ids to
 * these handlers.
 */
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

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public sealed class Tool : ContentTool
  {
    #region Constants

    public static readonly string TrackId = "Track";

    /// <summary>
    /// The add/remove action is keyed by the string "Select"; profiles and actions are matched on
    /// these strings, so both must stay in step.
    /// </summary>
    public static readonly string AddRemoveId = "Select";
    
    #endregion

    #region Fields

    /// <summary>
    /// Passed to Select and MarqueeSelect; AddRemove reads its Handle to learn which handle a new
    /// guide goes on.
    /// </summary>
    private readonly HandleInstance _handleInstance;
    
    private ToolPanelView _view;

    /// <summary>
    /// Used only when no stored ToolSettings exist; matches ToolSettings.RadiusDefault.
    /// </summary>
    private double _radius = 6;

    #endregion

    #region Construction and Destruction

    public Tool(IToolHost host, Branch branch)
      : base(host, branch)
    {
      // One visual instance shared by Select, Multiselect and MarqueeSelect.
      var visual = new VisualInstance(host.StickyInterval);

      _handleInstance = new HandleInstance(host.StickyInterval);

      InitializeBehavior(new Select(host, visual, _handleInstance));

      InitializeBehavior(new SelectAll(host));

      InitializeBehavior(new DeselectAll(host));

      InitializeBehavior(new Multiselect(host, visual));

      InitializeBehavior(new MarqueeSelect(host, visual, _handleInstance));

      InitializeBehavior(new Remove(host));

      // Undone by ConfigureHandles(false) in Cleanup.
      ConfigureHandles(true);

      var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

      if (settings != null)
      {
        // Without stored settings the field keeps its initial value of 6.
        _radius = settings.Radius;
      }
    }
    #endregion
    
    #region Properties

    /// <summary>
    /// Gets the name of the tool
    /// </summary>
    public override string Name => Quaneren.Presentation.Core.Properties.Resources.DistanceGuideTool;

    /// <summary>
    /// Gets the description of the tool
    /// </summary>
    public override string Description => Quaneren.Presentation.Core.Properties.Resources.DistanceGuideToolDescription;

    /// <summary>
    /// Gets the view for this tool to display in the UI
    /// </summary>
    /// <value>The view for this panel.</value>
    public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

    /// <summary>
    /// Gets the name of the image for this item.
    /// </summary>
    /// <value>The name of the image for this item.</value>
    public override string ImageName => "GuideCircle";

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
        // Save runs whenever settings exist; the radius is copied back only when RadiusUpdate is
        // true.
        if (settings.RadiusUpdate)
        {
          // Stores the raw Radius value, not the value normalized by GetRadius.
          settings.Radius = Radius;
        }

        Host.EditingSource.SettingsSource.Save();
      }

      base.Cleanup();

      ConfigureHandles(false);

      Host.SetViewCursor(string.Empty);
    }

    /// <summary>
    /// Configure the handles
    /// </summary>
    /// <param name="isConfigured">Should we configure?</param>
    private void ConfigureHandles(bool isConfigured)
    {
      // Walks the handles of all interactable visuals, not just the selected ones.
      foreach (var handle in Host.Visuals
                                 .Interactable
                                 .SelectMany(v => v.Handles))
      {
        if (isConfigured)
        {
          handle.SetCursor(null);

          // Only snapping handles change visibility; the rest change only their cursor.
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

    /// <summary>
    /// Converts each handle of the selected visuals to view coordinates and checks whether the
    /// point lies within half the handle's width plus GeometryHandle.Tolerance. Example: a handle
    /// 10 wide at (100,100) and a point at (103,104) give distance 5, which meets 5 + Tolerance for
    /// any non-negative Tolerance.
    /// </summary>
    private bool IsNearHandle(Point point)
    {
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

      // Checked first, so a nearby guide shows the remove cursor even when a handle is also near.
      if (Host.Guides.ExistsNear(point))
      {
        Host.SetViewCursor("Resources/Cursors/RemoveDistanceGuide.cur");
      }
      else
      {
        Host.SetViewCursor(IsNearHandle(point)
                              ? "Resources/Cursors/AddDistanceGuide.cur"
                              : "Resources/Cursors/AddRemoveDistanceGuide.cur");
      }
    }

    /// <summary>
    /// Handles adding or removing a guide
    /// </summary>
    /// <param name="data">Profile data</param>
    private void AddRemove(ProfileData data)
    {
      // Uses the clicked point; the same value is later compared with a handle's view position
      // through TryRemoveAt, so both share one coordinate space.
      var point = Host.ClickedPoint;
      // Normalized once so the resize and add paths use the same radius.
      var radius = GetRadius();
      // Any other guide kind at the point yields null here and falls through to the remove path.
      var guide = Host.Guides.TryGet(point) as DistanceGuideVisual;

      // Example: an existing guide of radius 6 with a current radius of 8 is replaced at the same
      // center with radius 8; with 6.005 the difference is within 0.01, so the guide is removed
      // instead.
      if (guide != null && Math.Abs(guide.Radius - radius) > 0.01)
      {
        Host.Guides.Remove(guide);
        Host.Guides.AddDistanceGuide(guide.Point, radius);
      }
      else
      {
        // A guide right at the click is toggled off, and the cursor now offers adding.
        if (Host.Guides.TryRemoveAt(point))
        {
          Host.SetViewCursor("Resources/Cursors/AddDistanceGuide.cur");
          return;
        }

        // With no handle from the shared handle instance there is nowhere to add a guide.
        if (_handleInstance.Handle == null)
        {
          return;
        }

        var handle = Host.CanvasManager.GetViewPosition(_handleInstance.Handle.Point);

        // A guide already on this handle is toggled off rather than duplicated.
        if (Host.Guides.TryRemoveAt(handle))
        {
          Host.SetViewCursor("Resources/Cursors/AddDistanceGuide.cur");
          return;
        }

        // The guide is placed at the handle's own point, not its view position.
        Host.Guides.AddDistanceGuide(_handleInstance.Handle.Point, radius);

        Host.SetViewCursor("Resources/Cursors/RemoveDistanceGuide.cur");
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

      // Unknown ids get no handler.
      return null;
    }

    /// <summary>
    /// Gets the profiles.
    /// </summary>
    /// <param name="id">The id of the Action.</param>
    /// <returns>The list of profiles.</returns>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
      // Track fires on mouse move with both button states Released.
      if (id == TrackId)
      {
        yield return new MouseProfile(TrackId,
                                      MouseEvent.MouseMove,
                                      MouseButtonState.Released,
                                      MouseButtonState.Released);
      }

      // AddRemove fires on mouse down with the first button state Pressed and the second Released.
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

    /// <summary>
    /// Takes the absolute value and treats anything below 0.001 as 0; for example -3 gives 3 and
    /// 0.0005 gives 0.
    /// </summary>
    private double GetRadius()
    {
      var radius = Math.Abs(_radius);
      return radius >= 0.001 ? radius : 0;
    }

    /// <summary>
    /// The setter keeps the raw value and raises change notification for the bound panel view; sign
    /// and tiny values are handled only in GetRadius.
    /// </summary>
    public double Radius
    {
      get
      {
        return _radius;
      }

      set
      {
        // ReSharper disable once ExplicitCallerInfoArgument
        Set(() => Radius, ref _radius, value);
      }
    }

    #endregion

  }
}
