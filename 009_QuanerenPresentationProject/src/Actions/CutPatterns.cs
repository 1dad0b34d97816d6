/*
 * Ctrl+X cuts patterns. The real or virtual selection is copied to the clipboard together with the
 * project definition, then removed with a CutPatternsReport that describes them. The report
 * records the patterns as its items and lists their identification as details.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class CutPatterns : Action
	{
		public CutPatterns(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(CutPatterns);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new ModifierKeyProfile(Id, Key.X, KeyState.Down, false, new Key[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
			}
		}

		public override void Execute(ProfileData data)
		{
			// No cut happens while the editor is busy, and an empty selection also leaves
			// everything unchanged.
			if (IsBusy) return;

			var patterns = Patterns.GetRealOrVirtualSelected();
			if (!patterns.Any()) return;

			// Copying comes before removal, so the clipboard holds the patterns that are about to
			// disappear.
			CopyPatterns.CopyPatternsToClipboard(patterns, ProjectDefinition);
			this.RemovePatterns(patterns, new CutPatternsReport(patterns));
		}
	}

	public class CutPatternsReport : OperationReport
	{
		public CutPatternsReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns) : base(null, null)
		{
			SetItems(patterns);
			Details = ReportHelpers.BuildPatternIdentificationList("", patterns);
		}

		/// <summary>
		/// GetTitle receives both the singular and the plural caption.
		/// </summary>
		public override string Title => GetTitle(Resources.CutPattern, Resources.CutPatterns);
		public override string Description => Resources.PatternsWereCut;
		public override string ImageName => "Cut";

		public override string Details { get; }
	}
}
