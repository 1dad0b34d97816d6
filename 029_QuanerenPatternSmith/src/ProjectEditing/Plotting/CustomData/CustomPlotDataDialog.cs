/*
 * Gathers custom plot data values before plotting. The constructor wraps each custom data entry
 * configured in the application settings. ShowDialog skips the window and returns true with an
 * empty list when job data files are disabled or no entries exist. Otherwise it shows the window
 * and, on acceptance, returns name/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Plotting.CustomData;
using Quaneren.Presentation.Core.Actions;
using Quaneren.PatternSmith.Composition;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting.CustomData
{
  public class CustomPlotDataDialog
  {
    private RelayCommand _applyCommand;
    public CustomPlotDataDialog()
    {
      Data = AppSettings.Default.PlottingSettings.CustomData
        .Select(d => new CustomPlotData(d))
        .ToList();
    }

    public IReadOnlyList<CustomPlotData> Data { get; }

    public event EventHandler<CloseWindowEventArgs> CloseRequested;

    public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(Apply, CanApply));

    private void Apply()
    {
      CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
    }

    private bool CanApply()
    {
      // Only required entries are checked, and each must have non-whitespace text. With no
      // required entries, Apply is always enabled.
      return Data
        .Where(d => d.Template.IsRequired)
        .All(d => !string.IsNullOrWhiteSpace(d.Value));
    }

    public static bool ShowDialog(out IReadOnlyList<KeyValuePair<string, string>> data)
    {
      data = new List<KeyValuePair<string, string>>();
      var context = new CustomPlotDataDialog();
      if (!AppSettings.Default.EnableJobDataFiles || !context.Data.Any())
        return true;

      var dialog = new CustomPlotDataWindow { DataContext = context, Owner = ApplicationContainer.MainWindow };
      // A window closed without a dialog result gives null, which counts as cancelled and leaves
      // the returned list empty.
      var result = dialog.ShowDialog() ?? false;
      if (result)
        data = context.Data.Select(d => new KeyValuePair<string, string>(d.Template.Name, d.Value)).ToList();
      return result;
    }
  }
}
