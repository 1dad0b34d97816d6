/*
 * Describes an operation that adds new pattern sources to the project, for the undo and redo
 * history. The constructor records the patterns and builds the details text once under a "New
 * patterns:" heading.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System.Collections.Generic;
using Quaneren.Core;
using Pattern = Quaneren.Core.Pattern;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class AddPatternSourcesReport : OperationReport
	{
		public AddPatternSourcesReport(IReadOnlyCollection<Pattern> patterns)
		{
			SetItems(patterns);

			Details = PatternReportHelpers.BuildPatternIdentificationList(
					"New patterns:",
					patterns
			);
		}

		public override string Title
		{
			get
			{
				// GetTitle gets both the one-pattern and the many-pattern resource text.
				return GetTitle(Resources.AddPattern, Resources.AddPatterns);
			}
		}

		public override string Description
		{
			get
			{
				return Resources.NewPatternSourcesWereAdded;
			}
		}

		public override string ImageName
		{
			get
			{
				return "Copy";
			}
		}

		/// <summary>
		/// Set only in the constructor, so the list reflects the patterns as they were when the
		/// report was made.
		/// </summary>
		public override string Details { get; }
	}
}
