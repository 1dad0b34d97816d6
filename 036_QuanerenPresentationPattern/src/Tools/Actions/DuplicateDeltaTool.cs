/*
 * Duplicates the selected entities a chosen number of times, moving each copy by a multiple of an
 * X/Y delta. The constructor loads the delta, copy count and preview and closing flags from stored
 * settings into fields, and Cleanup writes them back. Each change to delta or count rechecks
 * whether Accept is allowed and rebuilds the preview, which caches the generated copies. Accept
 * reuses that cache when it exists, otherwise generates the copies itself, then deselects the
 * originals and adds the copies with a report.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
	[Obfuscation(Exclude = true)]
	public sealed class DuplicateDeltaTool : EditingTool
	{
		/// <summary>
		/// Working values are edited here and copied back to Settings only in Cleanup.
		/// </summary>
		double _deltaX;
		double _deltaY;
		int _copyCount;

		public DuplicateDeltaTool(IEditor editor) : base(editor, "https://docs.example/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-delta",
			EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection,
			int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
		{
			Settings = GetSettings<DuplicateDeltaToolSettings>(true);

			SelectionAssistant.InstallDefaultSelectionActions(this);
			SelectionCenterPoint.IsEnabled = false;

			InstallAction(new CutEntities(editor, false));
			InstallAction(new CopyEntities(editor, false));
			InstallAction(new PasteEntities(editor, false));
			InstallAction(new ClearPseudoClipboard(editor, false));
			InstallAction(new RemoveEntities(editor));
			InstallAction(new BreakAtCorners(editor));
			InstallAction(new FlipEntitiesHorizontal(editor));
			InstallAction(new FlipEntitiesVertical(editor));

			_deltaX = Settings.DeltaX;
			_deltaY = Settings.DeltaY;
			_copyCount = Settings.CopyCount;
			_isShowingPreview = Settings.IsShowingPreview;
			_isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

			RebuildVisualPreview();
		}

		public override void Cleanup()
		{
			// store current settings
			Settings.DeltaX = _deltaX;
			Settings.DeltaY = _deltaY;
			Settings.CopyCount = _copyCount;
			Settings.IsShowingPreview = _isShowingPreview;
			Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

			// call base
			base.Cleanup();
		}

		public override string Name => Quaneren.Presentation.Core.Properties.Resources.DuplicateDeltaTool;
		public override string Description => Quaneren.Presentation.Core.Properties.Resources.DuplicateDeltaToolDescription;
		public override string ImageName => "DuplicateDelta";

		public DuplicateDeltaToolSettings Settings { get; }

		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
		{
			return new SelectionAssistantConfiguration
			{
				AssistantMode = SelectionAssistantMode.DetectionOnly,
				EntityDetectionRange = GetSettings<SelectorToolSettings>(true).EntityDetectionRange,
				DetectInteractivePoints = false,
			};
		}

		public double DeltaX
		{
			get => _deltaX;
			set
			{
				Set(() => DeltaX, ref _deltaX, value);

				// CanAccept depends on the delta, so the accept command must re-query it after
				// every change.
				AcceptCommand.RaiseCanExecuteChanged();
				RebuildVisualPreview();
			}
		}
		public double DeltaY
		{
			get => _deltaY;
			set
			{
				Set(() => DeltaY, ref _deltaY, value);

				AcceptCommand.RaiseCanExecuteChanged();
				RebuildVisualPreview();
			}
		}
		public int CopyCount
		{
			get => _copyCount;
			set
			{
				// A count of zero or less is rejected. Raising PropertyChanged without changing
				// the field tells listeners to re-read the old value.
				if (value <= 0)
				{
					RaisePropertyChanged(() => CopyCount);
					return;
				}

				Set(() => CopyCount, ref _copyCount, value);

				AcceptCommand.RaiseCanExecuteChanged();
				RebuildVisualPreview();
			}
		}

		IEnumerable<Entity> GetDuplicates(Entity entity)
		{
			// Copy i is shifted by i times the delta. For example, delta (5, 2) with count 3 gives
			// offsets (5,2), (10,4) and (15,6). Starting at 1 keeps every copy off the original.
			for(var i = 1; i <= _copyCount; i++)
			{
				var duplicate = entity.Copy();

				var transform = new Transform2d();
				transform.Translate(new Point2d(i * _deltaX, i * _deltaY));
				duplicate.Transform(transform);

				yield return duplicate;
			}
		}
		IEnumerable<Entity> GetDuplicateSelectedEntities()
		{
			// Copies are grouped per source entity, with all copies of one entity before the next.
			return GetSelectedEntities<Entity>().SelectMany(GetDuplicates);
		}
		protected override void RebuildVisualPreview()
		{
			// Clearing the cache first means Accept never reuses copies built for an earlier
			// delta, count or selection when no new preview is built.
			GeneratedEntityCache = null;

			if(!IsInitialized)
				return;

			if (IsShowingPreview && CanAccept())
			{
				GeneratedEntityCache = GetDuplicateSelectedEntities().ToReadOnly();

				Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions));
			}
			else
			{
				Canvas.RequestChanges(new DestroyVisualPreviewParameter());
			}
		}

		protected override void Accept(ProfileData data = null)
		{
			if(!CanAccept())
				return;

			// The preview's copies are reused when present, so the added entities match what was
			// shown.
			var newEntities = GeneratedEntityCache ?? GetDuplicateSelectedEntities().ToReadOnly();

			if(newEntities.Count == 0)
				return;

			// The report is built before DeselectAllEntities because it reads the current
			// selection.
			var report = new DuplicateDeltaToolReport(GetSelectedEntities<Entity>().ToList(), newEntities, _deltaX, _deltaY);

			DeselectAllEntities();

			AddEntities(newEntities, report);
		}
		/// <summary>
		/// The summed absolute delta must reach 0.001. For example, (0.0004, 0.0005) sums to 0.0009
		/// and is refused, so copies cannot stack on their originals.
		/// </summary>
		protected override bool CanAccept() => IsIdle && GetSelectedEntities<Entity>().Any() && Math.Abs(_deltaX) + Math.Abs(_deltaY) >= 1e-3;
		protected override IEnumerable<object> GetHelpTextItems()
		{
			// Help lines pair a key with its resource text: Tab focuses the properties and Esc
			// activates the selector.
			yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
			yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
		}
	}
}
