/*
 * Scales the selected patterns by a factor chosen in a dialog and records the change as an
 * operation with a report. ShowDialog puts both this feature and the nest editor into the
 * committing state and builds the scaled, notch-checked copies. It then attaches the
 * state-restoring handlers and hands the old and new patterns to ReplacePatterns.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	/// <summary>
	/// Scaling of patterns.
	/// </summary>
	public class ScalePatterns : Feature
	{
		public ScalePatterns(IEditor editor)
			: base(editor)
		{
		}

		/// <summary>
		/// Shows the dialog for specifying a scaling factor and parameters, then updates the UI and history when Ok is clicked.
		/// </summary>
		public void ShowDialog()
		{
			if (IsBusy || NestEditor.IsBusy) return;

			var result = ScalePatternsDialog.Show(Editor);
			// A cancelled dialog yields null. Zero and negative factors are also rejected, before
			// any state is changed.
			if (result == null || result.Factor <= 0) return;

			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			// The selection is materialised once, so the replacement and the report refer to the
			// same patterns.
			var oldPatterns = Patterns.GetRealOrVirtualSelected().AsReadOnly();
			var newPatterns = oldPatterns
				.Select(p => p.Scale(result.Factor, result.ScaleDynamicEntities, result.ScalePatternLocations, true).RemoveInvalidNotches(true))
				.ToReadOnly();
			var operation = new ScalePatternsReport(oldPatterns, result.Factor);

			// Restore this after the final completion for scaling patterns
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
			NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

			ReplacePatterns(oldPatterns, newPatterns, operation, GeometryResourceGeneration.New);
		}
	}

	public class ScalePatternsReport : OperationReport
	{
		[ExcludeFromCodeCoverage]
		public ScalePatternsReport(IReadOnlyCollection<Pattern> patterns, double scaleFactor)
		{
			SetItems(patterns);
			// The factor is printed with four decimals, so 1.5 appears as "Scale Factor: 1.5000".
			Details = ReportHelpers.BuildPatternIdentificationList($"Scale Factor: {scaleFactor:F4}", patterns);
		}

		public override string Title => GetTitle(Resources.ScalePattern, Resources.ScalePatterns);
		public override string Description => Resources.SelectedPatternsScaled;
		public override string ImageName => "Scale";
		public override string Details { get; }
	}
}
