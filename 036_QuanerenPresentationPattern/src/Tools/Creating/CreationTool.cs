/*
 * Base class for tools that draw a new entity on the pattern canvas from mouse and keyboard input.
 * The constructor binds input profiles to handlers for begin/continue, end, update, cancel/delete
 * and angle-step changes. Entering creation records the anchor point, turns on continuous
 * rendering and requests a preview built by the subclass's BuildEntity; mouse moves then snap and
 * reshape that preview through MutationGeometryPoint. Exiting or cancelling removes the preview,
 * guides and snap points and restores the cursor and context menu. Modifier changes switch among
 * cursor snapping (Ctrl), axis drag (Shift) and snap-to-angle (Ctrl+Alt), which share
 * SnapController and CurrentState, while undo is blocked for this tool during creation.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Visuals;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	[Obfuscation(Exclude = true)]
	public abstract class CreationTool : EditingTool
	{
		/// <summary>
		/// Cross guide shown during axis drag. It is null when no guide is shown, and
		/// AddAxisGuideVisual returns early while it is non-null, so at most one guide exists at a
		/// time.
		/// </summary>
		private List<RenderDescription> _axisGuideRenderDescription;

		/// <summary>
		/// Radial reference captured when snap-to-angle starts. The mouse-wheel handlers rebuild
		/// the angle snap points from this fixed point rather than the moving cursor. It is reset
		/// to zero when snap-to-angle ends.
		/// </summary>
		private Point2d _lastMutationCanvasPointForRadial;

		/// <summary>
		/// Started when a mouse-down begins creation in mouse-up mode. A later mouse-up continues
		/// creation only once 100 ms have elapsed, so the release of the click that began creation
		/// is normally ignored.
		/// </summary>
		private Stopwatch _continuationTimer;
		private const int ContinuationWaitMilliseconds = 100;

		public const float DiscreteEntityDimmingOpacity = 0.65f;

		/// <summary>
		/// Entity captured when the tangent guide line is added. GetTextLayout prefers it over
		/// whatever is under the cursor, so the layout stays anchored to one entity while the line
		/// is shown.
		/// </summary>
		private Entity _tangentGuideEntity;
		private RenderDescription _tangentGuideLineDescription;

		public abstract Type ElementType { get; }
		/// <summary>
		/// Receives the points from GetCreationPoints when creation is entered, to build the
		/// preview entity.
		/// </summary>
		protected abstract Entity BuildEntity(IList<Point2d> points);
		/// <summary>
		/// EnableSnapping does nothing while this is false. ExitCreation clears it briefly until
		/// its queued re-enable runs.
		/// </summary>
		public bool IsSnappingEnabled { get; set; } = true;

		/// <summary>
		/// Snap points shown for snap-to-angle. CleanupSnapPoints sets this to null, so null and
		/// empty both mean none.
		/// </summary>
		private List<SnapPoint> _snapPoints = new List<SnapPoint>();
		/// <summary>
		/// Every handler is bound here once. The LimitsChanged subscription is removed again in
		/// Cleanup.
		/// </summary>
		protected CreationTool(IEditor editor, string helpUrl)
			: base(editor, helpUrl, EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectAllEntities, int.MaxValue, SelectionVisibilityFlags.AllExceptSnapPoints)
		{
			// Install.

			InstallAction(new AssignPlottingTool(editor));

			// Profiles.

			ProfileManager.AddProfiles(BeginOrContinueCreationProfiles, BeginOrContinueCreation);
			ProfileManager.AddProfiles(EndCreationProfiles, EndCreation);
			ProfileManager.AddProfiles(UpdateCreationProfiles, UpdateCreation);
			ProfileManager.AddProfiles(CancelOrDeleteCreationProfiles, CancelOrDeleteCreation);
			ProfileManager.AddProfiles(IncreaseSnapToAngleDeltaProfiles, IncreaseSnapToAngleDelta);
			ProfileManager.AddProfiles(DecreaseSnapToAngleDeltaProfiles, DecreaseSnapToAngleDelta);

			SnapController.LimitsChanged += SnapController_LimitsChanged;

			// Set initial cursor.

			SetCursor(DefaultCursor);
		}

		/// <summary>
		/// If the tool is torn down mid-creation, bitmap and continuous rendering are switched off
		/// here because ExitCreation never ran.
		/// </summary>
		public override void Cleanup()
		{
			CleanupSnapPoints();
			SnapController.Disable();
			SnapController.LimitsChanged -= SnapController_LimitsChanged;
			if (IsCreating && IsUsingBitmapRenderingInCreation)
			{
				Canvas .EndBitmapRendering();
				Canvas.EnableContinuousRendering(false);
			}

			// The IsCreating setter registers this tool as a blocked undo source; it is released
			// here so undo works once the tool is gone.
			if (UndoRedoManager.HasExecutionSource(this))
				UndoRedoManager.PermitExecutionFrom(this);

			base.Cleanup();
		}

		// Visual

		protected EntityVisual Visual { get; private set; }

		// Plotting Tool.

		public override Visibility PlottingToolVisibility => Visibility.Visible;

		// Cursor

		public Cursor DefaultCursor => Cursors.Cross;

		// Options.

		public virtual bool AllowSnappingToAngle => false;
		/// <summary>
		/// Checked by both EnableAxisDragging and GetCanvasPointFromMode; returning false makes
		/// Shift behave like any other unmatched modifier.
		/// </summary>
		public virtual bool AllowDraggingAlongAxis => true;

		// Creating.

		private bool _isCreating;

		/// <summary>
		/// The setter raises property-changed through Set, then raises IsCreatingChanged on every
		/// assignment, even one that repeats the same value. It then blocks or permits undo from
		/// this tool. The HasExecutionSource checks keep a repeated assignment from registering or
		/// releasing twice.
		/// </summary>
		public bool IsCreating
		{
			get
			{
				return _isCreating;
			}
			set
			{
				Set(() => IsCreating, ref _isCreating, value);
				IsCreatingChanged?.Invoke(this, EventArgs.Empty);

				if (PreventUndoWhenCreating)
				{
					if (!_isCreating)
					{
						if (UndoRedoManager.HasExecutionSource(this))
							UndoRedoManager.PermitExecutionFrom(this);
					}
					else
					{
						if (!UndoRedoManager.HasExecutionSource(this))
							UndoRedoManager.PreventExecutionFrom(this);
					}
				}
			}
		}

		public event EventHandler IsCreatingChanged;

		/// <summary>
		/// Governs EndBitmapRendering in ExitCreation, CancelCreating and Cleanup.
		/// BeginBitmapRendering is driven separately, by preview parameters and the snapping code.
		/// </summary>
		public virtual bool IsUsingBitmapRenderingInCreation => true;
		/// <summary>
		/// EnterCreation always turns continuous rendering on; this flag only decides whether exit
		/// and cancel turn it off.
		/// </summary>
		public virtual bool IsUsingContinuousRenderingInCreation => true;

		public virtual bool PreventUndoWhenCreating => true;

		/// <summary>
		/// Both points are set to the entry point by EnterCreation. LastCreatedPoint is the anchor
		/// for axis drag and snap-to-angle.
		/// </summary>
		protected Point2d FirstCreatedPoint { get; set; }
		protected Point2d LastCreatedPoint { get; set; }

		/// <summary>
		/// In axis drag, the snap target, or the raw point when no snap mode is active, is
		/// projected onto the horizontal or vertical line through LastCreatedPoint. Otherwise the
		/// snap target replaces the raw point whenever a snap mode is active.
		/// </summary>
		protected virtual Point2d GetCanvasPointFromMode(Point2d point)
		{
			if (CurrentState is AxisDrag && AllowDraggingAlongAxis)
				return GetAxisPosition(LastCreatedPoint, SnapController.Mode != null ? SnapController.TargetCanvasPosition : point );

			return SnapController.Mode == null ? point : SnapController.TargetCanvasPosition;
		}

		/// <summary>
		/// Tracked point follows mouse moves; the click point is where the last button press
		/// happened. Both pass through the current snap or axis mode.
		/// </summary>
		protected virtual Point2d LastMutationCanvasPoint => GetCanvasPointFromMode(InputEventManager.TrackedCanvasPoint.ToPoint2d());
		protected virtual Point2d LastClickedCanvasPoint => GetCanvasPointFromMode(InputEventManager.ClickCanvasPoint.ToPoint2d());

		// Panel.

		public override Visibility IsShowingPreviewVisibility => Visibility.Collapsed;
		public override Visibility IsShowingOriginalVisibility => Visibility.Collapsed;
		public override Visibility IsAutomaticallyClosingVisibility => Visibility.Visible;

		// MVVM

		protected virtual IEnumerable<Point2d> GetCreationPoints()
		{
			// By default BuildEntity receives an empty list.
			yield break;
		}

		// Undo Redo

		protected override void UndoRedoManager_Undid(object sender, UndoRedoEventArgs e)
		{
			// Entities may have changed, so cached snap targets are reset after both undo and
			// redo.
			SnapController.Reset();
		}

		protected override void UndoRedoManager_Redid(object sender, UndoRedoEventArgs e)
		{
			SnapController.Reset();
		}

		// Create Visual2.

		protected override void CreateVisualPreview(CreateVisualPreviewParameter parameter)  {
			// A preview request that arrives after creation has ended adds nothing.
			if (!IsCreating)
				return;

			// Only the first entity of the parameter is previewed.
			Entity entity = parameter.Entities.First();
			EntityVisual visual = new EntityVisual(Editor, parameter.DataSource.SettingsSource.PatternEditorSettings, parameter.DataSource.ToolMap, 
												   entity, parameter.BuildOptions, PatternRenderingZOrders.Entity,false, parameter.IsSelected, false);

			// Opacity is overridden only when it differs from 1 by more than float.Epsilon, so
			// full opacity leaves the element values untouched.
			if (Math.Abs(parameter.Opacity - 1) > float.Epsilon)
				visual.EntityRenderDescriptions.ForEach(d =>
				{
					d.Element.Opacity = parameter.Opacity;
				});

			// Bitmap mode keeps drawing the preview normally while the canvas renders bitmaps.
			RenderDescriptionFlags flags = parameter.EnableBitmapMode ? RenderDescriptionFlags.NormalRenderInBitmapRendering : RenderDescriptionFlags.None;
			Canvas.AddRenderDescriptions(visual.RenderDescriptions, flags);

			// Visual is assigned on the canvas dispatcher. Snapping is then rebuilt so an active
			// mode targets the new visual, and bitmap rendering starts last.
			Canvas.Dispatcher?.Invoke(() =>
			{
				Visual = visual;

				if (SnapController.Mode != null && parameter.ResetSnapController)
				{
					DisableSnapping();
					EnableSnapping();
				}

				if (parameter.EnableBitmapMode)
					Canvas.BeginBitmapRendering();
			});
		}

		/// <summary>
		/// The null check makes a second destroy, or a destroy with no preview, harmless.
		/// </summary>
		protected override void DestroyVisualPreview()
		{
			Canvas.Dispatcher?.Invoke(() =>
			{
				if (Visual == null)
					return;

				Canvas.RemoveRenderDescriptions(Visual.RenderDescriptions);

				Visual = null;
			});
		}

		/// <summary>
		/// CreateVisualPreview returns early when not creating, so a rebuild after creation has
		/// ended only removes the old preview.
		/// </summary>
		protected override void RebuildVisualPreview(RebuildVisualPreviewParameter parameter)
		{
			DestroyVisualPreview();
			CreateVisualPreview(parameter);
		}

		protected virtual EntityVisualBuildOptions VisualPreviewBuildOptions => EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.SnapPoints;

		/// <summary>
		/// The order matters: points first, because the preview and axis drag read them; IsCreating
		/// next, because EnableAxisDragging returns early unless it is already true.
		/// </summary>
		protected virtual void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
		{
			FirstCreatedPoint = point;
			LastCreatedPoint = point;

			Canvas.EnableContinuousRendering(true);
			if (isCreatingVisualPreview) {

				// The preview goes through Canvas.RequestChanges, which leads to
				// CreateVisualPreview, rather than being added directly.
				var parameter = new CreateVisualPreviewParameter(GetVisualDataSource(), BuildEntity(GetCreationPoints().ToList()), VisualPreviewBuildOptions);
				Canvas.RequestChanges(parameter);
			}

			IsCreating = true;
			ContextMenuOpeningMode = ContextMenuOpeningMode.Disabled;

			// Only Shift alone, checked for exact equality, starts axis drag immediately at entry.
			if (CurrentModifierFlags == ModifierFlags.Shift)
				EnableAxisDragging();
		}

		/// <summary>
		/// Default continuation finishes the entity at once by exiting creation at the given point.
		/// </summary>
		protected virtual void ContinueCreation(Point2d point)
		{
			ExitCreation(point);
			ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;
		}

		/// <summary>
		/// After this runs _snapPoints is null, so every later reader must tolerate null.
		/// </summary>
		protected void CleanupSnapPoints()
		{
			if (_snapPoints == null || _snapPoints.Count == 0)
				return;

			Canvas.RemoveRenderDescriptions(_snapPoints.Select(p => p.RenderDescription));
			_snapPoints.Clear();
			_snapPoints = null;
		}

		/// <summary>
		/// Snap points, axis guide and preview are removed first; the cursor and snapping handling
		/// depends on whether a snap mode is still active.
		/// </summary>
		protected virtual void ExitCreation(Point2d point)
		{
			CleanupSnapPoints();
			RemoveAxisGuideVisual();
			if (IsUsingContinuousRenderingInCreation)
				Canvas.EnableContinuousRendering(false);
			Canvas.RequestChanges(new DestroyVisualPreviewParameter());

			// With no snap mode, bitmap rendering ends and the cursor is reset. With a mode and no
			// automatic closing, the controller is disabled and cursor-point snapping is
			// re-enabled on the next dispatch. IsSnappingEnabled stays false until then, so
			// EnableSnapping calls in between do nothing. When automatically closing with a mode
			// active, neither branch runs.
			if (SnapController.Mode == null)
			{
				if (IsUsingBitmapRenderingInCreation)
					Canvas.EndBitmapRendering();

				SetCursor(DefaultCursor);
				SetCursorTip(null);
			}
			else if (!IsAutomaticallyClosing)
			{
				SnapController.Disable();
				// No need to continue the snapping when in AxisDrag mode.
				if ( !( CurrentState is AxisDrag ) )
				{ 
					IsSnappingEnabled = false;
					Canvas.QueueDispatch(() =>
					{
						IsSnappingEnabled = true;
						SnapController.Enable(new CursorPointMode());
					});
				}
			}

			IsCreating = false;
			ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;

			// When the right button is still down, the context menu that its release would open is
			// suppressed once.
			if (Mouse.RightButton == MouseButtonState.Pressed)
				IsCancelingContextMenuOpeningOnce = true;
		}

		protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			base.Editor_ChangesCompleted(sender, e);

			// Holding the left button when an automatically closing tool completes its changes
			// moves it into WaitForFinalize.
			if (IsAutomaticallyClosing && Mouse.LeftButton == MouseButtonState.Pressed)
				CurrentState = new WaitForFinalize();
		}

		// Begin Or Continue Creation.
		private bool IsDiscreteElement => ElementType == typeof(PointEntity) || ElementType == typeof(TextEntity) || ElementType == typeof(FontEntity) ||
											ElementType == typeof(BarcodeEntity);

		/// <summary>
		/// Mouse-down mode: the first press enters creation at the snap target, or at the click
		/// point when no mode is active; the next press continues at the tracked point.
		/// </summary>
		private void CreateOrContinueOnMouseDown()
		{ 
			if (IsCreating)
			{
				ContinueCreation(LastMutationCanvasPoint);
			}
			else
			{
				var point = SnapController.Mode != null ? SnapController.TargetCanvasPosition : InputEventManager.ClickCanvasPoint.ToPoint2d();
				EnterCreation(point);
			}
		}

		/// <summary>
		/// Mouse-up mode. Point, text, font and barcode entities still act on mouse-down only.
		/// Other entities enter creation on mouse-down and start the timer, then continue on a
		/// mouse-up after at least 100 ms. For example, a press at 0 ms enters creation, its
		/// release at 60 ms is ignored, and a release at 900 ms continues.
		/// </summary>
		private void CreateOrContinueOnMouseUp(ProfileData data)
		{
			if (IsDiscreteElement)
			{
				if (data.Profile is MouseProfile mouseProfile && mouseProfile.MouseEvent == MouseEvent.MouseDown)
					CreateOrContinueOnMouseDown();
				return;
			} 
			
			if (IsCreating)
			{
				// A null timer, meaning creation was not entered by this path, blocks continuation
				// by mouse-up.
				if (_continuationTimer == null || !(_continuationTimer.ElapsedMilliseconds >= ContinuationWaitMilliseconds))
					return;
				if (data.Profile is MouseProfile { MouseEvent: MouseEvent.MouseUp })
				{
					_continuationTimer.Stop();
					ContinueCreation(LastMutationCanvasPoint);
				}
			}
			else
			{
				if (data.Profile is MouseProfile { MouseEvent: MouseEvent.MouseDown })
				{
					var point = SnapController.Mode != null ? SnapController.TargetCanvasPosition : InputEventManager.ClickCanvasPoint.ToPoint2d();
					EnterCreation(point);
					_continuationTimer = Stopwatch.StartNew();
				}
			}
		}

		
		protected virtual void BeginOrContinueCreation(ProfileData data) {
			// The setting is read on every event, so it picks the mode per click.
			if (SettingsSource.PatternEditorSettings.IsPreventingCreateOnMouseDown)
			{
				CreateOrContinueOnMouseUp(data);
			}
			else
			{
				CreateOrContinueOnMouseDown();
			}
		}

		
		/// <summary>
		/// Mouse-down profiles with button states (Pressed, Released), which is the reverse of
		/// EndCreationProfiles. They cover no modifier, one of Alt, Shift or Ctrl, and a same-side
		/// Ctrl+Alt pair.
		/// </summary>
		public IEnumerable<Profile> BeginOrContinueCreationProfiles
		{
			get
			{
				yield return new MouseProfile("BeginOrContinueCreation", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
				yield return new ModifierMouseProfile("BeginOrContinueCreation", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt }
				, ModifierKeyState.One);
				yield return new ModifierMouseProfile("BeginOrContinueCreation", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }
				, ModifierKeyState.One);
				yield return new ModifierMouseProfile("BeginOrContinueCreation", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }
				, ModifierKeyState.One);
				yield return new ModifierMouseProfile("BeginOrContinueCreation_angle", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftAlt }
				, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("BeginOrContinueCreation_angle", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.RightCtrl, Key.RightAlt }
				, ModifierKeyState.Two);
				// Evaluated each time the sequence is enumerated, which is when the constructor
				// registers it.
				if (SettingsSource.PatternEditorSettings.IsPreventingCreateOnMouseDown)
				{
					yield return new MouseProfile("BeginOrContinueCreation", MouseEvent.MouseUp, MouseButton.Left);
					yield return new ModifierMouseProfile("BeginOrContinueCreation", MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
					yield return new ModifierMouseProfile("BeginOrContinueCreation", MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
					yield return new ModifierMouseProfile("BeginOrContinueCreation", MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
					yield return new ModifierMouseProfile("BeginOrContinueCreation_angle", MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftCtrl, Key.LeftAlt }
					, ModifierKeyState.Two);
					yield return new ModifierMouseProfile("BeginOrContinueCreation_angle", MouseEvent.MouseUp, MouseButton.Left, new[] { Key.RightCtrl, Key.RightAlt }
					, ModifierKeyState.Two);
				}
			}
		}

		// End Creation.

		protected virtual void EndCreation(ProfileData data)
		{
			// Ending is ignored when nothing is being created.
			if (!IsCreating)
				return;
			ExitCreation(LastClickedCanvasPoint);
		}

		/// <summary>
		/// Mouse-down with the button states reversed from the begin profiles, with or without a
		/// single modifier, plus Return with one of Ctrl or Shift.
		/// </summary>
		public IEnumerable<Profile> EndCreationProfiles
		{
			get
			{
				yield return new MouseProfile("EndCreation", MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
				yield return new ModifierMouseProfile("EndCreation", MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierMouseProfile("EndCreation", MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				yield return new ModifierMouseProfile("EndCreation", MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);

				yield return new ModifierKeyProfile("EndCreation", Key.Return, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
			}
		}

		// Update Creation.

		protected virtual void UpdateCreation(ProfileData data = null)
		{
			// Snapping runs on every move, even outside creation, so the snap feedback follows the
			// cursor while idle too.
			SnapController.Snap(InputEventManager.TrackedPoint);

			if (IsCreating)
				UpdateVisual(LastMutationCanvasPoint);
		}

		/// <summary>
		/// Mouse-move profiles for every button-state combination used here, each with no modifier
		/// or with one, two or three of Shift, Ctrl and Alt.
		/// </summary>
		public IEnumerable<Profile> UpdateCreationProfiles
		{
			get
			{
				yield return new MouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
				yield return new MouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
				yield return new MouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Pressed);

				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Three);

				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Three);

				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Pressed,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Pressed,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("UpdateCreation", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Pressed,
					new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Three);
			}
		}

		// Viewer.

		protected override void Viewer_ViewChanged(object sender, EventArgs e)
		{
			base.Viewer_ViewChanged(sender, e);

			// The mode is captured and re-enabled on the next dispatch so its targets are
			// recomputed for the changed view; the preview is then redrawn.
			var mode = SnapController.Mode;

			if (mode == null)
				return;

			Canvas.QueueDispatch(() =>
			{
				SnapController.Enable(mode);

				if (IsCreating)
					UpdateVisual(LastMutationCanvasPoint);
			});
		}

		// Visual.

		protected virtual GeometryPoint MutationGeometryPoint => null;

		/// <summary>
		/// Does nothing without a mutation point or while panning. Every render description of the
		/// mutation point's parent visual gets a new geometry function built for the point; any
		/// element other than GeometryElement throws. The point itself is translated only with no
		/// snap mode or during axis drag.
		/// </summary>
		protected virtual void UpdateVisual(Point2d point)
		{
			if (MutationGeometryPoint == null || CurrentState is States.Pan)
				return;

			foreach (var renderDescription in MutationGeometryPoint.ParentVisual.EntityRenderDescriptions)
			{
				var element = renderDescription.Element;
				switch (element)
				{
					case GeometryElement geometryElement:
						geometryElement.MutateGeometryFunction = MutationGeometryPoint.GetBuildGeometryFunction(point);
						break;
					default:
						throw new NotSupportedException("Can not update visual on a render element type that is not supported. Please implement!");
				}
			}

			if (SnapController.Mode == null || CurrentState is AxisDrag)
				MutationGeometryPoint.Translate(point.ToVector2());
		}

		// Cancel Creating.

		protected virtual void CancelCreating()
		{
			// Unlike ExitCreation, this does not remove snap points or change the snap controller.
			if (!IsCreating)
				return;

			RemoveAxisGuideVisual();

			// Before SetCursor() (otherwise invalidate in RebuildVisualPreview will reset cursor).
			Canvas.RequestChanges(new DestroyVisualPreviewParameter());

			// Cleared after the destroy request so the undo block is lifted only once teardown is
			// queued.
			IsCreating = false;

			if (IsUsingContinuousRenderingInCreation)
				Canvas.EnableContinuousRendering(false);
			if (IsUsingBitmapRenderingInCreation)
				Canvas.EndBitmapRendering();

			// After RebuildVisual().
			SetCursor(DefaultCursor);
			SetCursorTip(null);
			ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;

		}

		/// <summary>
		/// Delete cancels an unfinished entity; otherwise it removes the selected interactive
		/// entities.
		/// </summary>
		protected virtual void CancelOrDeleteCreation(ProfileData data)
		{
			if (IsCreating)
			{
				CancelCreating();
				return;
			}

			RemoveSelectedEntities(new RemoveEntitiesReport(EntityVisuals.SelectedInteractive.ToList()));
		}

		public IEnumerable<Profile> CancelOrDeleteCreationProfiles
		{
			get
			{
				yield return new KeyProfile("CancelOrDeleteCreation", Key.Delete, KeyState.Down);
			}
		}

		/// <summary>
		/// After cancelling creation, focus is returned to the panel content at idle priority when
		/// the view lacks keyboard focus, and the base cancel is skipped.
		/// </summary>
		public override void Cancel(ProfileData data = null)
		{
			if (IsCreating)
			{
				CancelCreating();

				if (!View.IsKeyboardFocused)
					Application.Current.Dispatcher.BeginInvoke(new System.Action(FocusPanelContent), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
				return;
			}

			base.Cancel(data);
		}

		// Enable/Disable Snapping.

		protected virtual void EnableSnapping()
		{
			// During creation, snapping targets only the preview's mutation point and redraws at
			// the snap target; outside creation it snaps the cursor.
			if (!IsSnappingEnabled)
				return;

			if (IsCreating)
			{
				if (MutationGeometryPoint == null)
					return;

				SelectionAssistant.ClosestInteractivePoint = MutationGeometryPoint;
				SnapController.Enable(new InteractivePointMode(new[] { MutationGeometryPoint }));
				UpdateVisual(SnapController.TargetCanvasPosition);
				return;
			}

			SnapController.Enable(new CursorPointMode());
		}

		/// <summary>
		/// While creating, the controller is disabled with the preview's render descriptions,
		/// rendering modes are resumed and the preview is redrawn at the raw tracked point.
		/// </summary>
		protected virtual void DisableSnapping()
		{
			if (!IsCreating)
			{
				SnapController.Disable();
			}
			else
			{
				SnapController.Disable(true, Visual?.RenderDescriptions);
				Canvas.BeginBitmapRendering();
				Canvas.EnableContinuousRendering(true);
				UpdateVisual(InputEventManager.TrackedCanvasPoint.ToPoint2d());
			}

			SetCursor(DefaultCursor);
		}

		// Methods Used By Snapping Profiles.

		public static Point2d GetAxisPosition(Point2d point1, Point2d point2)
		{
			// The larger offset picks the axis. For point1 (0,0) and point2 (5,2), dx 5 > dy 2
			// gives (5,0); a tie such as (3,3) gives the vertical result (0,3).
			var deltaX = Math.Abs(point2.X - point1.X);
			var deltaY = Math.Abs(point2.Y - point1.Y);
			return deltaX > deltaY ? new Point2d(point2.X, point1.Y) : new Point2d(point1.X, point2.Y);
		}

		// Axisdrag

		protected virtual void RemoveAxisGuideVisual()
		{
			// Safe to call repeatedly; a null list returns at once.
			if (_axisGuideRenderDescription == null)
				return;
			Canvas.RemoveRenderDescriptions(_axisGuideRenderDescription);
			_axisGuideRenderDescription.Clear();
			_axisGuideRenderDescription = null;
		}

		protected virtual void AddAxisGuideVisual(Point2d point)
		{
			if (_axisGuideRenderDescription != null)
				return;

			// Cross guide centred on the given point.
			_axisGuideRenderDescription = GuideVisualCollection.GetRenderDescriptions(new CrossGuideParameter(Editor, point)).ToList();
			Canvas.AddRenderDescriptions(_axisGuideRenderDescription, RenderDescriptionFlags.None);
		}

		/// <summary>
		/// True only for a non-null, non-empty list.
		/// </summary>
		protected bool HasAxisGuideRenderDescriptions => _axisGuideRenderDescription?.Any() == true;

		/// <summary>
		/// Axis drag needs creation in progress and permission. It anchors a cross guide at
		/// LastCreatedPoint and enables cursor-point snapping, so GetCanvasPointFromMode projects
		/// the snap target before the redraw.
		/// </summary>
		protected virtual void EnableAxisDragging()
		{
			if (!IsCreating || !AllowDraggingAlongAxis)
				return;
			CurrentState = new AxisDrag();

			AddAxisGuideVisual(LastCreatedPoint);

			SnapController.Enable(new CursorPointMode());
			UpdateVisual(LastMutationCanvasPoint);
		}

		/// <summary>
		/// Returns to idle, removes the guide and snapping, resumes rendering modes and redraws
		/// using the unprojected point.
		/// </summary>
		protected virtual void DisableAxisDragging()
		{
			if (CurrentState is not AxisDrag)
				return;

			Idle();

			RemoveAxisGuideVisual();

			SnapController.Disable();
			Canvas.BeginBitmapRendering();
			Canvas.EnableContinuousRendering(true);

			UpdateVisual(LastMutationCanvasPoint);
		}

		// Snap To Angle.

		
		private void BuildSnapToAnglePoints(double delta)
		{
			// Existing snap points and snapping are cleared first. New end-type points are built
			// around LastCreatedPoint toward the radial reference, with the step clamped between
			// the editor's minimum and maximum. The controller snaps at once so the preview jumps
			// to the nearest angle, and the step is stored in the settings for the next use.
			CleanupSnapPoints();
			SnapController.Disable();
			_snapPoints = SnapPointBuilder.BuildSnapPoints(Editor, LastCreatedPoint, _lastMutationCanvasPointForRadial, GeometryPointType.End,
				delta.MinMax(PatternEditorSettings.MinimumRotationSnappingDelta, PatternEditorSettings.MaximumRotationSnappingDelta)).ToList();

			Canvas.AddRenderDescriptions(_snapPoints.Select(p => p.RenderDescription));

			SnapController.Enable(
				new CustomInteractivePointsMode(_snapPoints, SnapControllerFlags.IgnoreSnappingDistanceToleranceCheck
				));

			SnapController.Snap(InputEventManager.TrackedPoint);
			UpdateVisual(SnapController.TargetCanvasPosition);

			EditingSource.SettingsSource.PatternEditorSettings.RadialSnappingDelta = delta;
		}
		

		/// <summary>
		/// The radial reference is captured only here, so later wheel changes keep the same
		/// direction.
		/// </summary>
		protected virtual void EnableSnapToAngle()
		{
			if (!IsCreating || !AllowSnappingToAngle)
				return;
			_lastMutationCanvasPointForRadial = LastMutationCanvasPoint;

			CleanupSnapPoints();

			BuildSnapToAnglePoints(EditingSource.SettingsSource.PatternEditorSettings.RadialSnappingDelta);

			if (CurrentState is not SnapToAngle)
				CurrentState = new SnapToAngle();
		}

		/// <summary>
		/// If creation is still in progress, bitmap rendering resumes after the angle snap points
		/// are removed.
		/// </summary>
		protected virtual void DisableSnapToAngle()
		{
			if (CurrentState is not SnapToAngle)
				return;

			Idle();

			SnapController.Disable();
			CleanupSnapPoints();
			_lastMutationCanvasPointForRadial = Point2d.Zero;

			if (IsCreating)
				Canvas.BeginBitmapRendering();
		}

		private void IncreaseSnapToAngleDelta(ProfileData data)
		{
			// Wheel up multiplies the stored step by the divisor. With step 15 and divisor 2 that
			// gives 30, before clamping; this applies only while angle snap points are active.
			if (!IsCreating || !AllowSnappingToAngle || !(SnapController.Mode is CustomInteractivePointsMode))
				return;
			var settings = EditingSource.SettingsSource.PatternEditorSettings;
			var delta = settings.RadialSnappingDelta * settings.RadialSnappingMultiplierDivisor;
			BuildSnapToAnglePoints(delta);
		}

		public IEnumerable<Profile> IncreaseSnapToAngleDeltaProfiles
		{
			get
			{
				yield return new MouseWheelProfile("IncreaseSnapToAngleDelta", WheelDirection.Up);
			}
		}

		private void DecreaseSnapToAngleDelta(ProfileData data)
		{
			// Wheel down divides the step; with step 15 and divisor 2 that gives 7.5, before
			// clamping.
			if (!IsCreating || !AllowSnappingToAngle || !(SnapController.Mode is CustomInteractivePointsMode))
				return;
			var settings = EditingSource.SettingsSource.PatternEditorSettings;
			var delta = settings.RadialSnappingDelta / settings.RadialSnappingMultiplierDivisor;
			BuildSnapToAnglePoints(delta);
		}

		public IEnumerable<Profile> DecreaseSnapToAngleDeltaProfiles
		{
			get
			{
				yield return new MouseWheelProfile("DecreaseSnapToAngleDelta", WheelDirection.Down);
			}
		}

		// Editor.

		protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
		{
			// Each change first leaves axis drag or snap-to-angle and disables snapping, then
			// enables only the mode whose flags match exactly; Ctrl+Shift, for example, enables
			// nothing.
			base.Editor_CurrentModifierFlagsChanged(sender, e);

			switch (CurrentState)
			{ 
			case AxisDrag _:
				DisableAxisDragging();
				break;
			case SnapToAngle _:
				DisableSnapToAngle();
				break;
			} 

			if (SnapController.Mode != null)
				DisableSnapping();

			switch (CurrentModifierFlags)
			{
				case ModifierFlags.Ctrl:
					EnableSnapping();
					break;
				case ModifierFlags.Shift:
					EnableAxisDragging();
					break;
				case ModifierFlags.Ctrl | ModifierFlags.Alt:
					EnableSnapToAngle();
					break;
			}
		}

		// Helpers.

		protected Entity GetEntityAtClickOrSnapPoint()
		{
			// The closest continuous entity wins. Otherwise, only in cursor-point mode, the entity
			// at the snap target is used, and it is returned only if it is continuous.
			var entity = SelectionAssistant.ClosestEntity;

			if (entity is ContinuousEntity)
				return entity;

			if (!(SnapController.Mode is CursorPointMode))
				return null;

			entity = SnapController.GetEntityAtTargetCanvasPosition();

			return entity as ContinuousEntity == null ? null : entity;
		}

		private static Point2d GetClosestPointOnEntity(Entity entity, Point2d point, Point2d tangentVector, double textHeight)
		{
			// Text, font, barcode and point entities yield their centre, and unknown kinds yield
			// the input point. Line, poly, curve and rectangle entities yield their closest curve
			// point. With a seam, the point is offset perpendicular to the tangent by (W − h)/2 +
			// h/2 = W/2; for example, W = 1 and h = 0.8 give 0.1 + 0.4 = 0.5.
			if (entity is not ContinuousEntity continuousEntity)
			{
				switch (entity)
				{
					case TextEntity e:
						return e.Center;

					case FontEntity e:
						return e.Center;

					case BarcodeEntity e:
						return e.Center;

					case PointEntity e:
						return e.Center;

					default:
						return point;
				}
			}

			var closestPoint = continuousEntity.As((LineEntity e) => (Point2d?)e.ClosestCurvePoint(point))
						 ?? continuousEntity.As((PolyEntity e) => (Point2d?)e.ClosestCurvePoint(point))
						 ?? continuousEntity.As((CurveEntity e) => (Point2d?)e.ClosestCurvePoint(point))
						 ?? continuousEntity.As((RectangleEntity e) => (Point2d?)e.ClosestCurvePoint(point))
						 ?? point;

			if (!continuousEntity.HasSeam)
				return closestPoint;

			var toMove = (continuousEntity.Seam.Width - textHeight) / 2.0 + textHeight / 2.0;
			return closestPoint + tangentVector.Rotate(-Math.PI / 2.0) * toMove;
		}

		protected (Point2d point, double textHeight, double? rotation) GetTextLayout(Point2d point, double desiredHeight)
		{
			// The height is 0.8 of the seam width when a seam exists, raised to at least 0.0625
			// for reference plotting and 0.125 otherwise; for example, seam 0.1 gives 0.08, raised
			// to 0.125. Rotation comes from discrete entities. For other entities the tangent
			// angle is used, with π added outside ±π/2; for example, 2.5 becomes 5.64, the same
			// direction as −0.64.
			var entity = _tangentGuideEntity ?? GetEntityAtClickOrSnapPoint();
			if (entity == null)
				return (point, desiredHeight, null);

			var desiredHeight2 = entity is ContinuousEntity { HasSeam: true } continuousEntity
				? continuousEntity.Seam.Width * 0.8 : desiredHeight;

			var plottingTool = GetPlottingTool(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer);

			var smallestHeight = plottingTool.ProcessType == ProcessType.Reference ? 0.0625 : 0.125;

			if (desiredHeight2 < smallestHeight)
				desiredHeight2 = smallestHeight;

			var tangentVector = EntityHelpers.GetTangentVector(entity, point) ?? Point2d.Zero;
			var closestPoint = GetClosestPointOnEntity(entity, point, tangentVector, desiredHeight2);

			var angle = entity switch
			{
				TextEntity e => e.Rotation,
				FontEntity e => e.Rotation,
				BarcodeEntity e => e.Rotation,
				PointEntity e => e.Rotation,
				_ => (tangentVector.Angle > Math.PI / 2.0 || tangentVector.Angle < -Math.PI / 2.0) ?
					tangentVector.Angle + Math.PI : tangentVector.Angle
			};
			return (closestPoint, desiredHeight2, angle);
		}

		// Editing Tool.

		protected override bool CanAccept()
		{
			// Accepting is always allowed for creation tools.
			return true;
		}

		/// <summary>
		/// A close request while creating only cancels the unfinished entity and keeps the tool
		/// open. Otherwise the tool closes as a cancel, whatever the arguments passed in.
		/// </summary>
		protected override void OnCloseRequested(CloseToolEventArgs e)
		{
			if (IsCreating)
			{
				Cancel(null);
				return;
			}

			base.OnCloseRequested(new CloseToolEventArgs(EditingToolClosedBy.Cancel, false));
		}

		protected virtual void SnapController_LimitsChanged(object sender, SnapControllerLimitsChangedEventArgs e)
		{
			// Shows the limit warning while the controller reports its snap points as limited.
			EditingSource.SnapLimitWarningVisibility = e.IsSnapPointsLimited ? Visibility.Visible : Visibility.Collapsed;
		}

		protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// A guide left from a Shift press is removed if Shift is no longer held when focus
			// returns.
			SetCursor(DefaultCursor);

			if (!CurrentModifierFlags.HasFlag(ModifierFlags.Shift) && HasAxisGuideRenderDescriptions)
				RemoveAxisGuideVisual();
		}

		public override void UpdateFromContextMenuClose()
		{
			// Refreshes snapping and the preview after the context menu closes.
			UpdateCreation();
		}

		// Tangent guide line.

		protected void AddTangentGuideLine(double textHeight)
		{
			// The start point is computed before the entity is captured. _tangentGuideEntity is
			// null at that moment, so the entity under the cursor is used, and later updates
			// anchor to the captured closest entity. The dashed line runs to the cursor.
			RemoveTangentGuideLine();

			var geometry = LineBuilder.Make(GetTextLayout(LastMutationCanvasPoint, textHeight).point, LastMutationCanvasPoint);
			var screenBrush = Brushes.Common[PatternBrush.DisplayLine];
			var strokeStyle = new StrokeStyleProperties { DashStyle = DashStyle.Custom };
			var strokeStyle2 = new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyle, GuideVisualCollection.DashArray);
			var element = new GeometryElement(geometry, screenBrush,
				BasicElementFlags.None, strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled, strokeStyle: strokeStyle2);
			_tangentGuideEntity = SelectionAssistant.ClosestEntity;
			_tangentGuideLineDescription = new RenderDescription(element)
			{
				Flags = RenderDescriptionFlags.None,
				ZOrder = PatternRenderingZOrders.GuidePoint
			};
			Canvas.AddRenderDescription(_tangentGuideLineDescription);
		}

		protected void UpdateTangentGuideLine(double textHeight)
		{
			// Both end points are computed now, so the geometry function uses fixed values until
			// the next update.
			if (_tangentGuideLineDescription == null)
				return;

			var endPoint = LastMutationCanvasPoint;
			var (point, _, _) = GetTextLayout(LastMutationCanvasPoint, textHeight);
			_tangentGuideLineDescription.ElementAs((GeometryElement e) =>
			{
				e.MutateGeometryFunction = () => LineBuilder.Make(point, endPoint);
			});
		}

		protected void RemoveTangentGuideLine()
		{
			// The entity is cleared even when no line exists.
			_tangentGuideEntity = null;
			if (_tangentGuideLineDescription == null)
				return;
			Canvas.RemoveRenderDescription(_tangentGuideLineDescription);
			_tangentGuideLineDescription = null;
		}
	}
}
