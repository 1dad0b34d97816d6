/*
 * Replaces continuous entities with splines fitted within a user-set tolerance. The hovered entity
 * reported by the selection assistant, or the set caught by a resizing marquee, drives
 * RebuildVisualPreview, which may hide the originals and stores converted entities in
 * GeneratedEntityCache. A left mouse down or Accept then runs ConvertEntities, which commits old
 * and new entities through ReplaceEntities with a report that records the tolerance. Tolerance and
 * display options are read from settings at construction and written back in Cleanup, and the
 * converter is rebuilt whenever the tolerance is set.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	[Obfuscation(Exclude = true)]
	public sealed class ConvertToSplineTool : EditingTool
	{
		public ConvertToSplineTool(IEditor editor) :
			base(editor, "https://help.example/docs/pattern-editor/design-tab/replace-tools/spline-replace/", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection, int.MaxValue, SelectionVisibilityFlags.AllExceptSnapPoints)
		{
			// Settings are loaded first because the fields and the converter below are seeded from
			// them.
			Settings = GetSettings<ConvertToSplineToolSettings>();

			InstallAction(new ResizeSelectionMarquee(Editor));
			SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;
			ProfileManager.AddProfiles(ConvertEntitiesProfiles, ConvertEntities);

			_tolerance = Settings.Tolerance;
			_isShowingPreview = Settings.IsShowingPreview;
			_isShowingOriginal = Settings.IsShowingOriginal;
			_isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

			// The initial converter uses the restored tolerance; the Tolerance setter replaces it
			// later.
			_converter = new EntityToSplineConverter(_tolerance);

			// Panel refreshing is disabled only for the deselection, then re-enabled.
			IsRefreshingPanelContentAllowed = false;
			DeselectAllEntities();
			IsRefreshingPanelContentAllowed = true;

			DimUnusableEntityTypes(EntityVisualBuildOptions.DynamicEntities, false);
		}

		/// <summary>
		/// Removes the handler added in the constructor and stores the current tolerance and
		/// display flags in settings before base cleanup, so the next instance starts from them.
		/// </summary>
		public override void Cleanup()
		{
			SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;
			Settings.Tolerance = _tolerance;
			Settings.IsShowingPreview = _isShowingPreview;
			Settings.IsShowingOriginal = _isShowingOriginal;
			Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;
			base.Cleanup();
		}

		public override string Name => Core.Properties.Resources.SplineReplaceTool;

		public override string Description => Core.Properties.Resources.SplineReplaceToolDescription;

		public override string ImageName => "SplineReplace";

		public ConvertToSplineToolSettings Settings { get; }

		public double MinimumTolerance => ConvertToSplineToolSettings.MinimumTolerance;

		public double MaximumTolerance => ConvertToSplineToolSettings.MaximumTolerance;

		public double Tolerance
		{
			get => _tolerance;
			set
			{
				// A value below MinimumTolerance is stored as MinimumTolerance, and one above
				// MaximumTolerance as MaximumTolerance.
				Set(() => Tolerance, ref _tolerance, Math.Min(Math.Max(value, MinimumTolerance), MaximumTolerance));
				// The converter is rebuilt and the preview regenerated even when Set found the
				// value unchanged.
				_converter = new EntityToSplineConverter(_tolerance);
				RebuildVisualPreview();
			}
		}

		public double ToleranceTickFrequency => ConvertToSplineToolSettings.ToleranceTickFrequency;

		public override Visibility IsShowingOriginalVisibility => Visibility.Visible;

		/// <summary>
		/// Existing splines are never usable; other entities are usable only if a converter exists
		/// and accepts them, and the == true comparison turns a null converter into false.
		/// </summary>
		protected override bool IsEntityTypeUsable(Entity entity) => !(entity is SplineEntity) && _converter?.CanConvert(entity) == true;

		/// <summary>
		/// Detection uses the same filter, so hovering only reports convertible entities, and
		/// interactive points are not detected.
		/// </summary>
		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() => new SelectionAssistantConfiguration
		{
			AssistantMode = SelectionAssistantMode.DetectionOnly,
			EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
			FilterFunction = IsEntityTypeUsable,
			DetectInteractivePoints = false
		};

		protected override void Viewer_ViewChanged(object sender, EventArgs e)
		{
			base.Viewer_ViewChanged(sender, e);
			// Detection is rerun after the view changes, so the hovered entity is re-evaluated.
			SelectionAssistant.Detect(null);
		}

		protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
		{
			base.Editor_CurrentStateChanged(sender, e);

			// Detection is also rerun when a pan has just ended.
			if (e.PreviousState is States.Pan)
			{
				SelectionAssistant.Detect(null);
			}
		}

		protected override void SelectionMarquee_Resizing(object sender, MarqueeResizeEventArgs e)
		{
			// Recomputed on every resize from usable pattern entities, keeping only
			// ContinuousEntity, the type the converter takes.
			_marqueeEntities = GetEntitiesInMarqueeRect(e.Bounds, EditingSource.EditablePattern.Entities.Where(IsEntityTypeUsable)).OfType<ContinuousEntity>().ToList().AsReadOnly();
			RebuildVisualPreview();
		}

		/// <summary>
		/// Only the first converter result is kept, so each source maps to at most one entity, or
		/// to null if the converter yields none.
		/// </summary>
		private Entity GetConvertedEntity(ContinuousEntity entity) => _converter.Convert(entity).FirstOrDefault();

		protected override void RebuildVisualPreview()
		{
			// Cleared first, so the early return and the destroy path leave no stale cache.
			GeneratedEntityCache = null;

			if (!IsInitialized)
			{
				return;
			}

			if (!IsShowingOriginal)
			{
				// Entities hidden by an earlier pass are restored before the current targets are
				// hidden again.
				RestoreHiddenEntities(false);
			}

			if (IsShowingPreview)
			{
				if (!IsShowingOriginal)
				{
					// A hovered entity takes priority over the marquee set, both here and when
					// building the cache below.
					if (SelectionAssistant.ClosestEntity is ContinuousEntity entity)
					{
						var visual = GetEntityVisual(entity);
						if (visual != null)
						{
							ChangeEntityVisibility(visual, false, false);
						}
					}
					else if (_marqueeEntities != null)
					{
						foreach (var item in _marqueeEntities)
						{
							var visual = GetEntityVisual(item);
							if (visual != null)
							{
								ChangeEntityVisibility(visual, false, false);
							}
						}
					}
				}

				if (SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity)
				{
					GeneratedEntityCache = new Entity[] { GetConvertedEntity(closestEntity) }.ToReadOnly();
				}
				else if (_marqueeEntities != null)
				{
					GeneratedEntityCache = _marqueeEntities.Select(GetConvertedEntity).ToList().AsReadOnly();
				}

				if (GeneratedEntityCache != null)
				{
					// A preview is built only when a cache was produced; otherwise, including when
					// previews are off, it is destroyed.
					Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions, true));
					return;
				}
			}

			Canvas.RequestChanges(new DestroyVisualPreviewParameter());
		}

		private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
		{
			RebuildVisualPreview();
		}

		private void ConvertEntities(ProfileData data)
		{
			if (!CanAccept())
			{
				// If nothing can be accepted during a marquee drag, the drag is cancelled and the
				// tool returns to idle.
				if (CurrentState is MarqueeSelecting)
				{
					_marqueeEntities = null;
					SelectionMarquee.Hide();
					Idle();
				}

				return;
			}

			ReadOnlyCollection<Entity> oldEntities;
			ReadOnlyCollection<Entity> newEntities;

			if (CurrentState is MarqueeSelecting)
			{
				SelectionMarquee.Hide();
				// The marquee is hidden and the tool made idle before the lists are read;
				// _marqueeEntities is still intact at this point.
				Idle();

				oldEntities = _marqueeEntities.ToReadOnly();
				// The cached preview is reused when it was built from the marquee set, so the
				// committed splines match what was shown.
				newEntities = !(SelectionAssistant.ClosestEntity is ContinuousEntity) && GeneratedEntityCache != null
					? GeneratedEntityCache
					: _marqueeEntities.Select(GetConvertedEntity).ToReadOnly();

				// Cleared after use so a later click with nothing hovered cannot convert the same
				// set again.
				_marqueeEntities = null;
			}
			else if (SelectionAssistant.ClosestEntity == null)
			{
				// With nothing hovered, CanAccept passed through the kept marquee set.
				oldEntities = _marqueeEntities.ToReadOnly();
				newEntities = _marqueeEntities.Select(GetConvertedEntity).ToReadOnly();
				_marqueeEntities = null;
			}
			else
			{
				// The cache, when present, was built by RebuildVisualPreview from this same
				// hovered entity.
				oldEntities = new Entity[] { SelectionAssistant.ClosestEntity }.ToReadOnly();
				newEntities = GeneratedEntityCache ?? new Entity[] { GetConvertedEntity((ContinuousEntity)SelectionAssistant.ClosestEntity) }.ToReadOnly();
			}

			// Nothing is committed when either list is empty.
			if (oldEntities.Any() != true || newEntities.Any() != true)
			{
				return;
			}

			var report = new ConvertToSplineToolReport(oldEntities, newEntities, _tolerance);
			// The originals are replaced in one step described by the report, with
			// IsAutomaticallyClosing passed through.
			ReplaceEntities(oldEntities, newEntities, report, false, IsAutomaticallyClosing);
			AddRelicEntities(oldEntities);
		}

		#region Profiles
		public IEnumerable<Profile> ConvertEntitiesProfiles
		{
			get
			{
				// A left mouse down runs ConvertEntities; the profile name comes from nameof, so
				// it matches the method.
				yield return new MouseProfile(nameof(ConvertEntities), MouseEvent.MouseDown, MouseButton.Left);
			}
		}
		#endregion

		#region ITool
		/// <summary>
		/// Keyboard or other accept requests take the same path as the mouse profile.
		/// </summary>
		protected override void Accept(ProfileData data = null)
		{
			ConvertEntities(data);
		}

		/// <summary>
		/// True while idle or marquee-selecting, and only if an entity is hovered or the marquee
		/// set is non-empty.
		/// </summary>
		protected override bool CanAccept() => (IsIdle || CurrentState is MarqueeSelecting) && (SelectionAssistant.ClosestEntity != null || _marqueeEntities != null && _marqueeEntities.Any());
		#endregion

		protected override IEnumerable<object> GetHelpTextItems()
		{
			yield return new HelpTextItem("LMB", Properties.Resources.ConvertToSplineToolHelpTextForLmb);
			yield return new HelpTextItem("Tab", Pattern.Properties.Resources.FocusPropertiesHelpText);
			yield return new HelpTextItem("Esc", Pattern.Properties.Resources.ActivateSelectorHelpText);
		}

		private EntityToSplineConverter _converter;
		private double _tolerance;

		/// <summary>
		/// Entities in the current or last marquee; null means no marquee set, and it is reset
		/// after each commit or cancelled drag.
		/// </summary>
		private ReadOnlyCollection<ContinuousEntity> _marqueeEntities;
	}
}
