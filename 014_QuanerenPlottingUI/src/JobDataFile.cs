using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Plotting;
using Quaneren.Plotting.Info;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI {
  /// <summary>
  /// The job summary file ("Generate job summary files"): CollectJobData takes what a job's
  /// JobDataCollectionCallback hands on when it starts running, and WriteJobData, with what its
  /// JobDataCompleteCallback hands on, writes both as one XML file into the folder.
  /// </summary>
  public class JobDataFile {
    private readonly string _folder;
    private readonly string _projectName;
    private PresentationProject _project;
    private IReadOnlyList<KeyValuePair<string, string>> _customData;

    public JobDataFile(string folder, string projectName) {
      _folder = folder;
      _projectName = projectName;
    }

    public void CollectJobData(PresentationProject project, ToolMap toolMap, IReadOnlyList<KeyValuePair<string, string>> customData) {
      _project = project;
      _customData = customData;
    }

    /// <summary>
    /// Returns the file written, or null when no job started running since the last file. A
    /// folder that can't be written throws (IOException, UnauthorizedAccessException,
    /// ArgumentException or NotSupportedException) and no file is written.
    /// </summary>
    public string WriteJobData(
      bool jobStarted,
      bool succeeded,
      TimeSpan tableActive,
      TimeSpan pauseActive,
      TimeSpan eStopActive,
      IReadOnlyList<PlotTimeLineEvent> timeLine,
      Func<UserDataSettings> readMachineUsage
    ) {
      if (_project == null) {
        return null;
      }

      var project = _project;
      _project = null;

      // Null when the machine's usage data can't be read.
      var usage = readMachineUsage();

      // The fault id is only readable through CombineFaultMessages ("PlotterFault: Fault 5 (Drive
      // Fault) message").
      var document = new XDocument(
        new XElement("JobData",
          new XElement("Project", _projectName),
          new XElement("Material", project.CurrentMaterialName),
          new XElement("CustomData", _customData.Select(d => new XElement("Data", new XAttribute("Name", d.Key), d.Value))),
          new XElement("Started", jobStarted),
          new XElement("Succeeded", succeeded),
          new XElement("TableActive", tableActive),
          new XElement("PauseActive", pauseActive),
          new XElement("EStopActive", eStopActive),
          new XElement("TimeLine", timeLine.OrderBy(e => e.Elapsed).Select(e => new XElement("Event",
            new XAttribute("Type", e.Type),
            new XAttribute("Elapsed", e.Elapsed),
            e.Type.IsFault() ? new XAttribute("Fault", PlotTimeLineEvent.CombineFaultMessages(new[] { e })) : null,
            e.Message))),
          usage == null
            ? null
            : new XElement("MachineUsage",
              new XElement("TotalRunTime", usage.TotalRunTime),
              new XElement("LifetimeTotalRunTime", usage.LifetimeTotalRunTime),
              new XElement("NextMaintenanceTime", usage.NextMaintenanceTime),
              new XElement("ConveyAdvanceCount", usage.ConveyAdvanceCount),
              new XElement("ConveyAdvanceDistance", usage.ConveyAdvanceDistance),
              new XElement("AvgVacuumDuringAdvance", usage.AvgVacuumDuringAdvance))));

      Directory.CreateDirectory(_folder);
      var fileName = Path.Combine(_folder,
        $"{(string.IsNullOrEmpty(_projectName) ? "Job" : _projectName)} {DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff", CultureInfo.InvariantCulture)}.xml");
      document.Save(fileName);
      return fileName;
    }
  }
}
