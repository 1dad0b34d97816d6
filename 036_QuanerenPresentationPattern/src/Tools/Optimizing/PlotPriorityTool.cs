/*
 * Lets the user set the order in which pattern entities are plotted and flip the direction of
 * continuous elements, in one of three modes: numbering the current selection through commands,
 * numbering by clicking entities, or reversing elements by clicking them. The three boolean mode
 * properties switch `_toolMode` and call `SetupInteractionMode` with the previous mode, which adds
 * or removes mouse profiles, selection actions, highlighting and point rendering groups. Entity
 * edits go through `ReplaceEntity`/`ReplaceEntities` with a report. Priority numbers are drawn as
 * text render descriptions whenever the canvas asks for them. One arrow element is drawn at many
 * transforms that are recomputed after every editor change. `Cleanup` writes the mode and arrow
 * visibility back to the settings object read in the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using ReverseEntities = Quaneren.Presentation.Pattern.Actions.ReverseEntities;
using CutEntities = Quaneren.Presentation.Pattern.Actions.CutEntities;
using CopyEntities = Quaneren.Presentation.Pattern.Actions.CopyEntities;
using PasteEntities = Quaneren.Presentation.Pattern.Actions.PasteEntities;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Pattern.Tools.Optimizing {
	/// <summary>
	/// Edits entity order values and element direction; an order below 1 is treated as "no
	/// priority" throughout, and -1 is the value written when a priority is cleared.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = true)]
	public class PlotPriorityTool : EditingTool {
		#region Instance Fields

		/// <summary>
		/// Identifies the group of priority-number text descriptions on the canvas so they can be
		/// removed together; null whenever no such group is on the canvas.
		/// </summary>
		private object _priorityNumberCollectionKey;
		/// <summary>
		/// A single arrow element whose `MultipleRenders` list makes it draw once per transform,
		/// rather than one element per arrow.
		/// </summary>
		private readonly RenderDescription _directionArrowRenderDescription;
		private PlotPriorityToolMode _toolMode;
		/// <summary>
		/// The next order value to hand out; it is only ever set by the constructor, the
		/// `PriorityNumber` setter and the commands that use it.
		/// </summary>
		private int _priorityNumber;
		private bool _isShowingElementDirection;

		private RelayCommand _assignPriorityToSelectedCommand;
		private RelayCommand _clearPriorityFromSelectedCommand;
		private RelayCommand _resetSequentialCounterCommand;
		private RelayCommand _jumpToHighestPriorityCommand;
		private RelayCommand _resetAllPrioritiesCommand;

		#endregion

		#region Constructors

		public PlotPriorityTool( IEditor editor )
			: base( editor, "https://help.example/docs/editor-11/pattern-editor/cut-ready-tab?section=plot-setup",
				EditingToolFlags.ChangePanelContent
				| EditingToolFlags.ChangePanelContentToThis
				| EditingToolFlags.AllowEntitySelection,
				int.MaxValue,
				SelectionVisibilityFlags.StartGeometryPoint | SelectionVisibilityFlags.EndGeometryPoint ) {
			// Settings must be loaded before the mode and arrow fields are copied from them.
			Settings = GetSettings<PlotPriorityToolSettings>( true );
			_toolMode = Settings.ToolMode;
			_isShowingElementDirection = Settings.IsShowingElementDirection;

			// Starts one past the highest existing order, and never below 1: orders {-1, 3, 5}
			// give 6, all -1 gives max(0, 1) = 1, and no interactive entities gives 1.
			_priorityNumber = EntityVisuals.Interactive.Any() ? Math.Max( EntityVisuals.Interactive.Max( e => e.Order ) + 1, 1 ) : 1;

			// A closed triangle whose tip is at (0.35·size, 0) and whose base is at x = -0.35·size
			// spanning ±0.5·size, so it points along +X and a rotation by an element's tangent
			// angle lines it up with that element; the fourth point repeats the first to close the
			// outline.
			var directionArrow = new GeometryElement(
				PolylineBuilder.Make( new Poly2d(
					new Point2d( 0.35d * -DirectionArrowSize, 0.5d * DirectionArrowSize ),
					new Point2d( 0.35d * DirectionArrowSize, 0.0d ),
					new Point2d( 0.35d * -DirectionArrowSize, 0.5d * -DirectionArrowSize ),
					new Point2d( 0.35d * -DirectionArrowSize, 0.5d * DirectionArrowSize )
				) ),
				Brushes.Common[PatternBrush.MeasureLine],
				BasicElementFlags.None,
				GeometryDrawMethod.Stroked,
				1.0f,
				GeometryStrokeWidthOptions.UseStrokeWidthFromView
			);
			_directionArrowRenderDescription = new RenderDescription( directionArrow ) {
				Flags = RenderDescriptionFlags.None,
				ZOrder = PatternRenderingZOrders.Mark
			};
			// Must come after the render description exists, because it writes the transforms and
			// visibility into it.
			SetDirectionArrowTransforms();

			// Panel content refreshing is switched off only for the deselection step and switched
			// back on right after.
			IsRefreshingPanelContentAllowed = false;
			DeselectUnusableEntityTypes();
			IsRefreshingPanelContentAllowed = true;
			// Direction mode cannot use discrete entities, so they are dimmed from the start when
			// the tool opens in that mode.
			if ( _toolMode == PlotPriorityToolMode.ChangingElementDirection ) {
				DimUnusableEntityTypes( EntityVisualBuildOptions.DynamicEntities, false );
			}

			// Passing the current mode as the old mode gives a fresh setup. Selection mode only
			// installs its actions. The other two modes see an old mode different from their
			// counterpart, so each runs `SetupClickingMode`.
			SetupInteractionMode( _toolMode );
			SelectionCenterPoint.IsEnabled = false;
			Canvas.RequestChanges( GetPriorityNumbersParameter() );
			Canvas.AddRenderDescription( _directionArrowRenderDescription );
		}

		#endregion

		/// <summary>
		/// Removes the arrows. For the two clicking modes it restores the point rendering groups
		/// that `SetupClickingMode` took away. The active mode and arrow setting are stored so the
		/// tool reopens the same way.
		/// </summary>
		public override void Cleanup() {
			Canvas.RemoveRenderDescription( _directionArrowRenderDescription, true );
			SelectionAssistant.IsBypassingSelectionStateCheck = false;

			if ( _toolMode == PlotPriorityToolMode.AssignPriorityByClicking
			     || _toolMode == PlotPriorityToolMode.ChangingElementDirection ) {
				Canvas.AddRenderingGroups( PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints );
			}

			Settings.ToolMode = _toolMode;
			Settings.IsShowingElementDirection = _isShowingElementDirection;

			base.Cleanup();
		}

		#region EditingTool

		public override string Name => Core.Properties.Resources.PlotSetupToolName;

		public override string Description => Core.Properties.Resources.PlotSetupToolDescription;

		public override string ImageName => "PlotSetup";

		public PlotPriorityToolSettings Settings { get; }

		/// <summary>
		/// In both numbering modes, only entities of an open perimeter are refused. Direction mode
		/// also refuses every `DiscreteEntity`. Any other mode value throws.
		/// </summary>
		protected override bool IsEntityTypeUsable( Entity entity ) {
			switch ( _toolMode ) {
				case PlotPriorityToolMode.AssignPriorityBySelection:
				case PlotPriorityToolMode.AssignPriorityByClicking: {
					if ( EntityGroupResult.Perimeter.Contains( entity )
					     && !EntityGroupResult.PerimeterIsClosed ) {
						return false;
					}
					break;
				}

				case PlotPriorityToolMode.ChangingElementDirection:
					if ( entity is DiscreteEntity
					     || ( EntityGroupResult.Perimeter.Contains( entity )
					          && !EntityGroupResult.PerimeterIsClosed ) ) {
						return false;
					}
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
			return true;
		}

		/// <summary>
		/// The selection assistant is limited to detection, and `IsEntityTypeUsable` filters it, so
		/// `ClosestEntity` is only ever an entity the current mode can act on.
		/// </summary>
		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() {
			return new SelectionAssistantConfiguration {
				AssistantMode = SelectionAssistantMode.DetectionOnly,
				DetectInteractivePoints = false,
				FilterFunction = IsEntityTypeUsable
			};
		}

		#endregion

		/// <summary>
		/// Undoes whatever the old mode installed, then continues with `goto case` into the shared
		/// selection setup. When the old mode is already selection, which happens only on the
		/// constructor's call, nothing is removed.
		/// </summary>
		private void SetupForAssignmentBySelection( PlotPriorityToolMode oldMode ) {
			switch ( oldMode ) {
				case PlotPriorityToolMode.AssignPriorityByClicking:
					ProfileManager.RemoveProfiles( AddPriorityNumberPressedProfiles );
					ProfileManager.RemoveProfiles( AddPriorityNumberReleasedProfiles );
					ProfileManager.RemoveProfiles( RemovePriorityNumberPressedProfiles );
					ProfileManager.RemoveProfiles( RemovePriorityNumberReleasedProfiles );
					goto case PlotPriorityToolMode.AssignPriorityBySelection; // fall to -> case PlotPriorityToolMode.AssignPriorityBySelection

				case PlotPriorityToolMode.ChangingElementDirection:
					ProfileManager.RemoveProfiles( ReverseElementDirectionPressedProfiles );
					ProfileManager.RemoveProfiles( ReverseElementDirectionReleasedProfiles );
					goto case PlotPriorityToolMode.AssignPriorityBySelection; // fall to -> case PlotPriorityToolMode.AssignPriorityBySelection

				case PlotPriorityToolMode.AssignPriorityBySelection:
					SelectionAssistant.InstallDefaultSelectionActions( this );
					InstallAction( new CutEntities( Editor, false ) );
					InstallAction( new CopyEntities( Editor, false ) );
					InstallAction( new PasteEntities( Editor, false ) );
					InstallAction( new ClearPseudoClipboard( Editor, false ) );
					InstallAction( new RemoveEntities( Editor ) );
					InstallAction( new ReverseEntities( Editor, false ) );
					InstallAction( new BreakAtCorners( Editor ) );
					InstallAction( new FinalizeOperation( Editor ) );

					// Reverses `SetupClickingMode`: selected entities are highlighted again and
					// the selection state check is no longer bypassed.
					if ( EditingSource.SettingsSource.PatternEditorSettings.KeepElementsHighlightedWhenSelected ) {
						foreach ( var entity in EntityVisuals.SelectedInteractive ) {
							EntityVisuals[entity].HighlightGeometry( EditingSource.SettingsSource.PatternEditorSettings, true );
						}

						SelectionAssistant.IsBypassingSelectionStateCheck = false;
					}

					Canvas.AddRenderingGroups( PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints );

					ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;
					break;

				default:
					throw new ArgumentOutOfRangeException( nameof(oldMode), oldMode, null );
			}
		}

		/// <summary>
		/// Shared by both clicking modes: removes the default selection actions and the eight
		/// clipboard/edit actions, un-highlights the selection, bypasses the selection state check,
		/// hides geometry and notch points and disables the context menu.
		/// </summary>
		private void SetupClickingMode() {
			SelectionAssistant.UninstallDefaultSelectionActions( this );
			UninstallActions(
				typeof(CutEntities),
				typeof(CopyEntities),
				typeof(PasteEntities),
				typeof(ClearPseudoClipboard),
				typeof(RemoveEntities),
				typeof(ReverseEntities),
				typeof(BreakAtCorners),
				typeof(FinalizeOperation)
			);

			if ( EditingSource.SettingsSource.PatternEditorSettings.KeepElementsHighlightedWhenSelected ) {
				foreach ( var entity in EntityVisuals.SelectedInteractive ) {
					EntityVisuals[entity].HighlightGeometry( EditingSource.SettingsSource.PatternEditorSettings, false );
				}

				SelectionAssistant.IsBypassingSelectionStateCheck = true;
			}

			Canvas.RemoveRenderingGroups( PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints );

			ContextMenuOpeningMode = ContextMenuOpeningMode.Disabled;
		}

		/// <summary>
		/// Coming from direction mode, the clicking-mode setup is already in place, so only the
		/// reverse profiles are swapped out. From selection mode, or on the constructor's call, the
		/// full `SetupClickingMode` runs.
		/// </summary>
		private void SetupForAssignmentByClicking( PlotPriorityToolMode oldMode ) {
			ProfileManager.AddProfiles( AddPriorityNumberPressedProfiles, AddPriorityNumberPressed );
			ProfileManager.AddProfiles( AddPriorityNumberReleasedProfiles, AddPriorityNumberReleased );
			ProfileManager.AddProfiles( RemovePriorityNumberPressedProfiles, RemovePriorityNumberPressed );
			ProfileManager.AddProfiles( RemovePriorityNumberReleasedProfiles, RemovePriorityNumberReleased );

			if ( oldMode == PlotPriorityToolMode.ChangingElementDirection ) {
				ProfileManager.RemoveProfiles( ReverseElementDirectionPressedProfiles );
				ProfileManager.RemoveProfiles( ReverseElementDirectionReleasedProfiles );
			} else {
				SetupClickingMode();
			}
		}

		/// <summary>
		/// The mirror of `SetupForAssignmentByClicking`: when coming from click-numbering, only the
		/// numbering profiles are removed; otherwise the shared clicking setup runs.
		/// </summary>
		private void SetupForChangingElementDirection( PlotPriorityToolMode oldMode ) {
			ProfileManager.AddProfiles( ReverseElementDirectionPressedProfiles, ReverseElementDirectionPressed );
			ProfileManager.AddProfiles( ReverseElementDirectionReleasedProfiles, ReverseElementDirectionReleased );

			if ( oldMode == PlotPriorityToolMode.AssignPriorityByClicking ) {
				ProfileManager.RemoveProfiles( AddPriorityNumberPressedProfiles );
				ProfileManager.RemoveProfiles( AddPriorityNumberReleasedProfiles );
				ProfileManager.RemoveProfiles( RemovePriorityNumberPressedProfiles );
				ProfileManager.RemoveProfiles( RemovePriorityNumberReleasedProfiles );
			} else {
				SetupClickingMode();
			}
		}

		/// <summary>
		/// Dispatches on the new mode already stored in `_toolMode`, so callers must update the
		/// field before calling this.
		/// </summary>
		private void SetupInteractionMode( PlotPriorityToolMode oldMode ) {
			switch ( _toolMode ) {
				case PlotPriorityToolMode.AssignPriorityBySelection:
					SetupForAssignmentBySelection( oldMode );
					break;

				case PlotPriorityToolMode.AssignPriorityByClicking:
					SetupForAssignmentByClicking( oldMode );
					break;

				case PlotPriorityToolMode.ChangingElementDirection:
					SetupForChangingElementDirection( oldMode );
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public bool IsAssigningPrioritiesBySelection {
			get { return _toolMode == PlotPriorityToolMode.AssignPriorityBySelection; }
			set {
				// Setting false, or re-selecting the active mode, does nothing, so these three
				// properties act like radio buttons that only switch when one is set true.
				if ( !value || _toolMode == PlotPriorityToolMode.AssignPriorityBySelection ) return;

				var oldMode = _toolMode;
				_toolMode = PlotPriorityToolMode.AssignPriorityBySelection;

				RaisePropertyChanged( () => IsAssigningPrioritiesBySelection );
				SetupInteractionMode( oldMode );
				// Undoes any dimming left by direction mode.
				RestoreDimmedEntityTypes( true );
			}
		}

		public bool IsAssigningPrioritiesByClicking {
			get { return _toolMode == PlotPriorityToolMode.AssignPriorityByClicking; }
			set {
				if ( !value || _toolMode == PlotPriorityToolMode.AssignPriorityByClicking ) return;

				var oldMode = _toolMode;
				_toolMode = PlotPriorityToolMode.AssignPriorityByClicking;

				RaisePropertyChanged( () => IsAssigningPrioritiesByClicking );
				SetupInteractionMode( oldMode );
				RestoreDimmedEntityTypes( true );
			}
		}

		public bool IsChangingElementDirection {
			get { return _toolMode == PlotPriorityToolMode.ChangingElementDirection; }
			set {
				if ( !value || _toolMode == PlotPriorityToolMode.ChangingElementDirection ) return;

				var oldMode = _toolMode;
				_toolMode = PlotPriorityToolMode.ChangingElementDirection;

				RaisePropertyChanged( () => IsChangingElementDirection );
				SetupInteractionMode( oldMode );
				// Discrete entities cannot be reversed, so they are dropped from the selection and
				// dimmed when entering this mode.
				DeselectUnusableEntityTypes();
				DimUnusableEntityTypes( EntityVisualBuildOptions.DynamicEntities, true );
			}
		}

		public int PriorityNumber {
			get => _priorityNumber;
			// Goes through `Set` so bound views see counter changes, including the post-increments
			// in `AssignPriorityToSelected` and `AddPriorityNumberReleased`.
			set => Set( () => PriorityNumber, ref _priorityNumber, value );
		}

		/// <summary>
		/// Continuous entities only. When the perimeter is not derived, perimeter entities get no
		/// arrows.
		/// </summary>
		private IEnumerable<ContinuousEntity> GetEntitiesForDirectionArrows() {
			return EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived
				? EntityGroupResult.AllEntities.OfType<ContinuousEntity>() // PerimeterType.Closed
				: EntityGroupResult.AllEntities.OfType<ContinuousEntity>().Except( EntityGroupResult.Perimeter ); // PerimeterType.Open
		}

		public bool IsShowingElementDirection {
			get => _isShowingElementDirection;
			set {
				Set( () => IsShowingElementDirection, ref _isShowingElementDirection, value );

				// Direction mode is unusable without arrows, so hiding them falls back to
				// selection mode before the arrows are rebuilt.
				if ( value == false && _toolMode == PlotPriorityToolMode.ChangingElementDirection )
					IsAssigningPrioritiesBySelection = true;
				SetDirectionArrowTransforms();
				Canvas.Render();
			}
		}

		/// <summary>
		/// In the row-vector convention, rotation is applied first, about the arrow's own origin,
		/// then translation moves it onto the element.
		/// </summary>
		private static Matrix3x2 GetDirectionArrowTransform( Point2d position, double rotation ) => Matrix3x2.Rotation( ( float )( rotation ) ) * Matrix3x2.Translation( position.ToVector2() );

		/// <summary>
		/// Circles, ellipses and generic continuous entities get one arrow at half their arc
		/// length. Poly and rectangle entities get one arrow at each segment centre. The general
		/// `ContinuousEntity` case comes last, so an entity matching an earlier case never reaches
		/// it. Entities matching no case yield nothing.
		/// </summary>
		private static IEnumerable<Matrix3x2> GetDirectionArrowTransforms( Entity entity ) {
			switch ( entity ) {
				case CircleEntity circle: {
					var point = circle.GetPointAtDistance( circle.GetArcLength() / 2.0d, 0.005d );
					double tangent = EntityHelpers.GetTangentAngle( entity, point );
					yield return GetDirectionArrowTransform( point, tangent );
					break;
				}
				case EllipseEntity ellipse: {
					var point = ellipse.GetPointAtDistance( ellipse.GetArcLength() / 2.0d, 0.005d );
					double tangent = EntityHelpers.GetTangentAngle( entity, point );
					yield return GetDirectionArrowTransform( point, tangent );
					break;
				}
				case PolyEntity poly: {
					foreach ( var segment in poly.Geometry.Segments ) {
						var point = segment.Center();
						double tangent = EntityHelpers.GetTangentAngle( entity, point );
						yield return GetDirectionArrowTransform( point, tangent );
					}

					break;
				}
				case RectangleEntity rectangle: {
					foreach ( var segment in rectangle.AsPoly.Geometry.Segments ) {
						var point = segment.Center();
						double tangent = EntityHelpers.GetTangentAngle( entity, point );
						yield return GetDirectionArrowTransform( point, tangent );
					}

					break;
				}
				case ContinuousEntity continuous: {
					var point = continuous.GetPointAtDistance( continuous.GetArcLength() / 2.0d, 0.005d );
					double tangent = EntityHelpers.GetTangentAngle( entity, point );
					yield return GetDirectionArrowTransform( point, tangent );
					break;
				}
			}
		}

		/// <summary>
		/// Entities are processed in parallel, so results go into a thread-safe bag and their order
		/// is not kept. This is harmless because every arrow is identical. Null input returns null.
		/// </summary>
		private static ConcurrentBag<Matrix3x2> BuildDirectionArrowTransforms( IEnumerable<Entity> entities ) {
			if ( entities == null ) return null;
			var transforms = new ConcurrentBag<Matrix3x2>();
			Parallel.ForEach( entities, entity => {
				foreach ( var transform in GetDirectionArrowTransforms( entity ) )
					transforms.Add( transform );
			} );
			return transforms;
		}

		private void SetDirectionArrowTransforms() {
			// Hidden arrows keep no transform list, so nothing is computed while they are off.
			_directionArrowRenderDescription.Element.MultipleRenders = _isShowingElementDirection ? BuildDirectionArrowTransforms( GetEntitiesForDirectionArrows() ).ToList() : null;
			_directionArrowRenderDescription.IsVisible = _isShowingElementDirection;
		}

		/// <summary>
		/// Only entities with a positive order get a number drawn.
		/// </summary>
		private BuildPriorityNumbersParameter GetPriorityNumbersParameter() => new BuildPriorityNumbersParameter( EntityVisuals.Interactive.Where( e => e.Order > 0 ) );

		/// <summary>
		/// Safe to call repeatedly: after the first removal the key is null and later calls return
		/// at once.
		/// </summary>
		private void ClearPriorityNumbers() {
			if ( _priorityNumberCollectionKey == null ) return;
			Canvas.RemoveRenderDescriptions( _priorityNumberCollectionKey, true );
			_priorityNumberCollectionKey = null;
		}

		/// <summary>
		/// A unit X vector rotated by the tangent plus a quarter turn, so the text is pushed
		/// sideways off the element by `DefaultFontPadding`, in view space.
		/// </summary>
		private Vector2 GetViewSpaceDisplacement( double tangentAngle ) => ( new Point2d( 1.0d, 0.0d ).Rotate( tangentAngle + CallabexMath.HalfPI ) * DefaultFontPadding ).ToVector2();

		/// <summary>
		/// Closed shapes and discrete entities are labelled at the left middle of their extent; for
		/// example, a circle centred at (10, 5) with radius 2 is labelled at (8, 5). Other
		/// continuous entities are labelled at their arc midpoint, offset across their tangent.
		/// Anything else sits at its bounds centre with no offset.
		/// </summary>
		private (Point2d Position, Vector2? ViewSpaceDisplacement) GetPriorityNumberPosition( Entity entity ) {
			switch ( entity ) {
				case CircleEntity circle:
					return ( circle.Center - new Point2d( circle.Radius, 0.0d ), GetViewSpaceDisplacement( CallabexMath.HalfPI ) );

				case EllipseEntity ellipse:
					return ( ellipse.Center - new Point2d( ellipse.A, 0.0d ), GetViewSpaceDisplacement( CallabexMath.HalfPI ) );

				case RectangleEntity rectangle:
					return ( rectangle.GetBounds().Center - new Point2d( rectangle.GetBounds().Width / 2.0d, 0.0d ), GetViewSpaceDisplacement( CallabexMath.HalfPI ) );

				case ContinuousEntity continuous: {
					var position = continuous.GetPointAtDistance( continuous.GetArcLength() / 2.0d, 0.005d );
					double tangent = EntityHelpers.GetTangentAngle( continuous, position );
					return ( position, GetViewSpaceDisplacement( tangent ) );
				}

				case DiscreteEntity discrete:
					return ( discrete.GetBounds().Center - new Point2d( discrete.GetBounds().Width / 2.0d, 0.0d ), GetViewSpaceDisplacement( CallabexMath.HalfPI ) );

				default:
					return ( entity.GetBounds().Center, null );
			}
		}

		/// <summary>
		/// Text centred on the entity position, scaled with the view, with the sideways offset
		/// applied in view space.
		/// </summary>
		private RenderDescription BuildPriorityNumberRenderDescription( int priorityNumber, Point2d position, Vector2? viewSpaceDisplacement ) => new RenderDescription(
			new TextElement(
				Canvas,
				Matrix3x2.Translation( position.ToVector2() ),
				priorityNumber.ToString(),
				DefaultFontFamily,
				DefaultFontSize,
				Brushes.Common[PatternBrush.MeasureText],
				BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly,
				FontWeight.Normal,
				FontStyle.Normal,
				TextElementHorizontalAlignment.Center,
				TextElementVerticalAlignment.Center
			) {
				BackgroundFlags = TextElementBackgroundFlags.None,
				BackgroundFillBrush = Brushes.Common[PatternBrush.Background],
				BackgroundPadding = new Vector2( 3.0f, 2.0f ),
				ViewSpaceDisplacement = viewSpaceDisplacement
			}
		) {
			AntialiasMode = AntialiasMode.PerPrimitive,
			ZOrder = PatternRenderingZOrders.Text
		};

		private void BuildPriorityNumbers( BuildPriorityNumbersParameter parameter ) {
			// Old numbers are always cleared first, so each request fully replaces what is drawn,
			// even when the new list is empty.
			ClearPriorityNumbers();

			if ( !parameter.Entities.Any() ) return;
			var renderDescriptions = new List<RenderDescription>();

			foreach ( var entity in parameter.Entities ) {
				if ( entity.Order < 1 ) continue;
				var (position, viewSpaceDisplacement) = GetPriorityNumberPosition( entity );
				var renderDescription = BuildPriorityNumberRenderDescription( entity.Order, position, viewSpaceDisplacement );
				renderDescriptions.Add( renderDescription );
			}

			if ( !renderDescriptions.Any() ) return;
			// A fresh key is made only when there is something to add, keeping the key null
			// whenever the canvas holds no numbers.
			_priorityNumberCollectionKey = new object();
			Canvas.AddRenderDescriptions( renderDescriptions, collectionKey: _priorityNumberCollectionKey );
		}

		#region ICanvasClient

		/// <summary>
		/// Priority numbers are built and removed only here, when the canvas acts on a requested
		/// change, rather than directly by the code that asks for them.
		/// </summary>
		protected override void Canvas_ChangesRequested( object sender, ChangesRequested e ) {
			if ( e.Parameter is BuildPriorityNumbersParameter parameter )
				BuildPriorityNumbers( parameter );
			else if ( e.Parameter is DestroyVisualPreviewParameter )
				ClearPriorityNumbers();
		}

		#endregion

		#region IEditorClient

		protected override void Editor_ChangesCompleted( object sender, ChangesCompletedEventArgs e ) {
			// Any edit can reverse or reshape elements, so arrow positions and angles are
			// recomputed after every completed change.
			SetDirectionArrowTransforms();

			// Hover highlighting is only managed in the two clicking modes and only when the
			// keep-highlighted setting is on; the entity nearest the cursor is highlighted and the
			// others are not.
			if ( !EditingSource.SettingsSource.PatternEditorSettings.KeepElementsHighlightedWhenSelected || _toolMode == PlotPriorityToolMode.AssignPriorityBySelection ) return;

			foreach ( var entity in EntityVisuals.SelectedInteractive ) {
				EntityVisuals[entity].HighlightGeometry( EditingSource.SettingsSource.PatternEditorSettings, SelectionAssistant.ClosestEntity.References( entity ) );
			}

			if ( e.IsInitialRequested && _toolMode == PlotPriorityToolMode.ChangingElementDirection ) {
				DimUnusableEntityTypes( EntityVisualBuildOptions.DynamicEntities, false );
			}

			Canvas.Render();
		}

		#endregion

		protected override void RebuildVisualPreview() {
			// Numbers are only requested once the tool is initialized; the constructor makes its
			// own first request.
			if ( !IsInitialized ) return;
			// Rebuild priority numbers
			Canvas.RequestChanges( GetPriorityNumbersParameter() );
		}

		/// <summary>
		/// Every selected entity gets the same number and the counter advances once: with the
		/// counter at 4 and three entities selected, all three become 4 and the counter becomes 5.
		/// </summary>
		private void AssignPriorityToSelected() {
			if ( !CanAssignPriorityToSelected() ) return;

			// Undoable code:
			var oldEntities = EntityVisuals.SelectedInteractive.ToList().AsReadOnly();
			var newEntities = oldEntities.Select( e => e.With( order: _priorityNumber ) ).ToList().AsReadOnly();
			var report = new PlotPriorityToolReport( oldEntities, newEntities );
			ReplaceEntities( oldEntities, newEntities, report, false, true );

			PriorityNumber++;
		}

		/// <summary>
		/// The counter must be positive, so an order below 1 is never written this way.
		/// </summary>
		private bool CanAssignPriorityToSelected() {
			return EntityVisuals.SelectedInteractive.Any()
			       && _priorityNumber > 0
			       && _toolMode == PlotPriorityToolMode.AssignPriorityBySelection;
		}

		public RelayCommand AssignPriorityToSelectedCommand => _assignPriorityToSelectedCommand
		                                                       ?? ( _assignPriorityToSelectedCommand = new RelayCommand( AssignPriorityToSelected, CanAssignPriorityToSelected ) );

		/// <summary>
		/// Writes -1 to every selected entity, including those that had no priority.
		/// </summary>
		private void ClearPriorityFromSelected() {
			if ( !CanClearPriorityFromSelected() ) return;

			// Undoable code:
			var oldEntities = EntityVisuals.SelectedInteractive.ToList().AsReadOnly();
			var newEntities = oldEntities.Select( e => e.With( order: -1 ) ).ToList().AsReadOnly();
			var report = new PlotPriorityToolReport( oldEntities );
			ReplaceEntities( oldEntities, newEntities, report, false, true );
		}

		/// <summary>
		/// Only offered when at least one selected entity actually has a priority.
		/// </summary>
		private bool CanClearPriorityFromSelected() {
			return EntityVisuals.SelectedInteractive.Any( e => e.Order > 0 )
			       && _toolMode == PlotPriorityToolMode.AssignPriorityBySelection;
		}

		public RelayCommand ClearPriorityFromSelectedCommand => _clearPriorityFromSelectedCommand
		                                                        ?? ( _clearPriorityFromSelectedCommand = new RelayCommand( ClearPriorityFromSelected, CanClearPriorityFromSelected ) );

		private void ResetSequentialCounter() {
			if ( !CanResetSequentialCounter() ) return;
			PriorityNumber = 1;
		}

		private bool CanResetSequentialCounter() {
			// Already at 1, there is nothing to reset.
			return PriorityNumber > 1;
		}

		public RelayCommand ResetSequentialCounterCommand => _resetSequentialCounterCommand
		                                                     ?? ( _resetSequentialCounterCommand = new RelayCommand( ResetSequentialCounter, CanResetSequentialCounter ) );

		private void JumpToHighestPriority() {
			if ( !CanJumpToHighestPriorityCommand() ) return;
			// Uses every entity visual key, not only interactive ones: a highest order of 7 sets
			// the counter to 8.
			PriorityNumber = EntityVisuals.Max( e => e.Key.Order ) + 1;
		}

		/// <summary>
		/// Disabled when no order is above 1, or when the counter already equals the highest order
		/// plus one.
		/// </summary>
		private bool CanJumpToHighestPriorityCommand() {
			return EntityVisuals.Any()
			       && ( EntityVisuals.Max( e => e.Key.Order ) > 1 )
			       && ( PriorityNumber != EntityVisuals.Max( e => e.Key.Order ) + 1 );
		}

		public RelayCommand JumpToHighestPriorityCommand => _jumpToHighestPriorityCommand
		                                                    ?? ( _jumpToHighestPriorityCommand = new RelayCommand( JumpToHighestPriority, CanJumpToHighestPriorityCommand ) );

		/// <summary>
		/// Clears the priority of every interactive entity in one undoable replacement.
		/// </summary>
		private void ResetAllPriorities() {
			if ( !CanResetAllPriorities() ) return;

			// Undoable code:
			var oldEntities = EntityVisuals.Interactive.ToList().AsReadOnly();
			var newEntities = oldEntities.Select( e => e.With( order: -1 ) ).ToList().AsReadOnly();
			var report = new PlotPriorityToolReport( oldEntities );
			ReplaceEntities( oldEntities, newEntities, report, false, true );
		}

		private bool CanResetAllPriorities() {
			return EntityVisuals.Interactive.Any( e => e.Order > 0 );
		}

		public RelayCommand ResetAllPrioritiesCommand => _resetAllPrioritiesCommand
		                                                 ?? ( _resetAllPrioritiesCommand = new RelayCommand( ResetAllPriorities, CanResetAllPriorities ) );

		/// <summary>
		/// The press only records a `ButtonPressed` state when not busy and the closest entity has
		/// a visual. The release handler acts only in that state, so a release without a valid
		/// press does nothing.
		/// </summary>
		private void AddPriorityNumberPressed( ProfileData data ) {
			if ( IsBusy || SelectionAssistant.ClosestEntity == null || !EntityVisuals.ContainsKey( SelectionAssistant.ClosestEntity ) ) return;

			CurrentState = new ButtonPressed( true );
		}

		public IEnumerable<Profile> AddPriorityNumberPressedProfiles {
			get {
				yield return new MouseProfile(
					nameof(AddPriorityNumberPressed),
					MouseEvent.MouseDown,
					MouseButtonState.Pressed,
					MouseButtonState.Released
				);
			}
		}

		/// <summary>
		/// Returns to idle before editing, so a second release cannot act again. An entity that
		/// became null between press and release is ignored.
		/// </summary>
		private void AddPriorityNumberReleased( ProfileData data ) {
			if ( !( CurrentState is ButtonPressed ) ) return;
			Idle();

			if ( SelectionAssistant.ClosestEntity == null ) return;

			// Undoable code:
			var newEntity = SelectionAssistant.ClosestEntity.With( order: PriorityNumber++ );
			var report = new PlotPriorityToolReport( new[] { SelectionAssistant.ClosestEntity }, new[] { newEntity } );
			ReplaceEntity( SelectionAssistant.ClosestEntity, newEntity, report, true );
		}

		/// <summary>
		/// The same id is registered for a plain left release and for the One, Two and Three states
		/// of `AllModifiers`, so the release is handled under each of those modifier states.
		/// </summary>
		public IEnumerable<Profile> AddPriorityNumberReleasedProfiles {
			get {
				yield return new MouseProfile(
					id: nameof(AddPriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left
				);

				yield return new ModifierMouseProfile(
					id: nameof(AddPriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.One
				);

				yield return new ModifierMouseProfile(
					id: nameof(AddPriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.Two
				);

				yield return new ModifierMouseProfile(
					id: nameof(AddPriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.Three
				);
			}
		}

		/// <summary>
		/// The same press guard as numbering, used by the right-button path.
		/// </summary>
		private void RemovePriorityNumberPressed( ProfileData data ) {
			if ( IsBusy || SelectionAssistant.ClosestEntity == null || !EntityVisuals.ContainsKey( SelectionAssistant.ClosestEntity ) ) return;

			CurrentState = new ButtonPressed( true );
		}

		public IEnumerable<Profile> RemovePriorityNumberPressedProfiles {
			get {
				yield return new MouseProfile(
					nameof(RemovePriorityNumberPressed),
					MouseEvent.MouseDown,
					MouseButtonState.Released,
					MouseButtonState.Pressed
				);
			}
		}

		/// <summary>
		/// Clears the closest entity's priority to -1 after a matching press; the report only gets
		/// the new entity.
		/// </summary>
		private void RemovePriorityNumberReleased( ProfileData data ) {
			if ( !( CurrentState is ButtonPressed ) ) return;
			Idle();

			if ( SelectionAssistant.ClosestEntity == null ) return;

			// Undoable code:
			var newEntity = SelectionAssistant.ClosestEntity.With( order: -1 );
			var report = new PlotPriorityToolReport( new[] { newEntity } );
			ReplaceEntity( SelectionAssistant.ClosestEntity, newEntity, report, true );
		}

		/// <summary>
		/// The right-button counterpart of the numbering release profiles, with the same four
		/// modifier variants.
		/// </summary>
		public IEnumerable<Profile> RemovePriorityNumberReleasedProfiles {
			get {
				yield return new MouseProfile(
					id: nameof(RemovePriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Right
				);

				yield return new ModifierMouseProfile(
					id: nameof(RemovePriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Right,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.One
				);

				yield return new ModifierMouseProfile(
					id: nameof(RemovePriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Right,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.Two
				);

				yield return new ModifierMouseProfile(
					id: nameof(RemovePriorityNumberReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Right,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.Three
				);
			}
		}

		/// <summary>
		/// The same press guard, used in direction mode.
		/// </summary>
		private void ReverseElementDirectionPressed( ProfileData data ) {
			if ( IsBusy || SelectionAssistant.ClosestEntity == null || !EntityVisuals.ContainsKey( SelectionAssistant.ClosestEntity ) ) return;

			CurrentState = new ButtonPressed( true );
		}

		public IEnumerable<Profile> ReverseElementDirectionPressedProfiles {
			get {
				yield return new MouseProfile(
					nameof(ReverseElementDirectionPressed),
					MouseEvent.MouseDown,
					MouseButtonState.Pressed,
					MouseButtonState.Released
				);
			}
		}

		/// <summary>
		/// `ReverseEntities` in this file refers to the action class through the alias at the top,
		/// so the feature is named in full here. The new arrows appear through
		/// `Editor_ChangesCompleted`.
		/// </summary>
		private void ReverseElementDirectionReleased( ProfileData data ) {
			if ( !( CurrentState is ButtonPressed ) ) return;
			Idle();

			if ( SelectionAssistant.ClosestEntity == null ) return;

			// Undoable code:
			var oldEntity = SelectionAssistant.ClosestEntity;
			var newEntity = Features.ReverseEntities.ReverseEntity( oldEntity );
			var report = new ReverseEntitiesReport( new[] { oldEntity }, new[] { newEntity } );
			ReplaceEntity( oldEntity, newEntity, report, true );
		}

		/// <summary>
		/// The same four left-release profiles as click numbering. The two sets are never installed
		/// together, because switching modes swaps them.
		/// </summary>
		public IEnumerable<Profile> ReverseElementDirectionReleasedProfiles {
			get {
				yield return new MouseProfile(
					id: nameof(ReverseElementDirectionReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left
				);

				yield return new ModifierMouseProfile(
					id: nameof(ReverseElementDirectionReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.One
				);

				yield return new ModifierMouseProfile(
					id: nameof(ReverseElementDirectionReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.Two
				);

				yield return new ModifierMouseProfile(
					id: nameof(ReverseElementDirectionReleased),
					mouseEvent: MouseEvent.MouseUp,
					changedButton: MouseButton.Left,
					modifiers: ModifierMouseProfile.AllModifiers,
					modifierState: ModifierKeyState.Three
				);
			}
		}

		#region HelpTextBar

		/// <summary>
		/// Accept does nothing and `CanAccept` is false, so the help bar never offers an accept
		/// step for this tool.
		/// </summary>
		protected override void Accept( ProfileData data = null ) {
			// No overrideable accept semantic
		}

		protected override bool CanAccept() {
			return false;
		}

		/// <summary>
		/// Help entries for the left mouse button, Tab and Esc, with their texts from resources.
		/// </summary>
		protected override IEnumerable<object> GetHelpTextItems() {
			yield return new HelpTextItem( "LMB", Resources.PlotPriorityToolHelpTextForLmb );
			yield return new HelpTextItem( "Tab", Resources.FocusPropertiesHelpText );
			yield return new HelpTextItem( "Esc", Resources.ActivateSelectorHelpText );
		}

		#endregion
	}
}
