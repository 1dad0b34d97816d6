/*
 * Operation report for a fill color change. The old patterns become its items, Details lists the
 * old and new patterns, and the title is chosen by GetTitle from a singular and a plural resource.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
	public class FillColorReport : OperationReport
	{
		public FillColorReport(IReadOnlyCollection<Pattern> oldPatterns, IReadOnlyCollection<Pattern> newPatterns) :
			base(null, null)
		{
			SetItems(oldPatterns);
			// Details is computed once here, so later changes to either collection don't update
			// it.
			Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, oldPatterns, newPatterns);
		}

		public override string Title => GetTitle(PatternSmith.Properties.Resources.ChangePatternFillColors, PatternSmith.Properties.Resources.ChangePatternsFillColors);

		public override string Description => PatternSmith.Properties.Resources.ChangePatternFillColorsDescription;

		public override string ImageName => "ColorWheel";

		public override string Details { get; }
	}
}
