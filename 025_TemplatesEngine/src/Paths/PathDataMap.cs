using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Extenders;

namespace Templates.Engine.Paths {
  /// <summary>
  /// Immutable pair of the variable name that governs one path segment and its offset.
  /// </summary>
  internal sealed class PathControlData {
    public PathControlData(string variableName,
                           double offset) {
      VariableName = variableName;
      Offset = offset;
    }

    public string VariableName { get; }
    public double Offset { get; }
  }

  /// <summary>
  /// Data structure that associates a pair of end points
  /// of a path with the variable name associated with it
  /// and its offset.
  /// </summary>
  internal sealed class PathDataMap : Dictionary<Guid, Dictionary<Guid, PathControlData>> {
    /// <summary>
    /// Returns the path information related to the
    /// path between the supplied pair of end points.
    /// </summary>
    public PathControlData GetData(Guid startPointId, Guid endPointId) {
      // The outer key is the end point and the inner key is the start point, mirroring how AddData
      // stores entries when reverse is false. A missing pair gives an empty name and zero offset
      // instead of throwing, so callers must read an empty name as no governing control.
      if (!ContainsKey(endPointId) ||
          !this[endPointId].ContainsKey(startPointId)) {
        return new PathControlData(string.Empty, 0);
      }

      return this[endPointId][startPointId];
    }

    /// <summary>
    /// Adds a path extender to the path map.
    /// </summary>
    public void AddData(TwoPointControl pathExtender,
                        bool reverse) {
      // With reverse false, the outer key is the control's end point and the inner key is its
      // start; reverse true swaps them.
      Guid start = reverse ? pathExtender.StartPointId
                           : pathExtender.EndPointId;
      Guid end = reverse ? pathExtender.EndPointId
                         : pathExtender.StartPointId;

      PathControlData data = new PathControlData(pathExtender.VariableName, pathExtender.Offset);

      Dictionary<Guid, PathControlData> startDict;
      if (TryGetValue(start, out startDict)) {
        // A later control for the same pair overwrites the earlier one.
        startDict[end] = data;
      } else {
        Add(start, new Dictionary<Guid, PathControlData> { { end, data } });
      }
    }

    /// <summary>
    /// Merges another path data map into this one.
    /// </summary>
    public void MergeData(PathDataMap otherData) {
      // Existing entries win, and only pairs absent here are added. A missing outer entry is added
      // by reference, so that inner dictionary is then shared with otherData.
      foreach (var d in otherData) {
        Dictionary<Guid, PathControlData> thisDict;
        if (TryGetValue(d.Key, out thisDict)) {
          foreach (KeyValuePair<Guid, PathControlData> kvp in d.Value) {
            if (!thisDict.ContainsKey(kvp.Key)) {
              thisDict.Add(kvp.Key, kvp.Value);
            }
          }
        } else {
          Add(d.Key, d.Value);
        }
      }
    }

    /// <summary>
    /// Makes a path map using the control collection supplied.
    /// </summary>
    /// <param name="controls">The collection of controls.</param>
    /// <param name="reverse">If true, paths are keyed by the start point of each control;
    /// if false, by its end point.</param>
    public static PathDataMap MakePathMap(ControlCollection controls, bool reverse) {
      PathDataMap map = new PathDataMap();

      // Only extenders flagged as path controls are mapped; other two-point controls are ignored.
      var pathExtenders = from e in controls.TwoPointControls.GetExtenders()
                          where e.IsPathControl == true
                          select e;

      foreach (Extender pathExtender in pathExtenders) {
        map.AddData(pathExtender, reverse);
      }

      return map;
    }
  }
}
