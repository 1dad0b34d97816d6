/*
 * Implements an editing tool that replaces the hovered continuous entity, or every usable entity
 * inside a selection marquee, with Bezier curves fitted at a user tolerance. Hovering and marquee
 * resizing both feed RebuildVisualPreview, which fills GeneratedEntityCache and asks the canvas to
 * draw the result. A left-button mouse profile or Accept runs FitEntities, which commits the
 * replacement. The tolerance and display flags are copied out of the settings object at
 * construction and written back only in Cleanup, so changes made while the tool is active persist
 * only when Cleanup runs.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Reflection;
	using System.ComponentModel;
	using System.Windows;
	using Quaneren.Core.Geometry;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Mathematics;
	using Quaneren.Presentation.Core;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
	using Quaneren.Presentation.Core.Editors;
	using Quaneren.Presentation.Core.Overlays;
	using Quaneren.Presentation.Core.ExtensionMethods;
	using Quaneren.Presentation.Core.Properties;
	using Quaneren.Presentation.Pattern.Actions;
	using Quaneren.Presentation.Pattern.States;
	using Quaneren.Presentation.Pattern.Tools.Selectors;
	using Quaneren.Presentation.Pattern.Parameters;

	[Obfuscation(Exclude = true)]
	public sealed class BezierFitTool : EditingTool
	{
		/// <summary>
		/// Usable continuous entities under the current marquee bounds, replaced on each resize and
		/// set to null once a fit is committed or an abort is handled.
		/// </summary>
		private ReadOnlyCollection<ContinuousEntity> _marqueeEntities;
		private double _tolerance;

		public BezierFitTool(IEditor editor) : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/bezier-fit/", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectAllEntities | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, Int32.MaxValue, SelectionVisibilityFlags.AllExceptSnapPoints)
		{
			// Settings must be loaded before the fields below copy their initial values from it.
			Settings = GetSettings<BezierFitToolSettings>();

			InstallAction(new ResizeSelectionMarquee(Editor, true, false));

			// Unsubscribed in Cleanup, so each constructed tool must have Cleanup called to detach
			// from the shared assistant.
			SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

			// Binds the mouse profile defined in FitEntitiesProfiles to FitEntities.
			ProfileManager.AddProfiles(FitEntitiesProfiles, FitEntities);

			_tolerance = Settings.Tolerance;
			_isShowingPreview = Settings.IsShowingPreview;
			_isShowingOriginal = Settings.IsShowingOriginal;
			_isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
		}

		public override void Cleanup()
		{
			SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

			// Persists the values edited during the session, including a tolerance already clamped
			// by the Tolerance setter.
			Settings.Tolerance = _tolerance;
			Settings.IsShowingPreview = _isShowingPreview;
			Settings.IsShowingOriginal = _isShowingOriginal;
			Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

			base.Cleanup();
		}

		public override String Name => Resources.BezierFitTool;
		public override String Description => Resources.BezierFitToolDescription;
		public override String ImageName => "BezierReplace";
		public BezierFitToolSettings Settings { get; }

		public Double MinimumTolerance => BezierFitToolSettings.MinimumTolerance;
		public Double MaximumTolerance => BezierFitToolSettings.MaximumTolerance;
		public Double ToleranceTickFrequency => BezierFitToolSettings.ToleranceTickFrequency;

		public Double Tolerance
		{
			get => _tolerance;
			set
			{
				// Keep the value in the range of acceptable values
				Set(() => Tolerance, ref _tolerance, Math.Min(Math.Max(value, MinimumTolerance), MaximumTolerance));

				// The rebuilding the preview must be called after the setter because it uses the value of the property
				RebuildVisualPreview();
			}
		}

		public override Visibility IsShowingOriginalVisibility => Visibility.Visible;

		/// <summary>
		/// Accepts only continuous entities whose ends are apart and that are not already Bezier,
		/// arc, circle, ellipse or rectangle shapes. For example, a start at (0,0) and an end at
		/// (0.005,0) lie within the 0.011 circle and are rejected.
		/// </summary>
		public static Boolean IsEntityTypeSupportedCore(Entity entity)
		{
			return entity is ContinuousEntity ce &&
			       !ce.Start.IsWithinCircle(ce.End, 0.011) &&
			       entity is not BezierEntity &&
			       entity is not BezierGroupEntity &&
			       entity is not ArcEntity &&
			       entity is not CircleEntity &&
			       entity is not EllipseEntity &&
			       entity is not RectangleEntity;
		}

		protected override Boolean IsEntityTypeUsable(Entity entity)
		{
			return IsEntityTypeSupportedCore(entity);
		}

		/// <summary>
		/// The filter matches IsEntityTypeUsable, so only entities this tool can fit are detected
		/// as the closest entity.
		/// </summary>
		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
		{
			return new SelectionAssistantConfiguration
			{
				// Keep Assistant in order to keep the cache intact, after the tool goes to inactive
				AssistantMode = SelectionAssistantMode.DetectionOnly,

				EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,

				FilterFunction = IsEntityTypeUsable,

				DetectInteractivePoints = false
			};
		}

		protected override void Viewer_ViewChanged(Object sender, EventArgs e)
		{
			base.Viewer_ViewChanged(sender, e);

			// Rebuild SelectionAssistant cache (Detect calls RebuildEntityCache), because the run on the StateManager_CurrentChanged
			// may happen before the ViewingWindow cache has been updated to the latest state.
			SelectionAssistant.Detect(null);
		}

		protected override void Editor_CurrentStateChanged(Object sender, StateEventArgs e)
		{
			base.Editor_CurrentStateChanged(sender, e);

			// Rebuild SelectionAssistant cache (Detect calls RebuildEntityCache), because the run on the StateManager_CurrentChanged
			// may happen before the ViewingWindow cache has been updated to the latest state.

			if (e.PreviousState is States.Pan)
			{
				SelectionAssistant.Detect(null);
			}
		}

		protected override void SelectionMarquee_Resizing(Object sender, MarqueeResizeEventArgs e)
		{
			// Filters the editable pattern entities by usability before the marquee test, and the
			// result then drives the preview.
			_marqueeEntities = GetEntitiesInMarqueeRect(e.Bounds, EditingSource.EditablePattern.Entities.Where(IsEntityTypeUsable)).OfType<ContinuousEntity>().ToList().AsReadOnly();
			RebuildVisualPreview();
		}

		/// <summary>
		/// Returns null for any other entity type, which GetFittedEntity treats as unfit-able.
		/// </summary>
		private static ContinuousGeometry GetGeometry(Entity entity)
		{
			switch (entity)
			{
				case BezierEntity be: return be.Geometry;
				case BezierGroupEntity bge: return bge.Geometry;
				case PolyEntity pe: return pe.Geometry;
				case SplineEntity se: return se.Geometry;
				default: return null;
			}
		}

		private Entity GetFittedEntity(Entity entity)
		{
			// Lines skip tolerance fitting and go straight through the converter.
			if (entity is LineEntity)
			{
				var fittedEntity = new EntityToBezierConverter().Convert(entity).FirstOrDefault();

				// Exactly four control points means one cubic segment, so it is rebuilt as a
				// single Bezier entity that keeps the group's layers, seam, ids and perimeter
				// flag.
				if (fittedEntity is BezierGroupEntity bge && bge.ControlPoints.Count() == 4)
				{
					// Convert to a single bezier entity
					return new BezierEntity(bge.Layer, bge.SecondaryLayers, new Bezier2d(bge.ControlPoints.ToList().AsReadOnly()),
											bge.Seam, bge.DynamicEntities, bge.ExtensionStyles, bge.Order, bge.PersistentId, bge.PartTemplateId, bge.ExcludeFromPerimeter);
				}

				return fittedEntity;
			}

			var geometry = GetGeometry(entity);

			if (geometry == null)
			{
				return null;
			}

			var curveGroup = geometry as CurveGroup2d;
			var poly = geometry as Poly2d;

			// CurveGroup2d and Poly2d geometry are fitted with the tangent-preserving style at the
			// current tolerance; any other geometry leaves bezierGroup null.
			var bezierGroup = curveGroup != null ? BezierGroup2d.Fit(curveGroup, Bezier2d.BezierFitStyle.TangentPreservingIgnoreInflection, new PositiveDouble(_tolerance)) :
								  poly != null ? BezierGroup2d.Fit(poly, Bezier2d.BezierFitStyle.TangentPreservingIgnoreInflection, new PositiveDouble(_tolerance)) : null;

			if (bezierGroup == null)
			{
				// Falls back to a plain conversion when no fitted group was produced.
				return new EntityToBezierConverter().Convert(entity).FirstOrDefault();
			}

			var ce = (ContinuousEntity) entity;

			// The new group keeps layers, seam and dynamic entities but gets no extension styles
			// and an order of -1.
			return new BezierGroupEntity(ce.Layer, ce.SecondaryLayers, bezierGroup, ce.Seam, ce.DynamicEntities,
										 extensionStyles: null, order: -1);
		}

		protected override void RebuildVisualPreview()
		{
			// Cleared first so a disabled preview or uninitialized tool leaves no stale result for
			// FitEntities to commit.
			GeneratedEntityCache = null;

			if (!IsInitialized) return;

			if (!IsShowingOriginal)
			{
				// Undoes earlier hiding before the current source entities are hidden again below.
				RestoreHiddenEntities();
			}

			if (IsShowingPreview)
			{
				if (!IsShowingOriginal)
				{
					// The hovered entity takes priority over the marquee set, both for hiding and
					// for building the preview.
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
						foreach (var marqueeEntity in _marqueeEntities)
						{
							var visual = GetEntityVisual(marqueeEntity);

							if (visual != null)
							{
								ChangeEntityVisibility(visual, false, false);
							}
						}
					}
				}

				if (SelectionAssistant.ClosestEntity is ContinuousEntity result)
				{
					// A single hovered entity produces a one-element cache.
					GeneratedEntityCache = new[] { GetFittedEntity(result) }.ToReadOnly();
				}
				else if (_marqueeEntities != null)
				{
					GeneratedEntityCache = _marqueeEntities.Select(GetFittedEntity).ToList().AsReadOnly();
				}

				if (GeneratedEntityCache != null)
				{
					Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions));

					return;
				}
			}

			// Reached when the preview is off or there is nothing to fit, so any previous preview
			// is removed.
			Canvas.RequestChanges(new DestroyVisualPreviewParameter());
		}

		private void SelectionAssistant_ClosestEntityChanged(Object sender, EventArgs e)
		{
			// Dynamically update the preview
			RebuildVisualPreview();
		}

		private void FitEntities(ProfileData data)
		{
			// When acceptance is not possible during a marquee drag, the drag is abandoned and the
			// collected set discarded.
			if (!CanAccept())
			{
				if (CurrentState is MarqueeSelecting)
				{
					_marqueeEntities = null;
					SelectionMarquee.Hide();
					Idle();
				}

				return;
			}

			IReadOnlyList<Entity> originalEntities;
			IReadOnlyList<Entity> replaceEntities;

			if (CurrentState is MarqueeSelecting)
			{
				SelectionMarquee.Hide();
				Idle();

				originalEntities = _marqueeEntities.ToReadOnly();
				// The marquee set is fitted at the current tolerance, so the committed entities
				// always correspond one to one with the collected originals.
				replaceEntities = _marqueeEntities.Select(GetFittedEntity).ToReadOnly();
				_marqueeEntities = null;
			}
			else if (SelectionAssistant.ClosestEntity == null)
			{
				// With nothing hovered, CanAccept passed through the kept marquee set.
				originalEntities = _marqueeEntities.ToReadOnly();
				replaceEntities = _marqueeEntities.Select(GetFittedEntity).ToReadOnly();
				_marqueeEntities = null;
			}
			else
			{
				originalEntities = new[] { SelectionAssistant.ClosestEntity }.ToReadOnly();
				// Reuses the previewed result so the committed entity matches what was drawn; the
				// cache is null when the preview is off, so the entity is fitted here instead.
				replaceEntities = GeneratedEntityCache ?? new[] { GetFittedEntity((ContinuousEntity) SelectionAssistant.ClosestEntity) }.ToReadOnly();
			}

			// Nothing is replaced if either list is empty.
			if (!originalEntities.Any() || !replaceEntities.Any()) return;

			var report = new BezierFitToolReport(originalEntities, replaceEntities, _tolerance);
			// IsAutomaticallyClosing is passed as the selection state for the replacement.
			ReplaceEntities(originalEntities, replaceEntities, report, checkDuplicateIds: false, selectionState: IsAutomaticallyClosing);

			// If any Relic Entities were present, re-apply them to the newly fitted entities
			var relicEntities = originalEntities.Where(e => e is not LineEntity).ToList();
			if (relicEntities.Any()) AddRelicEntities(relicEntities);
		}

		public IEnumerable<Profile> FitEntitiesProfiles
		{
			get
			{
				// A single profile on left-button mouse-down.
				yield return new MouseProfile("FitEntities", MouseEvent.MouseDown, System.Windows.Input.MouseButtonState.Pressed, System.Windows.Input.MouseButtonState.Released, System.Windows.Input.MouseButtonState.Released, System.Windows.Input.MouseButton.Left, 2);
			}
		}

		protected override void Accept(ProfileData data = null) => FitEntities(data);

		protected override Boolean CanAccept()
		{
			// && binds tighter than ||, so a hovered entity is accepted only while idle or marquee
			// selecting, whereas a non-empty marquee set is accepted in any state.
			return (IsIdle || CurrentState is MarqueeSelecting) && SelectionAssistant.ClosestEntity != null ||
				   _marqueeEntities != null && _marqueeEntities.Any();
		}

		protected override IEnumerable<Object> GetHelpTextItems()
		{
			// Lists the left-button, Tab and Esc help entries in that order.
			yield return new HelpTextItem("LMB", Pattern.Properties.Resources.BezierFitToolHelpTextForLmb);
			yield return new HelpTextItem("Tab", Pattern.Properties.Resources.FocusPropertiesHelpText);
			yield return new HelpTextItem("Esc", Pattern.Properties.Resources.ActivateSelectorHelpText);
		}
	}
}
