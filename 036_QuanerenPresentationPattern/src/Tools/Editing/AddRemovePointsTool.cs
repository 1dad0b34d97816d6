/*
 * Adds and removes geometry points on continuous entities in the pattern editor. Mouse moves run
 * PreviewGeometryPoint, which looks at the detected entity and point and shows either an add
 * marker with a distance label or a remove marker. A press on a removable point enters
 * ButtonPressed, and a drag past a threshold opens a marquee. The left button release, handled in
 * AddRemoveGeometryPoint, then commits an add, a single remove, a marquee removal or a join of two
 * coincident points. Per-type RemovePoints and AddGeometryPoints overloads compute the new
 * geometry, and their results replace or delete the original entities. On arcs, circles and
 * ellipses a click instead creates a separate point entity, and all settings are copied into
 * fields in the constructor and written back in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Tools;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Elements.Arc;
using Quaneren.Presentation.Pattern.Elements.Bezier;
using Quaneren.Presentation.Pattern.Elements.BezierGroup;
using Quaneren.Presentation.Pattern.Elements.Circle;
using Quaneren.Presentation.Pattern.Elements.Ellipse;
using Quaneren.Presentation.Pattern.Elements.Rectangle;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using GalaSoft.MvvmLight.CommandWpf;
using JetBrains.Annotations;
using SharpDX;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	[Obfuscation(Exclude = true)]
	public sealed class AddRemovePointsTool : EditingTool
	{
		/// <summary>
		/// Removable geometry points inside the marquee, grouped by their entity. The dictionary is
		/// rebuilt from scratch on every marquee resize and read once when the mouse is released.
		/// ResizeMarquee always calls ResizeMarqueeSelection right after setting up the marquee, so
		/// it is assigned whenever the state is MarqueeSelecting.
		/// </summary>
		private Dictionary<Entity, List<GeometryPoint>> _marqueeGeometryPoints;

		/// <summary>
		/// Shared preview elements, created once in the constructor and only moved, shown or hidden
		/// afterwards. The point and remove descriptions can draw many copies at once through
		/// MultipleRenders during a marquee drag.
		/// </summary>
		private readonly RenderDescription _pointRenderDescription;
		private readonly RenderDescription _labelRenderDescription;
		private readonly RenderDescription _removePointRenderDescription;
		private readonly RenderDescription _joinRenderDescription1;
		private readonly RenderDescription _joinRenderDescription2;

		/// <summary>
		/// Lists every preview description in one place, so the canvas registration, the removal in
		/// Cleanup and HideAllPreviews always cover the same five items.
		/// </summary>
		private IEnumerable<RenderDescription> AllPreviewRenderDescriptions
		{
			get
			{
				yield return _pointRenderDescription;
				yield return _labelRenderDescription;
				yield return _removePointRenderDescription;
				yield return _joinRenderDescription1;
				yield return _joinRenderDescription2;
			}
		}

		/// <summary>
		/// Join markers are 1.5 times the geometry point size. ResizeMarqueeSelection uses this
		/// value to space the two join circles apart.
		/// </summary>
		private float JoinPreviewRadius => GeometryPointSize * 1.5f;

		public AddRemovePointsTool(IEditor editor) : base(
			editor,
			"https://help.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/points?section=add-remove",
			EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectAllEntities | EditingToolFlags.DimUnusableEntityTypes,
			int.MaxValue,
			SelectionVisibilityFlags.GeometryPointsExceptHandles)
		{
			// Every settings value is loaded into a backing field here, and Cleanup writes the
			// same fields back. A new setting needs entries in both places, or it will not
			// persist.
			Settings = this.GetSettings<AddRemovePointsToolSettings>(true);

			SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

			// Binds each group of input profiles to its handler. Moves drive the preview, a press
			// arms a removal, a drag with the button held resizes the marquee, and a left release
			// commits.
			ProfileManager.AddProfiles(PreviewGeometryPointProfiles, PreviewGeometryPoint);
			ProfileManager.AddProfiles(RemoveGeometryPointPressedProfiles, RemoveGeometryPointPressed);
			ProfileManager.AddProfiles(ResizeMarqueeProfiles, ResizeMarquee);
			ProfileManager.AddProfiles(AddRemoveGeometryPointProfiles, AddRemoveGeometryPoint);

			InstallAction(new RemoveEntities(editor));
			InstallAction(new BreakAtCorners(editor));
			InstallAction(new FlipEntitiesHorizontal(editor));
			InstallAction(new FlipEntitiesVertical(editor));

			// Offers only the tools whose process type can be used by point entities, sorted by
			// process type. The list is fixed for the lifetime of the tool; SelectedToolItem and
			// RefreshSelectedTool search it.
			AvailableToolItems = EditingSource.ToolCollection.Where(t => ProcessTypeUtilities.GetProcessTypesByEntityType<PointEntity>().Contains(t.ProcessType))
																.OrderBy(t => t.ProcessType)
																.Select(MakeProcessToolItem)
																.ToList()
																.AsReadOnly();

			// The fields are set directly rather than through the properties, so no change
			// notifications or tool refreshes fire while the tool is still being built.
			_overrideInheritingPlottingTool = Settings.OverrideInheritingPlottingTool;
			_selectedTool = Settings.SelectedPointTool;

			// SelectedToolItem is null when the saved tool is not among AvailableToolItems; in
			// that case no item starts checked.
			if(SelectedToolItem != null)
			{
				SelectedToolItem.IsChecked = true;
			}

			_pointLabel = Settings.PointLabel;
			_pointRadius = Settings.PointRadius;
			_pointRotation = Settings.PointRotation;

			_isCombineThinningEnabled = Settings.IsCombineThinningEnabled;
			_combineThinningMaximumError = Settings.CombineThinningMaximumError;

			_isLabelVisible = Settings.IsLabelVisible;

			// The add marker is built once at the origin and moved later by translating its
			// transform to the preview position.
			_pointRenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(Editor, Point2d.Zero, Editor.Brushes.Common[PatternBrush.RemoveIcon], Editor.Brushes.Common[PatternBrush.Background], false);
			_pointRenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint;

			// The text "0.000" is only initial content; UpdatePointLabelPreview replaces it with
			// the measured distance before the label is first shown.
			var textElement = new TextElement(Editor.Canvas, Matrix3x2.Identity, "0.000", Editor.DefaultFontFamily, Editor.DefaultFontSize, Editor.Brushes.Common[PatternBrush.MeasureText], horizontalAlignment : TextElementHorizontalAlignment.Center, verticalAlignment : TextElementVerticalAlignment.Center)
			{
				BackgroundFlags = TextElementBackgroundFlags.Stroked | TextElementBackgroundFlags.Filled,
				BackgroundFillBrush = Editor.Brushes.Common[PatternBrush.Background],
				BackgroundStrokeBrush = Editor.Brushes.Common[PatternBrush.DisplayLine],
				BackgroundPadding = new Vector2(6f, 6f),
				BackgroundRadius = new Vector2((float)CornerRadiusProvider.ControlCornerRadiusValue, (float)CornerRadiusProvider.ControlCornerRadiusValue)
			};

			_labelRenderDescription = new RenderDescription(textElement)
			{
				RenderingGroup = PatternRenderingGroups.GeometryPoints,
				ZOrder = PatternRenderingZOrders.Text,
				AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive,
				IsVisible = false
			};

			// A ring drawn around a point that will be removed. It is moved the same way as the
			// add marker.
			_removePointRenderDescription = GeometryPointBuilder.BuildGeometryPointSelectionEllipse(Editor, Point2d.Zero, editor.Brushes.Common[PatternBrush.RemoveIcon], -1);
			_removePointRenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint;

			// The join preview is two circles of the same size, one outlined and one filled (next
			// element), placed side by side over the shared position of the two points being
			// joined.
			var joinRenderElement1 = new EllipseElement(new SharpDX.Direct2D1.Ellipse(Vector2.Zero, JoinPreviewRadius, JoinPreviewRadius), Matrix3x2.Identity, Editor.Brushes.Common[PatternBrush.RemoveIcon], Editor.Brushes.Common[PatternBrush.Background], BasicElementFlags.None);
			_joinRenderDescription1 = new RenderDescription(joinRenderElement1) { ZOrder = PatternRenderingZOrders.IntersectionPoint, AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive, IsVisible = false };

			var joinRenderElement2 = new EllipseElement(new SharpDX.Direct2D1.Ellipse(Vector2.Zero, JoinPreviewRadius, JoinPreviewRadius), Matrix3x2.Identity, Editor.Brushes.Common[PatternBrush.RemoveIcon], Editor.Brushes.Common[PatternBrush.Background], BasicElementFlags.None, GeometryDrawMethod.Filled);
			_joinRenderDescription2 = new RenderDescription(joinRenderElement2) { ZOrder = PatternRenderingZOrders.IntersectionPoint, AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive, IsVisible = false };

			// Continuous rendering stays on for as long as the tool is active so the previews
			// follow the cursor. Cleanup turns it off again.
			Canvas.AddRenderDescriptions(AllPreviewRenderDescriptions, RenderDescriptionFlags.None);
			Canvas.EnableContinuousRendering(true);
		}

		/// <summary>
		/// Undoes the constructor: detaches the event handler, removes the preview elements, stops
		/// continuous rendering and saves the current field values to Settings before the base
		/// cleanup runs.
		/// </summary>
		public override void Cleanup()
		{
			SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

			SetCursorTip(null);
			Canvas.RemoveRenderDescriptions(AllPreviewRenderDescriptions, true);

			Canvas.EnableContinuousRendering(false);

			Settings.OverrideInheritingPlottingTool = _overrideInheritingPlottingTool;
			Settings.SelectedPointTool = _selectedTool;

			Settings.PointLabel = _pointLabel;
			Settings.PointRadius = _pointRadius;
			Settings.PointRotation = _pointRotation;

			Settings.IsCombineThinningEnabled = _isCombineThinningEnabled;
			Settings.CombineThinningMaximumError = _combineThinningMaximumError;

			Settings.IsLabelVisible = _isLabelVisible;

			base.Cleanup();
		}

		public override string Name => Quaneren.Presentation.Core.Properties.Resources.AddRemovePointsTool;

		public override string Description => Quaneren.Presentation.Core.Properties.Resources.AddRemovePointsToolDescription;

		public override string ImageName => "EditPoints";

		public AddRemovePointsToolSettings Settings { get; }

		/// <summary>
		/// Detection range passed to the selection assistant in GetSelectionAssistantConfiguration.
		/// </summary>
		public double EntityDetectionRange => 100.0;

		/// <summary>
		/// Arc length of the detected entity, or 0 when nothing is detected or the detected entity
		/// is not continuous. It is re-raised whenever the closest entity changes.
		/// </summary>
		public double ClosestDetectedEntityLength => (SelectionAssistant.ClosestEntity as ContinuousEntity)?.GetArcLength() ?? 0.0;

		/// <summary>
		/// True for arcs, circles and ellipses. On these, a click adds a separate PointEntity
		/// instead of inserting a vertex into the curve.
		/// </summary>
		public bool IsClosestDetectedEntityConic => SelectionAssistant.ClosestEntity is ArcEntity || SelectionAssistant.ClosestEntity is CircleEntity || SelectionAssistant.ClosestEntity is EllipseEntity;

		/// <summary>
		/// Used both to dim unusable entity types and as the selection assistant's filter, so only
		/// continuous entities can be detected.
		/// </summary>
		protected override bool IsEntityTypeUsable(Entity entity) => entity is ContinuousEntity;

		/// <summary>
		/// Hides every preview except the ones passed in. The MultipleRenders lists of the point
		/// and remove elements are also cleared unless those elements are excluded, so copies from
		/// a marquee drag do not reappear when a single preview is shown next.
		/// </summary>
		private void HideAllPreviews(params RenderDescription[] excludeDescriptions)
		{
			foreach(var d in AllPreviewRenderDescriptions.Except(excludeDescriptions))
			{
				d.IsVisible = false;
			}

			if(!excludeDescriptions.Contains(_pointRenderDescription))
			{
				_pointRenderDescription.Element.MultipleRenders = null;
			}

			if(!excludeDescriptions.Contains(_removePointRenderDescription))
			{
				_removePointRenderDescription.Element.MultipleRenders = null;
			}
		}

		/// <summary>
		/// The tool sets cursors itself through SetCursor, so cursor changes by the assistant are
		/// turned off. Only GeometryPoint is detected as an interactive point.
		/// </summary>
		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() =>
			new SelectionAssistantConfiguration
			{
				AssistantMode = SelectionAssistantMode.DetectionAndSelection,
				DetectInteractivePoints = true,
				DetectInteractivePointTypes = new[]
				{
					typeof(GeometryPoint)
				},
				EntityDetectionRange = EntityDetectionRange,
				FilterFunction = IsEntityTypeUsable,
				IsCursorChangesAllowed = false
			};

		/// <summary>
		/// A newly detected entity can change both the shown length and the plotting tool inherited
		/// from that entity's layer.
		/// </summary>
		private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => ClosestDetectedEntityLength);
			RefreshSelectedTool();
		}

		/// <summary>
		/// After an edit is committed, any interactive visuals left drawn as selected are cleared
		/// and the preview is rebuilt against the new geometry.
		/// </summary>
		protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			base.Editor_ChangesCompleted(sender, e);

			foreach(var entity in EntityVisuals.SelectedInteractive.ToList())
			{
				EntityVisuals[entity].SetSelectionState(false, SelectionStateRenderOption.Render);
			}

			PreviewGeometryPoint();
		}

		/// <summary>
		/// Panning or zooming moves the canvas under a still cursor, so detection is run again
		/// before the preview is refreshed.
		/// </summary>
		protected override void Viewer_ViewChanged(object sender, EventArgs e)
		{
			SelectionAssistant.Detect(null);
			PreviewGeometryPoint();
		}

		protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
		{
			base.Editor_CurrentStateChanged(sender, e);

			//Need to do another detection if Pan state was returned from.

			if(!(e.PreviousState is States.Pan))
			{
				return;
			}

			// The preview is queued at Background priority, so it runs after the dispatcher has
			// finished its pending work for leaving the Pan state.
			e.IsRemainingInContinuousRendering = true;
			Canvas.Dispatcher.BeginInvoke(new System.Action(() => PreviewGeometryPoint()), DispatcherPriority.Background);
		}

		#region Preview

		/// <summary>
		/// A null point is not removable. The listed properties are the structural handles of each
		/// shape: Bezier ends, curve points of Bezier groups, centers, the circle radius handle,
		/// the ellipse axis handles and the rectangle center. Every other geometry point can be
		/// removed.
		/// </summary>
		private static bool IsGeometryPointRemovable(GeometryPoint geometryPoint)
		{
			if(geometryPoint == null)
			{
				return false;
			}

			switch(geometryPoint.Property)
			{
				case BezierGeometryPointProperty.Start:
				case BezierGeometryPointProperty.End:
				case BezierGroupGeometryPointProperty.Start:
				case BezierGroupGeometryPointProperty.CurvePoint:
				case BezierGroupGeometryPointProperty.End:
				case ArcGeometryPointProperty.Center:
				case CircleGeometryPointProperty.Center:
				case CircleGeometryPointProperty.Radius:
				case EllipseGeometryPointProperty.Center:
				case EllipseGeometryPointProperty.B:
				case EllipseGeometryPointProperty.A:
				case RectangleGeometryPointProperty.Center:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Tells whether a vertex or control point already lies within 0.011 of the position, so
		/// the add preview is not shown on top of it. Lines and any type not listed return false.
		/// </summary>
		private static bool HasExistingGeometryPoint(ContinuousEntity entity, Point2d position)
		{
			switch(entity)
			{
				case LineEntity _:
					return false;

				case PolyEntity polyEntity:
					return polyEntity.Points.Any(p => p.IsWithinCircle(position, 0.011));

				case SplineEntity splineEntity:
					return splineEntity.ControlPoints.Any(p => p.IsWithinCircle(position, 0.011));

				case BezierGroupEntity bezierGroupEntity:
					return bezierGroupEntity.ControlPoints.Any(p => p.IsWithinCircle(position, 0.011));
			}

			return false;
		}

		/// <summary>
		/// Moves the add marker to the curve point under the cursor and shows it. The visibility
		/// flag is only written when it actually changes.
		/// </summary>
		private void UpdatePointPreview(Point2d position)
		{
			if(!(_pointRenderDescription.Element is ShapeElement pointElement))
			{
				return;
			}

			pointElement.Transform = Matrix3x2.Translation(position.ToVector2());

			if(!_pointRenderDescription.IsVisible)
			{
				_pointRenderDescription.IsVisible = true;
			}
		}

		/// <summary>
		/// Shows the notch distance of the position along the detected entity, converted to display
		/// units and followed by the unit label. For example, a native distance of 25.4 in a
		/// converter set to inches would read 1.000 plus the unit label, depending on the format.
		/// The label is pushed out along the curve normal (the tangent rotated by 90 degrees) by
		/// font padding plus point size plus 10, so it does not cover the curve.
		/// </summary>
		private void UpdatePointLabelPreview(Point2d position)
		{
			if(!_isLabelVisible || !(SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity))
			{
				return;
			}

			var labelElement = (TextElement)_labelRenderDescription.Element;
			var notchDistance = Settings.LengthConverter.FromNative(closestEntity.GetNotchDistance(position));
			string notchDistanceString = notchDistance.ToString(LengthUnitsConverter.GetFormat(null));

			// When no tangent can be found, a zero vector is used, so the label is placed with no
			// normal direction.
			var tangentVector = EntityHelpers.GetTangentVector(closestEntity, position) ?? Point2d.Zero;
			var normalVector = tangentVector.Rotate(Math.PI / 2.0);
			float labelPadding = DefaultFontPadding + GeometryPointSize + 10f;

			labelElement.Text = notchDistanceString + " " + EditingSource.SettingsSource.LengthUnitsLabel;
			labelElement.Transform = Matrix3x2.Translation(position.ToVector2());
			labelElement.ViewSpaceDisplacement = TextPlacementHelpers.GetViewSpaceDisplacementVector(labelElement.LayoutRectangle, normalVector, labelPadding);

			if(!_labelRenderDescription.IsVisible)
			{
				_labelRenderDescription.IsVisible = true;
			}
		}

		/// <summary>
		/// Shows the removal marker on the hovered point. A midpoint also gets the add-style marker
		/// under the ring, while other points get only the ring. MultipleRenders is cleared so that
		/// a single copy is drawn.
		/// </summary>
		private void UpdateSingleRemovePointPreview(Point2d position)
		{
			if(!(SelectionAssistant.ClosestInteractivePoint is GeometryPoint gp))
			{
				return;
			}

			if(gp.PointType == GeometryPointType.Midpoint)
			{
				if(!(_pointRenderDescription.Element is ShapeElement midPointElement))
				{
					return;
				}

				if(!(_removePointRenderDescription.Element is ShapeElement removePointElement))
				{
					return;
				}

				midPointElement.Transform = Matrix3x2.Translation(position.ToVector2());
				midPointElement.MultipleRenders = null;
				removePointElement.Transform = Matrix3x2.Translation(position.ToVector2());
				removePointElement.MultipleRenders = null;

				if(!_pointRenderDescription.IsVisible)
				{
					_pointRenderDescription.IsVisible = true;
				}

				if(!_removePointRenderDescription.IsVisible)
				{
					_removePointRenderDescription.IsVisible = true;
				}
			}
			else
			{
				if(!(_removePointRenderDescription.Element is ShapeElement removePointElement))
				{
					return;
				}

				removePointElement.Transform = Matrix3x2.Translation(position.ToVector2());
				removePointElement.MultipleRenders = null;

				if(!_removePointRenderDescription.IsVisible)
				{
					_removePointRenderDescription.IsVisible = true;
				}
			}
		}

		/// <summary>
		/// Checks whether the point lies within 0.0195 of an existing vertex of the detected
		/// entity: line ends, poly points, spline control points, or Bezier group curve starts plus
		/// its end. For any other type it returns false, so the add path is not blocked there.
		/// </summary>
		private bool IsPointWithinMachineTolerance(Point2d point)
		{
			switch(SelectionAssistant.ClosestEntity)
			{
				case LineEntity lineEntity:
					if(point.IsWithinCircle(lineEntity.Start, 0.0195))
					{
						return true;
					}

					if(point.IsWithinCircle(lineEntity.End, 0.0195))
					{
						return true;
					}
					break;

				case PolyEntity polyEntity:
					if(polyEntity.Points.Any(p => p.IsWithinCircle(point, 0.0195)))
					{
						return true;
					}
					break;

				case SplineEntity splineEntity:
					if(splineEntity.ControlPoints.Any(p => p.IsWithinCircle(point, 0.0195)))
					{
						return true;
					}
					break;

				case BezierGroupEntity bezierGroupEntity:
					if(bezierGroupEntity.Geometry.Curves.Select(c => c.Start).Concat(new[] { bezierGroupEntity.End }).Any(p => p.IsWithinCircle(point, 0.0195)))
					{
						return true;
					}
					break;
			}

			return false;
		}

		private void UpdateAddOrRemovePreview()
		{
			if(!(SelectionAssistant.ClosestEntity is ContinuousEntity continuousDetectedEntity))
			{
				return;
			}

			// A hovered removable point takes priority. Otherwise the target is the point on the
			// curve closest to the cursor.
			var closestInteractivePoint = SelectionAssistant.ClosestInteractivePoint as GeometryPoint;
			bool isGeometryPointRemovable = IsGeometryPointRemovable(closestInteractivePoint);

			var position = isGeometryPointRemovable && closestInteractivePoint != null ? closestInteractivePoint.Position : continuousDetectedEntity.ClosestCurvePoint(InputEventManager.TrackedCanvasPoint.ToPoint2d());
			// Too close to an existing vertex to add a new one: all add and remove previews are
			// hidden and the cursor and tip are cleared.
			if(!isGeometryPointRemovable && IsPointWithinMachineTolerance(position))
			{
				_removePointRenderDescription.IsVisible = false;
				_pointRenderDescription.IsVisible = false;
				_labelRenderDescription.IsVisible = false;
				SetCursor(string.Empty);
				SetCursorTip(null);
				return;
			}

			// Adding is offered only away from the entity's start and end (0.001) and away from
			// existing points (0.011). A removable point skips these checks.
			if(isGeometryPointRemovable || (!position.IsWithinCircle(continuousDetectedEntity.Start, 0.001)
						&& !position.IsWithinCircle(continuousDetectedEntity.End, 0.001)
						&& !HasExistingGeometryPoint(continuousDetectedEntity, position)))
			{
				if(isGeometryPointRemovable)
				{
					UpdateSingleRemovePointPreview(position);
				}
				else
				{
					UpdatePointPreview(position);
					UpdatePointLabelPreview(position);
				}

				SetCursor(isGeometryPointRemovable ? NormalGuideTool.RemoveGuideCursorName : NormalGuideTool.AddGuideCursorName);
				// The cursor tip names the point being removed; when adding, no tip is shown.
				SetCursorTip(isGeometryPointRemovable ? closestInteractivePoint : null);
				return;
			}

			// Reached when the position is on the start, the end or an existing point: the add
			// marker stays hidden and only the cursor is reset.
			SetCursor(string.Empty);
		}

		/// <summary>
		/// Runs on every mouse move and after most view or state changes. It does nothing while the
		/// tool is busy, and otherwise clears the previews before rebuilding the one that applies.
		/// </summary>
		private void PreviewGeometryPoint(ProfileData data = null)
		{
			if(IsBusy)
			{
				return;
			}

			HideAllPreviews();
			UpdateAddOrRemovePreview();
		}

		/// <summary>
		/// Mouse moves with the first button released or pressed and the second released, with no
		/// modifier or with one to three modifiers held.
		/// </summary>
		public IEnumerable<Profile> PreviewGeometryPointProfiles
		{
			get
			{
				yield return new MouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
				yield return new MouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);

				yield return new ModifierMouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);

				yield return new ModifierMouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("PreviewGeometryPoint", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		#endregion

		#region Remove GeometryPoint

		/// <summary>
		/// A mouse down only arms a removal: it switches to ButtonPressed, and the removal itself
		/// happens on release in AddRemoveGeometryPoint. Presses when the view lacked keyboard
		/// focus, presses away from a point and presses on a handle are ignored.
		/// </summary>
		private void RemoveGeometryPointPressed(ProfileData data)
		{
			if(IsBusy || !InputEventManager.HadKeyboardFocusOnMouseDown)
			{
				return;
			}

			if(!(SelectionAssistant.ClosestInteractivePoint is GeometryPoint closestInteractivePoint))
			{
				return;
			}

			if(!IsGeometryPointRemovable(closestInteractivePoint))
			{
				return;
			}

			CurrentState = new ButtonPressed(false);
		}

		public IEnumerable<Profile> RemoveGeometryPointPressedProfiles
		{
			get
			{
				yield return new MouseProfile("RemoveGeometryPointPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
			}
		}

		#endregion

		#region Marquee Selection

		/// <summary>
		/// Only these open-path types can be joined end to end by JoinGeometryPoints.
		/// </summary>
		private static bool IsJoinableEntity(Entity entity)
		{
			return entity is LineEntity || entity is PolyEntity || entity is SplineEntity || entity is BezierEntity || entity is BezierGroupEntity;
		}

		/// <summary>
		/// Finds a join: at least two entities must be detected, and the marquee, measured in view
		/// coordinates, must contain exactly two removable points of joinable entities. Those
		/// points must lie within 0.011 of each other and belong to different visuals. Any other
		/// case returns null.
		/// </summary>
		private List<GeometryPoint> GetJoiningGeometryPoints(Rect rect)
		{
			if(SelectionAssistant.DetectedEntities.Count() < 2)
			{
				return null;
			}

			var joiningGeometryPoints = SelectionAssistant.DetectedEntities.Where(e => EntityVisuals.ContainsKey(e) && IsJoinableEntity(e))
									   .SelectMany(e => EntityVisuals[e].GeometryPoints)
									   .Where(p => IsGeometryPointRemovable(p) && rect.Contains(Canvas.Viewer.GetViewPoint(p.Position.ToVector2()).ToPoint()))
									   .ToList();

			if(joiningGeometryPoints.Count != 2)
			{
				return null;
			}

			var first = joiningGeometryPoints[0];
			var second = joiningGeometryPoints[1];

			return first.Position.IsWithinCircle(second.Position, 0.011) && !first.ParentVisual.References(second.ParentVisual) ? joiningGeometryPoints : null;
		}

		/// <summary>
		/// Opens the marquee only after the drag has reached a tracked length of 4 and an entity is
		/// detected, so small jitters during a click do not start a marquee.
		/// </summary>
		private void SetupSelectionMarquee()
		{
			if(InputEventManager.TrackedLength < 4 || SelectionAssistant.ClosestEntity == null)
			{
				return;
			}

			HideAllPreviews();
			SelectionMarquee.Show(InputEventManager.ClickPoint);

			CurrentState = new MarqueeSelecting(InputEventManager.ClickPoint);
			CaptureMouse(Cursors.Cross);
		}

		/// <summary>
		/// Draws one copy of the element per transform, and the first transform doubles as the main
		/// transform. Returns false, leaving the element untouched, when the list is empty or the
		/// element is not a shape.
		/// </summary>
		private static bool SetElementTransforms(RenderDescription renderDescription, List<Matrix3x2> transforms)
		{
			if(!transforms.Any() || !(renderDescription.Element is ShapeElement element))
			{
				return false;
			}

			element.Transform = transforms.First();
			element.MultipleRenders = transforms;

			if(!renderDescription.IsVisible)
			{
				renderDescription.IsVisible = true;
			}

			return true;
		}

		/// <summary>
		/// Recomputes the marquee contents on each move. A join takes precedence: if two coincident
		/// points are boxed, only the join preview is shown and those two points are stored.
		/// Otherwise every removable point inside the box is collected per detected entity and
		/// marked by the point and remove elements.
		/// </summary>
		private void ResizeMarqueeSelection()
		{
			if(!(CurrentState is MarqueeSelecting marqueeSelecting))
			{
				return;
			}

			var selectionRect = SelectionMarquee.Resize(marqueeSelecting.ClickPoint, InputEventManager.TrackedPoint);
			_marqueeGeometryPoints = new Dictionary<Entity, List<GeometryPoint>>();

			var joiningGeometryPoints = GetJoiningGeometryPoints(selectionRect);
			if(joiningGeometryPoints != null && joiningGeometryPoints.Count == 2)
			{
				HideAllPreviews(_joinRenderDescription1, _joinRenderDescription2);

				var position = joiningGeometryPoints[0].Position.ToVector2();
				// The offset is divided by the view scale, so the two circles stay the same screen
				// distance apart at every zoom. For example, a radius of 9 at scale 3 moves each
				// circle 1.5 canvas units from the shared point.
				float previewOffset = JoinPreviewRadius / 2.0f / (float)Canvas.Viewer.ScaleFactor;

				var join1 = (ShapeElement)_joinRenderDescription1.Element;
				var join2 = (ShapeElement)_joinRenderDescription2.Element;

				join1.Transform = Matrix3x2.Translation(position + new Vector2(-previewOffset, 0));
				join2.Transform = Matrix3x2.Translation(position + new Vector2(previewOffset, 0));

				if(!_joinRenderDescription1.IsVisible)
				{
					_joinRenderDescription1.IsVisible = true;
				}

				if(!_joinRenderDescription2.IsVisible)
				{
					_joinRenderDescription2.IsVisible = true;
				}

				_marqueeGeometryPoints.Add(joiningGeometryPoints[0].ParentVisual.Entity, new List<GeometryPoint>{joiningGeometryPoints[0]});
				_marqueeGeometryPoints.Add(joiningGeometryPoints[1].ParentVisual.Entity, new List<GeometryPoint>{joiningGeometryPoints[1]});

				SetCursor(string.Empty);
				return;
			}

			// The cursor ends as the remove cursor even when nothing is detected.
			if(SelectionAssistant.DetectedEntities.Any())
			{
				foreach(var detectedEntity in SelectionAssistant.DetectedEntities)
				{
					var detectedGps = EntityVisuals[detectedEntity].GeometryPoints
											.Where(p => IsGeometryPointRemovable(p) && selectionRect.Contains(Canvas.Viewer.GetViewPoint(p.Position.ToVector2()).ToPoint()))
											.ToList();

					if(detectedGps.Any())
					{
						_marqueeGeometryPoints.Add(detectedEntity, detectedGps);
					}
				}

				// One translation per collected point. A box holding three points of one entity
				// and two of another yields five copies of each marker.
				var transforms = _marqueeGeometryPoints.SelectMany(p => p.Value.Select(g => Matrix3x2.Translation(g.Position.ToVector2()))).ToList();

				if(!transforms.Any())
				{
					HideAllPreviews();
				}
				else
				{
					var point = SetElementTransforms(_pointRenderDescription, transforms) ? _pointRenderDescription : null;
					var removePoint = SetElementTransforms(_removePointRenderDescription, transforms) ? _removePointRenderDescription : null;

					HideAllPreviews(point, removePoint);
				}
			}

			SetCursor(NormalGuideTool.RemoveGuideCursorName);
		}

		/// <summary>
		/// From None, the first qualifying drag opens the marquee and sizes it at once; later moves
		/// only resize. Other states ignore the drag.
		/// </summary>
		private void ResizeMarquee(ProfileData data)
		{
			switch(CurrentState)
			{
				case None _:
					SetupSelectionMarquee();
					ResizeMarqueeSelection();
					break;

				case MarqueeSelecting _:
					ResizeMarqueeSelection();
					break;
			}
		}

		/// <summary>
		/// Unlike the preview profiles, the marquee accepts only the left and right Ctrl, Shift and
		/// Alt keys as modifiers.
		/// </summary>
		public IEnumerable<Profile> ResizeMarqueeProfiles
		{
			get
			{
				yield return new MouseProfile("ResizeMarquee", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);

				var modifiers = new[]
				{
					Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightCtrl, Key.RightShift, Key.RightAlt
				};

				yield return new ModifierMouseProfile("ResizeMarquee", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, modifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile("ResizeMarquee", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, modifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("ResizeMarquee", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, modifiers, ModifierKeyState.Three);
			}
		}

		protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			base.View_GotKeyboardFocus(sender, e);

			PreviewGeometryPoint();
		}

		#endregion

		#region Accept

		#region Remove

		#region Core

		/// <summary>
		/// Keeps the visual's geometry points not being removed, in order. Fewer than two points
		/// yields nothing. Two points that lie within 0.011 of each other trigger a warning and
		/// yield nothing. Two separate points yield a line that keeps the persistent id. A closed
		/// poly has its first point appended again to close the loop, so removing one vertex of a
		/// closed square gives a closed triangle.
		/// </summary>
		private IEnumerable<Entity> RemovePoints(PolyEntity entity, IEnumerable<GeometryPoint> geometryPoints)
		{
			var points = EntityVisuals[entity].GeometryPoints.Except(geometryPoints).Select(p => p.Position).ToList();
			if(points.Count < 2)
			{
				yield break;
			}

			if(points.Count == 2)
			{
				if(points[0].IsWithinCircle(points[1], 0.011))
				{
					UniformMessageBox.ShowWarning(EditingSource.EditorWindow, Resources.TwoPointZeroLengthEntityWarning);
					yield break;
				}
			}

			if(points.Count == 2)
			{
				yield return new LineEntity(entity.Layer, entity.SecondaryLayers, points[0], points[1], entity.Seam, entity.DynamicEntities, null, -1, entity.PersistentId);
				yield break;
			}

			if(entity.IsClosed)
			{
				points = points.Concat(new[]
				{
					points.First()
				}).ToList();
			}

			yield return entity.With(null, null, new Poly2d(points), null, null, null, null, null);
		}

		/// <summary>
		/// Removing two or more arc points yields nothing. A midpoint splits the arc at parameter
		/// 0.5. Removing the start or end keeps one half of the sweep. For example, start 0 and
		/// sweep 90 degrees: removing Start gives 45 to 90, removing End gives 0 to 45. When half
		/// the sweep is under 1 degree, nothing is yielded.
		/// </summary>
		private static IEnumerable<Entity> RemovePoints(ArcEntity entity, IEnumerable<GeometryPoint> geometryPoints)
		{
			var parameters = geometryPoints.ToList();
			if(parameters.Count >= 2)
			{
				yield break;
			}

			if(parameters.Count == 1)
			{
				if(parameters[0].Property.Equals(ArcGeometryPointProperty.Midpoint))
				{
					foreach(var result in entity.Split(new[] { 0.5 }, 0.001).Result)
					{
						yield return result;
					}

					yield break;
				}

				var point = parameters[0];

				var center = entity.Center;
				var radius = entity.Radius;
				var startAngle = entity.StartAngle;
				var sweepAngle = entity.SweepAngle / 2.0;

				if(Math.Abs(sweepAngle.ToDegrees()) < 1.0)
				{
					yield break;
				}

				switch(point.Property)
				{
					case ArcGeometryPointProperty.Start:
						yield return entity.With(null, null, new Arc2d(center, radius, startAngle + sweepAngle, sweepAngle, false), null, null, null, null, null);
						yield break;

					case ArcGeometryPointProperty.End:
						yield return entity.With(null, null, new Arc2d(center, radius, startAngle, sweepAngle, false), null, null, null, null, null);
						yield break;
				}
			}
		}

		/// <summary>
		/// Spline points are the remaining geometry points. A closed spline with more than two left
		/// gets its first point appended, so a closed spline keeps its loop. With three points
		/// where any two are within 0.011, exact duplicates are dropped. The final count then
		/// chooses the result: 2 becomes a line, 3 becomes a poly, and more stays a spline.
		/// </summary>
		private IEnumerable<Entity> RemovePoints(SplineEntity entity, IEnumerable<GeometryPoint> geometryPoints)
		{
			var points = EntityVisuals[entity].GeometryPoints.Except(geometryPoints).Select(p => p.Position).ToList();
			if(points.Count < 2)
			{
				yield break;
			}

			if(entity.IsClosed && points.Count > 2)
			{
				points.Add(points[0]);
			}

			if(points.Count == 2)
			{
				if(points[0].IsWithinCircle(points[1], 0.011))
				{
					UniformMessageBox.ShowWarning(EditingSource.EditorWindow, Resources.TwoPointZeroLengthEntityWarning);
					yield break;
				}
			}

			if(points.Count == 3)
			{
				if(points[0].IsWithinCircle(points[1], 0.011) ||
					points[0].IsWithinCircle(points[2], 0.011) ||
					points[1].IsWithinCircle(points[2], 0.011))
				{
					points = points.Distinct().ToList();
				}
			}

			switch(points.Count)
			{
				case 2:
					yield return new LineEntity(entity.Layer, entity.SecondaryLayers, points[0], points[1], entity.Seam, entity.DynamicEntities, null, -1, entity.PersistentId);
					break;
				case 3:
					yield return new PolyEntity(entity.Layer, entity.SecondaryLayers, points, entity.Seam, entity.DynamicEntities, null, -1, entity.PersistentId);
					break;
				default:
					//More than 3 points: continue on.
					yield return entity.With(null, null, new Spline2d(points, entity.IsClosed), null, null, null, null, null);
					break;
			}
		}

		/// <summary>
		/// Removing two points yields nothing. Otherwise the positions of the remaining geometry
		/// points become a poly that replaces the curve.
		/// </summary>
		private IEnumerable<Entity> RemovePoints(BezierEntity entity, IEnumerable<GeometryPoint> geometryPoints)
		{
			var parameters = geometryPoints.ToList();
			if(parameters.Count == 2)
			{
				yield break;
			}

			var points = EntityVisuals[entity].GeometryPoints.Except(parameters).Select(p => p.Position).ToList();
			yield return new PolyEntity(entity.Layer, entity.SecondaryLayers, points, entity.Seam, entity.DynamicEntities, null, -1, entity.PersistentId);
		}

		/// <summary>
		/// The group's curve points are filtered by the removed positions. The count of what
		/// remains chooses the result: none yields nothing, 1 yields a poly of the first three
		/// control points, 4 yields a single Bezier, and any other count yields a new group.
		/// </summary>
		private static IEnumerable<Entity> RemovePoints(BezierGroupEntity entity, IEnumerable<GeometryPoint> geometryPoints)
		{
			var points = entity.Geometry.FilterCurvePoints(geometryPoints.Select(p => p.Position)).ToList();

			switch(points.Count)
			{
				case 0:
					yield break;

				case 1:
					yield return new PolyEntity(entity.Layer, entity.SecondaryLayers, entity.Geometry.ControlPoints.Take(3), entity.Seam, entity.DynamicEntities, null, -1, entity.PersistentId);
					break;

				case 4:
					yield return new BezierEntity(entity.Layer, entity.SecondaryLayers, points, entity.Seam, entity.DynamicEntities, null, -1, entity.PersistentId);
					break;

				default:
					yield return entity.WithGeometry(new BezierGroup2d(points));
					break;
			}
		}

		/// <summary>
		/// Removing two corners yields nothing. Only corners 0 and 2 are matched, within 0.011. The
		/// other three corners become an open poly that starts after the removed one, so removing
		/// corner 0 gives 1, 2, 3 and removing corner 2 gives 3, 0, 1.
		/// </summary>
		private static IEnumerable<Entity> RemovePoints(RectangleEntity entity, IEnumerable<GeometryPoint> geometryPoints)
		{
			var points = geometryPoints.Select(p => p.Position).ToList();
			if(points.Count == 2)
			{
				yield break;
			}

			// Distinct drops the repeated closing point of the rectangle's poly form, leaving four
			// corners.
			var rectanglePoints = entity.AsPoly.Points.Distinct().ToList();
			var resultPoints = new List<Point2d>();

			if(points[0].IsWithinCircle(rectanglePoints[0], 0.011))
			{
				resultPoints.Add(rectanglePoints[1]);
				resultPoints.Add(rectanglePoints[2]);
				resultPoints.Add(rectanglePoints[3]);
			}
			else if(points[0].IsWithinCircle(rectanglePoints[2], 0.011))
			{
				resultPoints.Add(rectanglePoints[3]);
				resultPoints.Add(rectanglePoints[0]);
				resultPoints.Add(rectanglePoints[1]);
			}

			yield return new PolyEntity(entity.Layer, entity.SecondaryLayers, resultPoints, entity.Seam, entity.DynamicEntities, null, -1, entity.PersistentId);
		}

		/// <summary>
		/// Chooses the per-type removal. The flag tells callers whether the type is handled, so
		/// that an empty or null result means the original entity is deleted. A line always ends up
		/// deleted, and an unhandled type is left alone.
		/// </summary>
		private (IEnumerable<Entity> entities, bool removed) RemovePoints(Entity entity, IEnumerable<GeometryPoint> geometryPoints)
		{
			switch(entity)
			{
				case LineEntity _:
					return (null, true);

				case PolyEntity polyEntity:
					return (RemovePoints(polyEntity, geometryPoints), true);

				case ArcEntity arcEntity:
					return (RemovePoints(arcEntity, geometryPoints), true);

				case SplineEntity splineEntity:
					return (RemovePoints(splineEntity, geometryPoints), true);

				case BezierEntity bezierEntity:
					return (RemovePoints(bezierEntity, geometryPoints), true);

				case BezierGroupEntity bezierGroupEntity:
					return (RemovePoints(bezierGroupEntity, geometryPoints), true);

				case RectangleEntity rectangleEntity:
					return (RemovePoints(rectangleEntity, geometryPoints), true);

				default:
					return (null, false);
			}
		}

		#endregion

		/// <summary>
		/// Works on the entity under the cursor. The points are materialized once, because the list
		/// is passed to both the removal and the report.
		/// </summary>
		private void RemoveGeometryPoints(IEnumerable<GeometryPoint> geometryPoints)
		{
			var originalEntity = SelectionAssistant.ClosestEntity;
			var gpList = geometryPoints as IList<GeometryPoint> ?? geometryPoints.ToList();
			var resultEntity = RemovePoints(originalEntity, gpList);

			// An empty result from a handled type deletes the entity, and the report lists it as
			// the only original.
			if(resultEntity.entities == null || !resultEntity.entities.Any())
			{
				if(resultEntity.removed)
				{
					RemoveEntities(new[]
					{
						originalEntity
					}, new AddRemovePointsToolReport(new[]
					{
						originalEntity
					}));
					return;
				}
			}

			if(resultEntity.entities != null && resultEntity.entities.Any())
			{
				var originalEntities = new[]
				{
					originalEntity
				}.ToReadOnly();
				var entities = resultEntity.entities.ToReadOnly();
				var report = new AddRemovePointsToolReport(originalEntities, entities, gpList);
				ReplaceEntities(originalEntities, entities, report);
			}
		}

		/// <summary>
		/// Applies the marquee removal to each entity. Entities whose result is empty are gathered
		/// for deletion, and the others are collected with their replacements.
		/// </summary>
		private void RemoveGeometryPoints(Dictionary<Entity, List<GeometryPoint>> geometryPoints)
		{
			var resultEntities = new Dictionary<Entity, List<Entity>>();
			var removedOriginalEntities = new List<Entity>();

			foreach(var entry in geometryPoints)
			{
				var resultEntity = RemovePoints(entry.Key, entry.Value);
				if(resultEntity.entities == null || !resultEntity.entities.Any())
				{
					if(resultEntity.removed)
					{
						removedOriginalEntities.Add(entry.Key);
					}

					continue;
				}

				resultEntities.Add(entry.Key, resultEntity.entities.ToList());
			}

			// When every entity is deleted and none is replaced, a plain removal is committed
			// instead of a replacement.
			if(removedOriginalEntities.Any() && !resultEntities.Any())
			{
				RemoveEntities(removedOriginalEntities, new AddRemovePointsToolReport(removedOriginalEntities.ToArray()));
				return;
			}

			if(!resultEntities.Any())
			{
				return;
			}

			// Deleted originals are added to the originals of the replacement, so deletions and
			// replacements are committed as one change.
			var originalEntities = resultEntities.Keys.Concat(removedOriginalEntities).ToList().AsReadOnly();
			var resultingEntities = resultEntities.Values.SelectMany(l => l).ToList().AsReadOnly();

			var report = new AddRemovePointsToolReport(originalEntities, resultingEntities, geometryPoints.Values.SelectMany(l => l));
			ReplaceEntities(originalEntities, resultingEntities, report);
		}

		#endregion

		#region Add

		#region Core

		/// <summary>
		/// Turns a line into an open poly: the start, then the new points in the given order, then
		/// the end. For example, (0,0)-(10,0) plus (4,0) gives a three-point poly. An empty list
		/// returns null.
		/// </summary>
		private static Entity AddGeometryPoints(LineEntity entity, IEnumerable<Point2d> points)
		{
			var list = points as IList<Point2d> ?? points.ToList();
			return !list.Any() ? null : new PolyEntity(entity.Layer, entity.SecondaryLayers, new Poly2d(new[]
			{
				entity.A
			}.Concat(list).Concat(new[]
			{
				entity.B
			}), false), entity.Seam, entity.DynamicEntities, entity.ExtensionStyles, entity.Order, entity.PersistentId);
		}

		/// <summary>
		/// Works on a clone. Points within 0.011 of an existing vertex are skipped, and each
		/// remaining point is inserted right after the segment closest to it. For example, closest
		/// segment 2, from vertex 2 to vertex 3, puts the point at index 3.
		/// </summary>
		private static Entity AddGeometryPoints(PolyEntity entity, IEnumerable<Point2d> points)
		{
			var list = points as IList<Point2d> ?? points.ToList();
			if(!list.Any())
			{
				return null;
			}

			var newPoly = entity.Geometry.Clone();

			foreach(var point in list.ExceptWithTolerance(entity.Points as ICollection<Point2d> ?? entity.Points.ToList(), (p1, p2) => p1.IsWithinCircle(p2, 0.011)))
			{
				int closestSegment = newPoly.ClosestSegment(point);
				newPoly.Insert(closestSegment + 1, point);
			}

			return entity.With(null, null, newPoly, null, null, null, null, null);
		}

		/// <summary>
		/// Inserts into the control polygon the same way as for polys, then builds a new spline
		/// from it that keeps the original closed flag.
		/// </summary>
		private static Entity AddGeometryPoints(SplineEntity entity, IEnumerable<Point2d> points)
		{
			var list = points as IList<Point2d> ?? points.ToList();
			if(!list.Any())
			{
				return null;
			}

			var newPoly = new Poly2d(entity.ControlPoints, false);

			foreach(var point in list.ExceptWithTolerance(entity.ControlPoints as ICollection<Point2d> ?? entity.ControlPoints.ToList(), (p1, p2) => p1.IsWithinCircle(p2, 0.011)))
			{
				int closestSegment = newPoly.ClosestSegment(point);
				newPoly.Insert(closestSegment + 1, point);
			}

			return entity.With(null, null, new Spline2d(newPoly.Points, entity.IsClosed), null, null, null, null, null);
		}

		/// <summary>
		/// Each point is added as a curve point on the closest curve, in list order, and the curve
		/// becomes a Bezier group. Unlike the poly and group overloads, no near-duplicate filtering
		/// is done here.
		/// </summary>
		private static Entity AddGeometryPoints(BezierEntity entity, IEnumerable<Point2d> points)
		{
			var list = points as IList<Point2d> ?? points.ToList();
			if(!list.Any())
			{
				return null;
			}

			var bg = new BezierGroup2d(entity.Geometry).WithClosestCurvePoint(list[0]);
			if(list.Count > 1)
			{
				bg = list.Skip(1).Aggregate(bg, (current, point) => current.WithClosestCurvePoint(point));
			}

			return new BezierGroupEntity(entity.Layer, entity.SecondaryLayers, bg, entity.Seam, entity.DynamicEntities, entity.ExtensionStyles, entity.Order, entity.PersistentId);
		}

		/// <summary>
		/// Points near existing control points are dropped first. If none are left, the result is
		/// null and the caller makes no change.
		/// </summary>
		private static Entity AddGeometryPoints(BezierGroupEntity entity, IEnumerable<Point2d> points)
		{
			var list = points.ExceptWithTolerance(entity.ControlPoints as ICollection<Point2d> ?? entity.ControlPoints.ToList(), (p1, p2) => p1.IsWithinCircle(p2, 0.011)).ToList();
			if(!list.Any())
			{
				return null;
			}

			var bg = new BezierGroup2d(entity.Geometry).WithClosestCurvePoint(list[0]);
			if(list.Count > 1)
			{
				bg = list.Skip(1).Aggregate(bg, (current, point) => current.WithClosestCurvePoint(point));
			}

			return entity.With(null, null, bg, null, null, null, null, null);
		}

		/// <summary>
		/// Works on the rectangle's poly form, so the result is a PolyEntity and no longer a
		/// rectangle.
		/// </summary>
		private static Entity AddGeometryPoints(RectangleEntity entity, IEnumerable<Point2d> points)
		{
			return AddGeometryPoints(entity.AsPoly, points);
		}

		/// <summary>
		/// Dispatches by runtime type. Arcs, circles, ellipses and any other type get null, which
		/// callers treat as no change.
		/// </summary>
		public static Entity AddGeometryPoints(ContinuousEntity entity, IEnumerable<Point2d> points)
		{
			switch(entity)
			{
				case LineEntity lineEntity:
					return AddGeometryPoints(lineEntity, points);

				case PolyEntity polyEntity:
					return AddGeometryPoints(polyEntity, points);

				case SplineEntity splineEntity:
					return AddGeometryPoints(splineEntity, points);

				case BezierEntity bezierEntity:
					return AddGeometryPoints(bezierEntity, points);

				case BezierGroupEntity bezierGroupEntity:
					return AddGeometryPoints(bezierGroupEntity, points);

				case RectangleEntity rectangleEntity:
					return AddGeometryPoints(rectangleEntity, points);
			}

			return null;
		}

		#endregion

		/// <summary>
		/// Creates a standalone point entity at the clicked curve position. It goes on the layer
		/// mapped to the selected tool, takes the reference entity's secondary layers, and uses the
		/// current rotation, radius and label settings.
		/// </summary>
		private void AddPointEntity(Entity referenceEntity, Point2d point)
		{
			var entity = new PointEntity(EditingSource.ToolMap.GetLayer(_selectedTool), referenceEntity.SecondaryLayers, point, PointRotation, new NonnegativeDouble(PointRadius), PointLabel, persistentId: null);
			var report = new AddRemovePointsToolReport(referenceEntity, entity);
			AddEntity(entity, report);
		}

		/// <summary>
		/// Merges the two entities that own the joined points. The grouped path result, of which
		/// only the first path is taken, orders them, and they are combined within the spline
		/// tolerance. When thinning is on, the combined entity is thinned, and the unthinned one is
		/// kept if thinning returns null. The join markers are hidden after the replacement.
		/// </summary>
		private void JoinGeometryPoints(List<GeometryPoint> geometryPoints)
		{
			var entitiesToCombine = new EntityCollection(geometryPoints.Select(p => p.ParentVisual.Entity));

			var combinatioResults = entitiesToCombine.GetGroupedEntities(PerimeterOptions.OnlyContinuous, DirectionConstraint.None, CycleGroups.Continuous);
			var resultingEntities = combinatioResults.PathsResult.First().ToArray();

			var combinedEntity = CombineEntitiesTool.Combine(resultingEntities, ConvertToSplineToolSettings.MaximumTolerance);

			if(IsCombineThinningEnabled)
			{
				combinedEntity = ThinEntityTool.GetThinnedEntity(combinedEntity, CombineThinningMaximumError) ?? combinedEntity;
			}

			var originalEntities = entitiesToCombine.ToReadOnly();
			var entities = combinedEntity.Yield().ToReadOnly();
			var report = new AddRemovePointsToolReport(resultingEntities, combinedEntity, geometryPoints);
			ReplaceEntities(originalEntities, entities, report);

			_joinRenderDescription1.IsVisible = false;
			_joinRenderDescription2.IsVisible = false;
		}

		/// <summary>
		/// On release, capture is dropped and the state returns to idle before the final box is
		/// read. A join is tried first, then a removal of the collected points; if there is
		/// neither, the preview is refreshed.
		/// </summary>
		private void RemoveGeometryPointsWithMarqueeSelection()
		{
			if(!(CurrentState is MarqueeSelecting marqueeSelecting))
			{
				return;
			}

			ReleaseMouseCapture();
			Idle();

			var selectionRect = SelectionMarquee.SelectAndHide(marqueeSelecting.ClickPoint, InputEventManager.ReleasePoint);
			var joiningGeometryPoints = GetJoiningGeometryPoints(selectionRect);

			if(joiningGeometryPoints != null)
			{
				JoinGeometryPoints(joiningGeometryPoints);
				return;
			}

			if(_marqueeGeometryPoints.Any())
			{
				RemoveGeometryPoints(_marqueeGeometryPoints);
				return;
			}

			PreviewGeometryPoint();
		}

		/// <summary>
		/// Used after a press that started on a removable point. It removes the point still under
		/// the cursor at release, and falls back to a preview refresh if none is.
		/// </summary>
		private void RemoveGeometryPointFromButton()
		{
			if(SelectionAssistant.ClosestInteractivePoint is GeometryPoint gp)
			{
				RemoveGeometryPoints(gp.Yield());
				return;
			}

			PreviewGeometryPoint();
		}

		private void RemoveGeometryPoint()
		{
			if(SelectionAssistant.ClosestInteractivePoint is GeometryPoint gp)
			{
				RemoveGeometryPoints(gp.Yield());
				return;
			}

			PreviewGeometryPoint();
		}

		/// <summary>
		/// Runs on left mouse up and on Accept. The marquee and the pending press are handled
		/// first, then a plain click on a removable point, and anything that is committing is
		/// ignored. Every other case adds at the closest curve point: a point entity on conics, or
		/// an inserted vertex when the position is not within 0.0195 of an existing one.
		/// </summary>
		private void AddRemoveGeometryPoint(ProfileData data)
		{
			if(!InputEventManager.HadKeyboardFocusOnMouseDown)
			{
				return;
			}

			if(!(SelectionAssistant.ClosestEntity is ContinuousEntity continuousDetectedEntity))
			{
				return;
			}

			var closestInteractivePoint = SelectionAssistant.ClosestInteractivePoint as GeometryPoint;

			switch(CurrentState)
			{
				case MarqueeSelecting _:
					RemoveGeometryPointsWithMarqueeSelection();
					return;

				case ButtonPressed _ when closestInteractivePoint != null && IsGeometryPointRemovable(closestInteractivePoint):
					RemoveGeometryPointFromButton();
					return;

				case None _ when closestInteractivePoint != null && IsGeometryPointRemovable(closestInteractivePoint):
					RemoveGeometryPoint();
					return;

				case CommittingChanges _:
					return;
			}

			// Clears any other state, such as a press that ended away from a removable point,
			// before the add.
			Idle();

			var position = continuousDetectedEntity.ClosestCurvePoint(InputEventManager.TrackedCanvasPoint.ToPoint2d());

			if(IsClosestDetectedEntityConic)
			{
				AddPointEntity(continuousDetectedEntity, position);
				return;
			}

			if(IsPointWithinMachineTolerance(position))
			{
				return;
			}

			var resultingEntity = AddGeometryPoints(continuousDetectedEntity, new[]
			{
				position
			});

			if(resultingEntity == null)
			{
				return;
			}

			ReplaceEntity(continuousDetectedEntity, resultingEntity, new AddRemovePointsToolReport(continuousDetectedEntity, resultingEntity, position));
		}

		public IEnumerable<Profile> AddRemoveGeometryPointProfiles
		{
			get
			{
				yield return new MouseProfile("AddRemoveGeometryPoint", MouseEvent.MouseUp, MouseButton.Left);
				yield return new ModifierMouseProfile("AddRemoveGeometryPoint", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile("AddRemoveGeometryPoint", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("AddRemoveGeometryPoint", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		#endregion

		#endregion

		private bool _isLabelVisible;

		/// <summary>
		/// Changing visibility refreshes the preview at once, so the label appears or disappears
		/// without moving the mouse.
		/// </summary>
		public bool IsLabelVisible
		{
			get => _isLabelVisible;
			set
			{
				Set(() => IsLabelVisible, ref _isLabelVisible, value);
				PreviewGeometryPoint();
			}
		}

		#region Plotting Tool

		/// <summary>
		/// When on, the selected tool is kept as chosen; when off, it follows the layer of the
		/// detected conic through RefreshSelectedTool.
		/// </summary>
		public bool OverrideInheritingPlottingTool
		{
			get => _overrideInheritingPlottingTool;
			set
			{
				Set(() => OverrideInheritingPlottingTool, ref _overrideInheritingPlottingTool, value);
				RefreshSelectedTool();
			}
		}

		private void ApplyPlottingTool(ProcessToolItem item)
		{
			SelectedToolItem = item;
			RaisePropertyChanged(() => SelectedToolItem);
		}

		private ProcessToolItem MakeProcessToolItem(Tool tool)
		{
			return new ProcessToolItem(tool, true)
			{
				ApplyCommand = new RelayCommand<ProcessToolItem>(ApplyPlottingTool)
			};
		}

		public ReadOnlyCollection<ProcessToolItem> AvailableToolItems { get; }

		/// <summary>
		/// Found by reference among AvailableToolItems; null when the selected tool is not in that
		/// list. Setting it to null clears SelectedTool.
		/// </summary>
		public ProcessToolItem SelectedToolItem
		{
			get => AvailableToolItems.FirstOrDefault(i => i.Tool.References(SelectedTool));

			set => SelectedTool = value?.Tool;
		}

		/// <summary>
		/// The value is always stored. The check marks are only updated when the tool is not null
		/// and has a layer mapped, so exactly one item ends up checked, or none when the tool is
		/// not offered.
		/// </summary>
		public Tool SelectedTool
		{
			get => _selectedTool;
			set
			{
				Set(() => SelectedTool, ref _selectedTool, value);
				if(value == null)
				{
					return;
				}

				if(EditingSource.ToolMap.GetLayer(value) == null)
				{
					return;
				}

				foreach(var item in AvailableToolItems)
				{
					item.IsChecked = false;
				}

				if(SelectedToolItem != null)
				{
					SelectedToolItem.IsChecked = true;
				}
			}
		}

		#endregion

		#region Point Entity settings

		/// <summary>
		/// Compared by exact runtime type, so only these three types make RefreshSelectedTool take
		/// over the plotting tool.
		/// </summary>
		private static IEnumerable<Type> PointEntityTypes
		{
			get
			{
				yield return typeof(ArcEntity);
				yield return typeof(CircleEntity);
				yield return typeof(EllipseEntity);
			}
		}

		/// <summary>
		/// For a detected arc, circle or ellipse, and when not overridden, the plotting tool is
		/// taken from the tool mapped to that entity's layer if it is offered. Otherwise the first
		/// offered drill tool is used.
		/// </summary>
		private void RefreshSelectedTool()
		{
			if(_overrideInheritingPlottingTool || SelectionAssistant.ClosestEntity == null || !PointEntityTypes.Contains(SelectionAssistant.ClosestEntity.GetType()))
			{
				return;
			}

			var tool = EditingSource.ToolMap[SelectionAssistant.ClosestEntity.Layer];
			SelectedTool = AvailableToolItems.Any(i => i.Tool.References(tool)) ? tool : AvailableToolItems.First(t => t.Tool.ProcessType == ProcessType.Drill).Tool;
			RaisePropertyChanged(() => SelectedToolItem);
		}

		private bool _overrideInheritingPlottingTool;
		private Tool _selectedTool;

		private string _pointLabel;
		private double _pointRadius;
		private double _pointRotation;

		public string PointLabel
		{
			get => _pointLabel;
			set => Set(() => PointLabel, ref _pointLabel, value);
		}

		public double PointRadius
		{
			get => _pointRadius;
			set => Set(() => PointRadius, ref _pointRadius, value);
		}

		public double PointRotation
		{
			get => _pointRotation;
			// The angle is passed through ConstrainAngle before it is stored, so the field holds
			// the constrained value rather than the raw input.
			set => Set(() => PointRotation, ref _pointRotation, value.ConstrainAngle(true));
		}

		#endregion

		#region Combine Thinning Settings

		private bool _isCombineThinningEnabled;
		private double _combineThinningMaximumError;

		public bool IsCombineThinningEnabled
		{
			get => _isCombineThinningEnabled;
			set => Set(() => IsCombineThinningEnabled, ref _isCombineThinningEnabled, value);
		}

		public double CombineThinningMaximumError
		{
			get => _combineThinningMaximumError;
			// Clamped to the range from the settings class. For example, with a range of 1 to 5,
			// an input of 7 is stored as 5 and an input of 0 as 1.
			set
			{
				var validValue = Math.Min(Math.Max(value, MinimumCombineThinningMaximumError), MaximumCombineThinningMaximumError);
				Set(() => CombineThinningMaximumError, ref _combineThinningMaximumError, validValue);
			}
		}

		public static double MinimumCombineThinningMaximumError => AddRemovePointsToolSettings.MinimumCombineThinningMaximumError;

		public static double MaximumCombineThinningMaximumError => AddRemovePointsToolSettings.MaximumCombineThinningMaximumError;

		public double CombineThinningMaximumErrorTickFrequency => AddRemovePointsToolSettings.CombineThinningMaximumErrorTickFrequency;

		#endregion

		#region Accept/Cancel

		/// <summary>
		/// Accepting from the keyboard runs the same commit as a left release, but only while an
		/// entity is detected.
		/// </summary>
		protected override void Accept(ProfileData data = null)
		{
			if(!CanAccept())
			{
				return;
			}

			AddRemoveGeometryPoint(data);
		}

		protected override bool CanAccept() => SelectionAssistant.ClosestEntity != null;

		/// <summary>
		/// Focusing the tool hides any leftover previews; they come back with the next mouse move.
		/// </summary>
		public override void Focus()
		{
			base.Focus();

			HideAllPreviews();
		}

		public override void UpdateFromContextMenuClose()
		{
			PreviewGeometryPoint();
		}

		#endregion

		/// <summary>
		/// Help entries for the left mouse button, Tab and Esc, with their texts taken from
		/// resources.
		/// </summary>
		protected override IEnumerable<object> GetHelpTextItems()
		{
			yield return new HelpTextItem("LMB", Resources.AddRemovePointsToolHelpTextForLmb);
			yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
			yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
		}
	}
}
