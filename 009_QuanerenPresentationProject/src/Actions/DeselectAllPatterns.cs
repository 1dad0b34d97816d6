/*
 * Escape clears the pattern selection when the editor is idle. InvertPatternSelectionReport,
 * defined in the same file, describes a selection inversion and rebuilds itself with new details
 * when it is given a pattern sequence.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class DeselectAllPatterns : Action
	{
		public DeselectAllPatterns(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(DeselectAllPatterns);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is None)) return;

			// A non-key event yields null here, which is not true. So only a key event that is
			// already marked handled, or an empty selection, stops the deselect.
			if ((data.EventArgs as KeyEventArgs)?.Handled == true || !Patterns.Selected.Any())
				return;

			this.DeselectAllPatterns();
		}
	}

	public class InvertPatternSelectionReport : OperationReport
	{
		public InvertPatternSelectionReport(IEnumerable<Quaneren.Core.Pattern> patterns) : base(null, null)
		{
			Details = ReportHelpers.BuildPatternIdentificationList("", patterns);
		}

		public override string Title => Resources.InvertPatternSelectionReportTitle;
		public override string Description => Resources.InvertPatternSelectionReportDescription;
		public override string ImageName => "InvertSelection";
		public override string Details { get; }

		/// <summary>
		/// Any details that are not a pattern sequence, null included, return this same report
		/// unchanged.
		/// </summary>
		public override OperationReport WithDetails(object details) => !(details is IEnumerable<Quaneren.Core.Pattern> patterns) ? this : new InvertPatternSelectionReport(patterns);
	}
}
