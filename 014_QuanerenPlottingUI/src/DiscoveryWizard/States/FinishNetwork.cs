/*
 * Implements the last wizard step, where the user names a discovered network plotter, edits its
 * mount points and finishes the wizard. Activate reconciles the mount points stored in
 * StateManager with those built from the machine info and controller settings, asking the user
 * only when both sets are non-zero and differ, and shows a firmware warning at most once per
 * instance. Finish converts the edited items back to mount points and validates them. It sends
 * offsets to the plotter only when they differ from StateManager's copy, then stores the mount
 * points, the renamed connection and a new plotter, and closes the window. Back saves the edited
 * name in OriginalName, and Activate restores it on the next visit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Progress;
using Quaneren.Core.Geometry;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI.PlotterProperties;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;
using Resources = Quaneren.Plotting.UI.Properties.Resources;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
  public class FinishNetwork : State
  {
    private string _name;
    private RelayCommand _backCommand;
    private RelayCommand _finishCommand;
    private ObservableCollection<MountPointItem> _mountPointItems;
    /// <summary>
    /// Set after the firmware warning is shown, so re-activating this same instance (for example
    /// after Back and then forward again) does not repeat it.
    /// </summary>
    private bool _haveShownUpdateWarning;

    public FinishNetwork(IStateManager stateManager) : base(stateManager)
    {
    }

    /// <summary>
    /// A null or empty list counts as all zero, meaning no offsets were ever set; e.g. offsets
    /// (0,0) and (5,0) return false at the second point.
    /// </summary>
    private bool AreMountPointsAllZero(List<MountPoint> mountPoints)
    {
      if (mountPoints == null || mountPoints.Count == 0)
      {
        return true;
      }

      foreach (MountPoint mountPoint in mountPoints)
      {
        if (!mountPoint.Offset.IsZero)
        {
          return false;
        }
      }

      return true;
    }

    public override void Activate()
    {
      base.Activate();
      if (StateManager.SelectedConnectionInfo == null)
      {
        // Without a selected connection this state cannot work, so it leaves. BeginInvoke queues
        // the navigation to run after Activate returns rather than in the middle of it.
        Dispatcher.CurrentDispatcher.BeginInvoke((Action) (() =>
        {
          StateManager.GoToLastState();
        }));
        return;
      }

      // A name saved by Back takes precedence over the connection's own name, so edits survive a
      // round trip through earlier states.
      Name = string.IsNullOrEmpty(StateManager.OriginalName)
        ? StateManager.SelectedConnectionInfo.Name
        : StateManager.OriginalName;
      // Stays true when MachineInfo is null, so in that case the firmware warning is shown.
      var needsFirmwareUpdate = true;
      if (StateManager.MachineInfo == null)
      {
        // With no machine info there is nothing to build mount points from; if the list is still
        // empty at Finish, validation rejects it.
        _mountPointItems = new ObservableCollection<MountPointItem>();
      }
      else
      {
        var currentMountPoints = Plotter.BuildMountPoints(StateManager.MachineInfo, StateManager.ControllerSettings);
        // Three cases: stored offsets all zero, so the plotter's are used; plotter's all zero or
        // unchanged, so the stored ones are kept after validation against the machine; otherwise
        // the user chooses which set wins.
        if (AreMountPointsAllZero(StateManager.MountPoints))
        {
          // no mount points were set, all zero, use the plotter loaded mount points directly
          StateManager.MountPoints = currentMountPoints;
        }
        else if (AreMountPointsAllZero(currentMountPoints) || !DidAnyMountPointsChange(currentMountPoints))
        {
          // either the plotter mount points are all zero, or they have not changed
          StateManager.MountPoints = Plotter.ValidateMountPoints(StateManager.MountPoints, StateManager.MachineInfo,
            StateManager.ControllerSettings);
        }
        else
        {
          // else, the plotter mount points differ from the xmx
          if (UniformMessageBox.ShowConfirmation(StateManager.DiscoveryWindow,
                Resources.ToolOffsetsDontMatch, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
          {
            StateManager.MountPoints = currentMountPoints;
          }
          else
          {
            StateManager.MountPoints = Plotter.ValidateMountPoints(StateManager.MountPoints, StateManager.MachineInfo,
              StateManager.ControllerSettings);
          }
        }

        // Read once into a local so every item created by the lambda gets the same source.
        var settingsSource = StateManager.SettingsSource;
        _mountPointItems = new ObservableCollection<MountPointItem>(
          StateManager.MountPoints.Select(p => new MountPointItem(p, settingsSource)));

        // if it is a steered head version 1 CALLABEX needs to be updated
        // all other systems should not show the message if any needs to be updated
        // also this message should only show once.
        // that is what these conditionals are for.
        if (!(StateManager.MachineInfo.IsCallabexController &&
              StateManager.MachineInfo.SteeredHeadCount > 1 &&
              StateManager.MachineInfo.LanguageVersion < 2))
        {
          // This check is skipped for an CALLABEX controller with more than one steered head and
          // language version below 2, which keeps the default of true and always warns once.
          needsFirmwareUpdate = StateManager.VersionList.FirmwareNeedsUpdate(StateManager.MachineInfo);
        }
      }
      
      // Both conditions are required: a needed update with the flag already set shows nothing.
      if (needsFirmwareUpdate && !_haveShownUpdateWarning)
      {
        _haveShownUpdateWarning = true;
        UniformMessageBox.ShowWarning(StateManager.DiscoveryWindow, Resources.FirmwareNoLongerSupported, MessageBoxButton.OK);
      }
    }

    public string Name
    {
      get { return _name; }
      set { Set(() => Name, ref _name, value); }
    }

    /// <summary>
    /// Machine info wins unless it is missing or reports Unknown; then the connection's type name
    /// is used.
    /// </summary>
    public string PlotterTypeName
    {
      get
      {
        if (StateManager.MachineInfo != null &&
            StateManager.MachineInfo.PlotterType != QuanerenPlotterType.Unknown)
        {
          return StateManager.MachineInfo.PlotterTypeName;
        }

        return SelectedConnectionInfo.PlotterTypeName;
      }
    }

    /// <summary>
    /// Same precedence as PlotterTypeName but yields the enum, used when Back and Finish rebuild
    /// the connection info.
    /// </summary>
    private QuanerenPlotterType GetSelectedPlotterType()
    {
      var selectedPlotterType = SelectedConnectionInfo.PlotterType;
      if (StateManager.MachineInfo != null)
      {
        selectedPlotterType = StateManager.MachineInfo.PlotterType;
        if (selectedPlotterType == QuanerenPlotterType.Unknown)
        {
          selectedPlotterType = SelectedConnectionInfo.PlotterType;
        }
      }

      return selectedPlotterType;
    }

    public ObservableCollection<MountPointItem> MountPoints
    {
      get { return _mountPointItems; }
    }

    public override string Title
    {
      get { return Quaneren.Plotting.UI.Properties.Resources.DiscoveryWizardFinishNetworkStateTitle; }
    }

    public override bool CanBack
    {
      get { return true; }
    }

    public override bool CanNext
    {
      // There is no later state; the wizard ends through Finish.
      get { return false; }
    }

    public override bool CanFinish
    {
      get { return true; }
    }

    private void Back()
    {
      // The name is recorded only if the user changed it, or if one was already recorded. An
      // untouched name therefore keeps following the connection's own name.
      if (Name != StateManager.SelectedConnectionInfo.Name || !string.IsNullOrEmpty(StateManager.OriginalName))
      {
        StateManager.OriginalName = Name;
      }

      StateManager.SelectedConnectionInfo = SelectedConnectionInfo.With(Name, null, GetSelectedPlotterType());
      StateManager.GoToLastState();
    }

    public override RelayCommand BackCommand
    {
      get { return _backCommand ?? (_backCommand = new RelayCommand(Back)); }
    }

    /// <summary>
    /// Checks in order: an empty list is an error; duplicate names are an error listing each
    /// duplicate; all-zero offsets only warn, and answering Yes lets Finish continue.
    /// </summary>
    private bool ValidateMountPoints(List<MountPoint> mountPoints)
    {
      if (!mountPoints.Any())
      {
        UniformMessageBox.ShowError(StateManager.DiscoveryWindow, Resources.NoMountPointsErrorMessage,
          MessageBoxButton.OK);
        return false;
      }

      // Groups by name and keeps names seen more than once; names A, B, A yield [A].
      var duplicateNames = (from mountPoint in mountPoints
        select mountPoint.Name
        into name
        group name by name
        into nameGroup
        where nameGroup.Count() > 1
        select nameGroup.Key).ToArray();
      if (duplicateNames.Length > 0)
      {
        var duplicateNamesList = string.Join("\n", duplicateNames);
        var errorMessage = string.Format("{0}\n\n{1}", Resources.DuplicateMountPointNamesErrorMessage,
          duplicateNamesList);
        UniformMessageBox.ShowError(StateManager.DiscoveryWindow, errorMessage, MessageBoxButton.OK);
        return false;
      }

      // One non-zero offset is enough to skip the warning.
      if (mountPoints.All(p => p.Offset == Point2d.Zero))
      {
        var result = UniformMessageBox.ShowWarning(StateManager.DiscoveryWindow,
          Resources.MissingOffsetsText,
          MessageBoxButton.YesNo);
        if (result == MessageBoxResult.No)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Compares the given list with StateManager.MountPoints. With no machine info or no stored
    /// list it reports no change, so Finish then sends nothing.
    /// </summary>
    private bool DidAnyMountPointsChange(List<MountPoint> mountPoints)
    {
      if (StateManager.MachineInfo == null ||
          StateManager.MountPoints == null)
      {
        return false;
      }

      // Different counts are a change outright; stored 3 and new 2 return true.
      if (StateManager.MountPoints.Count != mountPoints.Count)
      {
        return true;
      }

      foreach (var mountPoint in mountPoints)
      {
        // Points are matched by type and name together; a missing match or any differing offset
        // counts as a change.
        var testMountPoint = StateManager.MountPoints.FirstOrDefault(
          m => m.MountPointType == mountPoint.MountPointType && m.Name == mountPoint.Name);
        if (testMountPoint == null)
        {
          return true;
        }

        if (!testMountPoint.Offset.Equals(mountPoint.Offset))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Converts the mount points to tool offsets for this machine and runs the send task inside a
    /// modal progress dialog.
    /// </summary>
    private void SendMountPointsToPlotter(List<MountPoint> mountPoints)
    {
      var progressWindow =
        ProgressDialog.Create(StateManager.DiscoveryWindow, Resources.SendingToolOffsetsTitle);
      // A new token source for each send, so a cancel from an earlier send does not carry over.
      progressWindow.ProgressDialog.CancellationToken = new System.Threading.CancellationTokenSource();
      var offsets = Plotter.MountPoints2ToolOffsets(mountPoints, StateManager.MachineInfo);
      var task = SendToolOffsetsTask.SendToolOffsets(
        SelectedConnectionInfo.ChannelInfo,
        offsets,
        StateManager.ControllerSettings,
        progressWindow.ProgressDialog.CancellationToken);
      progressWindow.ShowDialog(task);
      // A cancel is only reported; Finish still goes on to store the mount points and close.
      if (progressWindow.ProgressDialog.CancellationToken.IsCancellationRequested)
      {
        UniformMessageBox.ShowInformation(StateManager.DiscoveryWindow,
          Resources.SendingOfToolOffsetsToPlotterWasCanceled);
      }
    }

    private void Finish()
    {
      var mountPoints = _mountPointItems.Select(mountPointItem => mountPointItem.MakeMountPoint()).ToList();
      if (!ValidateMountPoints(mountPoints))
      {
        return;
      }

      // This must run before StateManager.MountPoints is overwritten below. Otherwise the list
      // would be compared with itself and never sent.
      if (DidAnyMountPointsChange(mountPoints))
      {
        SendMountPointsToPlotter(mountPoints);
      }

      StateManager.MountPoints = mountPoints;
      StateManager.SelectedConnectionInfo = SelectedConnectionInfo.With(Name, null, GetSelectedPlotterType());
      StateManager.SelectedPlotter = PlotterFactory.MakePlotter(mountPoints,
        StateManager.SelectedConnectionInfo, StateManager.MachineInfo, StateManager.ControllerSettings);
      StateManager.DiscoveryWindow.Close();
    }

    private bool HasName()
    {
      return !string.IsNullOrWhiteSpace(Name);
    }

    public override RelayCommand FinishCommand
    {
      get
      {
        // HasName is the can-execute check, so Finish stays disabled while the name is empty or
        // whitespace.
        return _finishCommand ?? (_finishCommand = new RelayCommand(Finish, HasName));
      }
    }

    public ConnectionInfo SelectedConnectionInfo
    {
      get { return StateManager.SelectedConnectionInfo; }
    }

    public Type LastState
    {
      get { return StateManager.LastState; }
    }

    public Type StartState
    {
      get { return StateManager.StartState; }
    }
  }
}
