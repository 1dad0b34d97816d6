/*
 * Copies the selected patterns by a fixed offset. DeltaX and DeltaY start from the saved
 * PatternDuplicateDeltaSettings, and each edit is written back and saved at once. DoCopy passes
 * the selection and a report to the DuplicatePatterns feature, and CanCopy only requires that
 * something is selected.
 */
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.PatternSmith.ProjectEditing.Patterns;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Features;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
	public class PatternDuplicateDelta : DuplicateDelta
	{
		public PatternDuplicateDelta(ProjectDocument document) : base(document)
		{
			var settings = AppSettings.Default.ProjectSettings.GetChildSettings<PatternDuplicateDeltaSettings>();
			_deltaX = settings.DeltaX;
			_deltaY = settings.DeltaY;
		}

		private double _deltaX;

		public override double DeltaX
		{
			get { return _deltaX; }
			set
			{
				Set(() => DeltaX, ref _deltaX, value);
				CopyCommand.RaiseCanExecuteChanged();

				AppSettings.Default.ProjectSettings.GetChildSettings<PatternDuplicateDeltaSettings>().DeltaX = _deltaX;
				AppSettings.Default.Save();
			}
		}

		private double _deltaY;

		public override double DeltaY
		{
			get { return _deltaY; }
			set
			{
				Set(() => DeltaY, ref _deltaY, value);
				CopyCommand.RaiseCanExecuteChanged();

				AppSettings.Default.ProjectSettings.GetChildSettings<PatternDuplicateDeltaSettings>().DeltaY = _deltaY;
				AppSettings.Default.Save();
			}
		}

		protected override void DoCopy()
		{
			var report = new DuplicatePatternsReport(Document.ProjectEditor.Patterns.Selected, _deltaX, _deltaY, false);
			// The offset lambda ignores its pattern argument, so every copy moves by the same
			// (DeltaX, DeltaY); for example, (10, 0) shifts each copy 10 units along X.
			Document.ProjectEditor.GetFeature<DuplicatePatterns>()
				.Duplicate(Document.ProjectEditor.Patterns.Selected, p => new Point2d(_deltaX, _deltaY), new Transform2d(), false, report: report
			);
		}

		protected override bool CanCopy()
		{
			return Document.ProjectEditor.Patterns.Selected.Any();
		}
	}
}
