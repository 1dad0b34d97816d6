/*
 * Describes an add-pattern operation for the operation report. Details hold either one pattern's
 * upper-cased ID and quoted name, or an identification list of several patterns. Title,
 * description and image come from fixed resources.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project;
using Quaneren.PatternSmith.Properties;
using System;
using System.Collections.Generic;

namespace Quaneren.PatternSmith.PatternEditing
{
  public class AddPatternReport : OperationReport
  {
    public AddPatternReport(Core.Pattern newPattern)
      : base(null, null)
    {
      Details = $"Add Pattern: {newPattern.PersistentId.ToString().ToUpper()}, \"{newPattern.Name}\"";
    }

    public AddPatternReport(IReadOnlyCollection<Core.Pattern> patterns)
      : base(null, null)
    {
      SetItems(patterns);
      // A null result from the list builder falls back to an empty string, so Details is never
      // null.
      Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, patterns) ?? string.Empty;
    }

    public override string Title => GetTitle(Resources.AddPattern, Resources.AddPatterns);

    public override string Description => Resources.AddPatternsDescription;

    public override string ImageName => "Extraction";

    public override string Details { get; }
  }
}
