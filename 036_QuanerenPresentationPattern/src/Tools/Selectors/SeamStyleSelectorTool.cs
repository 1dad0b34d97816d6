/*
 * Lets the user pick seam corners on the pattern canvas and set a seam style (square or slant) on
 * the ends of the two entities that meet at each picked corner. The constructor binds input
 * profiles to handlers, hides the point rendering groups and builds one SeamCornerVisual per
 * distinct corner found between seamed interactive entities; Cleanup removes those visuals and
 * restores the groups. Hover, click, shift-click, marquee and Ctrl+A handlers flip IsSelected on
 * the entries of _visuals, then SetSeamStyleFromSelectionState syncs SelectedSeamStyle and
 * IsSeamStylesEnabled. Setting SelectedSeamStyle writes the new styles back through
 * ReplaceEntities, and when editor changes complete the visuals are rebuilt and the selection
 * restored by position.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using PatternResources = Quaneren.Presentation.Pattern.Properties.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;
using Mouse = System.Windows.Input.Mouse;

namespace Quaneren.Presentation.Pattern.Tools.Selectors
{
	/// <summary>
	/// Alters a style of a set of corners.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public sealed class SeamStyleSelectorTool : EditingTool
	{
		#region Fields

		/// <summary>
		/// The unselected corner under the cursor whose highlight is currently shown; DetectCorner
		/// sets and clears it, and SelectCorner selects it and then clears it.
		/// </summary>
		private SeamCornerVisual _closestSeamCornerVisual;
		/// <summary>
		/// Backing field for SelectedSeamStyle; null when no corner is selected or the selected
		/// corners do not all share one style.
		/// </summary>
		private SeamStyle? _selectedSeamStyle;
		/// <summary>
		/// Visuals for the current corners, replaced as a whole by BuildCornerVisuals through the
		/// canvas dispatcher; every selection handler reads or updates IsSelected on these entries.
		/// </summary>
		private List<SeamCornerVisual> _visuals = new List<SeamCornerVisual>();

		#endregion Fields

		#region Constructors

		/// <summary>
		/// This constructor is only used to create SeamStyleSelectorTool instances dynamically at startup.<para/>
		/// Note: Do not use it to create SeamStyleSelectorTool instances.
		/// </summary>
		public SeamStyleSelectorTool( IEditor editor )
			: base( editor,
				  "https://help.example/docs/pattern-editor/toolbar/seams?section=seam-corner-styles",
				  EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection,
				  int.MaxValue,
				  SelectionVisibilityFlags.AllExceptSnapPoints )
		{
			// Each call binds the gestures yielded by a profile property to its handler; the
			// profiles name their handler with nameof, so renaming a handler keeps the pair in
			// step.
			ProfileManager.AddProfiles( DetectCornerProfiles, DetectCorner );
			ProfileManager.AddProfiles( SelectCornerProfiles, SelectCorner );
			ProfileManager.AddProfiles( EnableSelectingMultipleCornersProfiles, EnableSelectingMultipleCorners );
			ProfileManager.AddProfiles( DisableSelectingMultipleCornersProfiles, DisableSelectingMultipleCorners );
			ProfileManager.AddProfiles( SelectCornersByMarqueeProfiles, SelectCornersByMarquee );
			ProfileManager.AddProfiles( SelectAllCornersProfiles, SelectAllCorners );

			InstallAction( new ResizeSelectionMarquee( editor ) );

			ContextMenuOpeningMode = ContextMenuOpeningMode.Disabled;

			// Cleanup adds exactly these two groups back, so any group removed here must also be
			// restored there.
			Canvas.RemoveRenderingGroups( PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints ); // Add back when done

			BuildCornerVisuals();
		}

		#endregion Constructors

		#region Methods

		public override void Cleanup()
		{
			// Clearing is wrapped in a change request because ClearCornerVisuals returns at once
			// unless Canvas.IsRequestingChanges is true.
			Canvas.RequestChanges( new LocalFunctionParameter( ClearCornerVisuals ) );
			Canvas.AddRenderingGroups( PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints );
			base.Cleanup();
		}

		#endregion Methods

		public override string Name { get { return CoreResources.SeamSelectorTool; } }

		public override string Description { get { return CoreResources.SeamSelectorToolDescription; } }

		public override string ImageName { get { return "SeamSelector"; } }

		/// <summary>
		/// Order matters: GetSeamStyleFromSelectionState returns the first style in this sequence
		/// that every selected corner shares.
		/// </summary>
		public IEnumerable<SeamStyle> SeamStyles
		{
			get
			{
				yield return SeamStyle.Square;
				yield return SeamStyle.Slant;
			}
		}

		#region Private Methods

		/// <summary>
		/// Copies the entity's seam with the collected start and end styles and returns the entity
		/// rebuilt with that seam.
		/// </summary>
		private static Entity GetEntityWithSeamStyles( KeyValuePair<ContinuousEntity, SeamCornerStyles> pair )
		{
			Seam seam = pair.Key.Seam.WithStartStyle( pair.Value.Start ).WithEndStyle( pair.Value.End );
			return pair.Key.With( seam: seam );
		}

		/// <summary>
		/// Seeds each entity touching a selected corner with its current start and end styles, so
		/// an entity shared by two selected corners keeps the edits from both, then sets the given
		/// style on whichever ends lie within 0.011 of the corner. Example: a corner where entity
		/// A's end meets entity B's start gives A.End = style and B.Start = style, leaving A.Start
		/// and B.End as they were. With nothing selected the dictionary stays empty and
		/// ReplaceEntities receives empty lists.
		/// </summary>
		private void ChangeSeamStyleOnSelectedCorners( SeamStyle style )
		{
			var entityStyles = new Dictionary<ContinuousEntity, SeamCornerStyles>();
			foreach ( var visual in _visuals.Where( v => v.IsSelected ).ToList() )
			{
				var entity1 = visual.Corner.Entity1;
				var entity2 = visual.Corner.Entity2;
				var position = visual.Corner.Position;

				if ( !entityStyles.ContainsKey( entity1 ) )
				{
					entityStyles.Add( entity1, new SeamCornerStyles( entity1.Seam.StartStyle, entity1.Seam.EndStyle ) );
				}

				if ( !entityStyles.ContainsKey( entity2 ) )
				{
					entityStyles.Add( entity2, new SeamCornerStyles( entity2.Seam.StartStyle, entity2.Seam.EndStyle ) );
				}

				// Seam Properties for a selected corner only for now.
				if ( entity1.Start.IsWithinCircle( position, 0.011 ) )
				{
					entityStyles[entity1].Start = style;
				}

				if ( entity1.End.IsWithinCircle( position, 0.011 ) )
				{
					entityStyles[entity1].End = style;
				}

				if ( entity2.Start.IsWithinCircle( position, 0.011 ) )
				{
					entityStyles[entity2].Start = style;
				}

				if ( entity2.End.IsWithinCircle( position, 0.011 ) )
				{
					entityStyles[entity2].End = style;
				}
			}

			// Both lists enumerate the same unmodified dictionary, so originals and replacements
			// line up index by index.
			var entities = entityStyles.Keys.Cast<Entity>().ToList().AsReadOnly();
			var withSeamStyles = entityStyles.Select( GetEntityWithSeamStyles ).ToList().AsReadOnly();

			SeamStyleSelectorToolReport report = new SeamStyleSelectorToolReport( entities, withSeamStyles, style );
			ReplaceEntities( entities, withSeamStyles, report, false, true );
		}

		#endregion Private Methods

		#region Seam Style Properties

		/// <summary>
		/// While busy the value is not stored, but PropertyChanged is still raised so a bound
		/// control falls back to the current value; a non-null value is applied to the selected
		/// corners at once, while null only updates the property.
		/// </summary>
		public SeamStyle? SelectedSeamStyle
		{
			get { return _selectedSeamStyle; }
			set
			{
				if ( IsBusy )
				{
					RaisePropertyChanged( () => SelectedSeamStyle );
					return;
				}

				Set( () => SelectedSeamStyle, ref _selectedSeamStyle, value );
				if ( value != null )
				{
					ChangeSeamStyleOnSelectedCorners( value.Value );
				}
			}
		}

		/// <summary>
		/// Computed from the visuals, so its change notification is raised by
		/// SetSeamStyleFromSelectionState whenever the selection changes.
		/// </summary>
		public bool IsSeamStylesEnabled
		{
			get { return _visuals.Any( v => v.IsSelected ); }
		}

		#endregion Seam Style Properties

		#region Visuals

		/// <summary>
		/// Removes the render descriptions of the current visuals, acting only inside a canvas
		/// change request. _visuals is read through the dispatcher because BuildCornerVisuals
		/// assigns it there; with no dispatcher or no visuals nothing is removed.
		/// </summary>
		private void ClearCornerVisuals()
		{
			if ( !Canvas.IsRequestingChanges )
			{
				return;
			}

			List<SeamCornerVisual> visuals = Canvas.Dispatcher?.Invoke( () => _visuals );
			if ( visuals != null && visuals.Any() )
			{
				( (IPatternEditor)Editor ).Canvas.RemoveRenderDescriptions( visuals.SelectMany( v => v.RenderDescriptions ), true );
			}
		}

		/// <summary>
		/// Snapshots the seamed entities now, then inside a change request clears the old visuals,
		/// pairs every entity with every other (self pairs are skipped by reference), keeps the
		/// pairs for which SeamCorner.GetCorner finds a corner, and drops corners
		/// SeamCornerComparer treats as equal, since each unordered pair is visited in both orders.
		/// </summary>
		private void BuildCornerVisuals()
		{
			List<ContinuousEntity> entities = EntityVisuals.Interactive
				.OfType<ContinuousEntity>()
				.Where( e => e.HasSeam )
				.ToList();

			Canvas.RequestChanges( new LocalFunctionParameter( () =>
			{
				ClearCornerVisuals();

				var comparer = new SeamCornerComparer();
				var corners = entities.SelectMany( entity1 => entities, ( entity1, entity2 ) => new
				{
					entity1,
					entity2
				} )
				.Where( a => !a.entity1.References( a.entity2 ) )
				.Select( a => new
				{
					a,
					c = SeamCorner.GetCorner( a.entity1, a.entity2 )
				} )
				.Where( a => a.c != null )
				.Select( a => a.c )
				.Distinct( comparer )
				.ToList();

				var visuals = corners.Select( c => new SeamCornerVisual( this, c ) ).ToList();
				Canvas.AddRenderDescriptions( visuals.SelectMany( v => v.RenderDescriptions ) );
				// Assigned on the dispatcher, where ClearCornerVisuals reads it.
				Canvas.Dispatcher?.Invoke( () => _visuals = visuals );
			} ) );
		}

		#endregion Visuals

		#region DetectCorner

		/// <summary>
		/// Converts the tracked point to canvas coordinates and divides 1.5 × GeometryPointSize by
		/// the scale factor, so the hit radius stays constant on screen: point size 8 at scale 2
		/// gives 6 canvas units. Returns the first unselected visual within that radius, not
		/// necessarily the nearest.
		/// </summary>
		private SeamCornerVisual GetClosestUnselectedSeamCornerVisual()
		{
			Point2d position = Canvas.Viewer.GetCanvasPoint( InputEventManager.TrackedPoint.ToVector2() ).ToPoint2d();

			float tolerance = ( GeometryPointSize * 1.5f ) / Canvas.Viewer.ScaleFactor;

			return _visuals.Where( v => !v.IsSelected ).FirstOrDefault( v => v.Corner.Position.IsWithinCircle( position, tolerance ) );
		}

		/// <summary>
		/// Returns early when the hovered corner is unchanged; otherwise hides the previous
		/// highlight, then either shows the new one with a hand cursor or resets the cursor when
		/// nothing is hovered, and renders.
		/// </summary>
		private void DetectCorner( ProfileData data )
		{
			if ( IsBusy )
			{
				return;
			}

			SeamCornerVisual corner = GetClosestUnselectedSeamCornerVisual();

			// Don't redraw if we're hovering over the same corner.
			if ( corner.References( _closestSeamCornerVisual ) )
			{
				return;
			}

			if ( _closestSeamCornerVisual != null )
			{
				_closestSeamCornerVisual.SelectionRenderDescription.IsVisible = false;
				_closestSeamCornerVisual = null;
			}

			if ( corner == null )
			{
				SetCursor( string.Empty );
			}
			else
			{
				_closestSeamCornerVisual = corner;
				_closestSeamCornerVisual.SelectionRenderDescription.IsVisible = true;
				SetCursor( Cursors.Hand );
			}

			Canvas.Render();
		}

		/// <summary>
		/// Mouse move with no button pressed, with or without one shift key held.
		/// </summary>
		public IEnumerable<Profile> DetectCornerProfiles
		{
			get
			{
				yield return new MouseProfile( nameof( DetectCorner ), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released );
				yield return new ModifierMouseProfile( nameof( DetectCorner ), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One );
			}
		}

		#endregion DetectCorner

		#region Seam Style Helpers

		/// <summary>
		/// Return true if both entities share identical styles on the
		/// appropriate edge of the corner.
		/// </summary>
		private static bool HasMatchingSeamStyleOnCorner( SeamCorner corner, SeamStyle style )
		{
			// The join style decides which end of each entity sits at the corner; a join style
			// outside the four handled cases never counts as a match.
			var entity1 = corner.Entity1;
			var entity2 = corner.Entity2;
			JoinStyle joinStyle = corner.JoinStyle;

			if ( joinStyle == JoinStyle.StartToStart )
			{
				return entity1.Seam.StartStyle == style && entity2.Seam.StartStyle == style;
			}
			else if ( joinStyle == JoinStyle.EndToStart )
			{
				return entity1.Seam.EndStyle == style && entity2.Seam.StartStyle == style;
			}
			else if ( joinStyle == JoinStyle.StartToEnd )
			{
				return entity1.Seam.StartStyle == style && entity2.Seam.EndStyle == style;
			}
			else if ( joinStyle == JoinStyle.EndToEnd )
			{
				return entity1.Seam.EndStyle == style && entity2.Seam.EndStyle == style;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Return true of all corner pairs share the same seam style on the
		/// appropriate edge of the corner.
		/// </summary>
		private bool HasMatchingStyleOnAllCorners( SeamStyle style )
		{
			// Returns false when nothing is selected, so the selection state then maps to a null
			// style.
			var allCorners = _visuals.Where( v => v.IsSelected ).Select( v => v.Corner ).ToList();

			return allCorners.Count > 0
				&& allCorners.All( c => HasMatchingSeamStyleOnCorner( c, style ) );
		}

		/// <summary>
		/// Example: two selected corners, one square on both sides and one slant on one side and
		/// square on the other, match neither style and give null.
		/// </summary>
		private SeamStyle? GetSeamStyleFromSelectionState()
		{
			foreach ( SeamStyle style in SeamStyles )
			{
				if ( HasMatchingStyleOnAllCorners( style ) )
				{
					return style;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses Set on the backing field instead of the SelectedSeamStyle setter, so syncing from
		/// the selection does not call ChangeSeamStyleOnSelectedCorners and rewrite entities.
		/// </summary>
		private void SetSeamStyleFromSelectionState()
		{
			Set( () => SelectedSeamStyle, ref _selectedSeamStyle, GetSeamStyleFromSelectionState() );

			RaisePropertyChanged( () => IsSeamStylesEnabled );
		}

		#endregion Seam Style Helpers

		#region SelectCorner

		/// <summary>
		/// Selects the hovered corner. Holding down the shift key extends the selection.
		/// </summary>
		private void SelectCorner( ProfileData data )
		{
			if ( IsBusy )
			{
				return;
			}

			// Deselect all corners only if we're not holding down shift
			if ( !CurrentModifierFlags.HasFlag( ModifierFlags.Shift ) )
			{
				_visuals.ForEach( v => v.IsSelected = false );
			}

			// With nothing hovered, a plain click leaves every corner deselected and a shift-click
			// changes nothing.
			if ( _closestSeamCornerVisual != null )
			{
				_closestSeamCornerVisual.IsSelected = true;
				_closestSeamCornerVisual = null;
				SetCursor( string.Empty );
			}

			Canvas.Render();
			SetSeamStyleFromSelectionState();
		}

		/// <summary>
		/// Left button up, with or without shift; SelectCornersByMarqueeProfiles uses the same
		/// gestures, and that handler acts only in the MarqueeSelecting state.
		/// </summary>
		public IEnumerable<Profile> SelectCornerProfiles
		{
			get
			{
				yield return new MouseProfile( nameof( SelectCorner ), MouseEvent.MouseUp, MouseButton.Left );
				yield return new ModifierMouseProfile( nameof( SelectCorner ), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One );
			}
		}

		#endregion SelectCorner

		#region KeepSelection

		/// <summary>
		/// Keeps Shift in CurrentModifierFlags while a shift key is down, which SelectCorner reads
		/// to extend the selection; the guard makes repeated key-down events no-ops.
		/// </summary>
		private void EnableSelectingMultipleCorners( ProfileData data )
		{
			if ( CurrentModifierFlags.HasFlag( ModifierFlags.Shift ) )
			{
				return;
			}

			CurrentModifierFlags |= ModifierFlags.Shift;
		}

		public IEnumerable<Profile> EnableSelectingMultipleCornersProfiles
		{
			get
			{
				yield return new KeyProfile( nameof( EnableSelectingMultipleCorners ), Key.LeftShift, KeyState.Down );
				yield return new KeyProfile( nameof( EnableSelectingMultipleCorners ), Key.RightShift, KeyState.Down );
			}
		}

		/// <summary>
		/// Key-up of either shift key clears the flag set by EnableSelectingMultipleCorners.
		/// </summary>
		private void DisableSelectingMultipleCorners( ProfileData data )
		{
			if ( !CurrentModifierFlags.HasFlag( ModifierFlags.Shift ) )
			{
				return;
			}

			CurrentModifierFlags &= ~ModifierFlags.Shift;
		}

		public IEnumerable<Profile> DisableSelectingMultipleCornersProfiles
		{
			get
			{
				yield return new KeyProfile( nameof( DisableSelectingMultipleCorners ), Key.LeftShift, KeyState.Up );
				yield return new KeyProfile( nameof( DisableSelectingMultipleCorners ), Key.RightShift, KeyState.Up );
			}
		}

		#endregion KeepSelection

		#region Marquee

		/// <summary>
		/// Acts only once the state is MarqueeSelecting. Shift is read straight from the keyboard;
		/// when held, already selected corners are kept, and every other corner becomes selected
		/// exactly when its view position lies inside the marquee, with its highlight shown at full
		/// opacity or hidden.
		/// </summary>
		private void SelectCornersByMarquee( ProfileData data )
		{
			if ( !( CurrentState is MarqueeSelecting state ) )
			{
				return;
			}

			Rect rect = SelectionMarquee.SelectAndHide( state.ClickPoint, InputEventManager.TrackedPoint );
			bool keepSelection = Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift );
			foreach ( var visual in _visuals )
			{
				if ( keepSelection && visual.IsSelected )
				{
					continue;
				}

				// Corner positions are in canvas coordinates and the marquee rectangle in view
				// coordinates, hence the conversion.
				Point point = Canvas.Viewer.GetViewPoint( visual.Corner.Position.ToVector2() ).ToPoint();
				bool pointInside = rect.Contains( point );

				visual.IsSelected = pointInside;
				visual.SelectionRenderDescription.IsVisible = pointInside;
				visual.SelectionRenderDescription.Element.Opacity = pointInside ? 1f : 0.5f;
			}

			Canvas.Render();
			Idle();

			ReleaseMouseCapture();
			SetSeamStyleFromSelectionState();
		}

		public IEnumerable<Profile> SelectCornersByMarqueeProfiles
		{
			get
			{
				yield return new MouseProfile( nameof( SelectCornersByMarquee ), MouseEvent.MouseUp, MouseButton.Left );
				yield return new ModifierMouseProfile( nameof( SelectCornersByMarquee ), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One );
			}
		}

		#endregion Marquee

		#region SelectAllCorner

		/// <summary>
		/// Ctrl+A selects every corner, replacing nothing else, then syncs the style property.
		/// </summary>
		private void SelectAllCorners( ProfileData data )
		{
			if ( IsBusy )
			{
				return;
			}

			_visuals.ForEach( v => v.IsSelected = true );

			Canvas.Render();
			SetSeamStyleFromSelectionState();
		}

		public IEnumerable<Profile> SelectAllCornersProfiles
		{
			get
			{
				yield return new ModifierKeyProfile( nameof( SelectAllCorners ), Key.A, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One );
			}
		}

		#endregion SelectAllCorner

		#region Selection

		/// <summary>
		/// Preview while dragging: unselected corners inside the current bounds show their
		/// highlight and those outside hide it; selected corners are left as they are.
		/// </summary>
		protected override void SelectionMarquee_Resizing( object sender, MarqueeResizeEventArgs e )
		{
			var visuals = _visuals.Where( v => !v.IsSelected );
			foreach ( var visual in visuals )
			{
				Point point = Canvas.Viewer.GetViewPoint( visual.Corner.Position.ToVector2() ).ToPoint();
				visual.SelectionRenderDescription.IsVisible = e.Bounds.Contains( point );
			}

			Canvas.Render();
		}

		#endregion Selection

		#region Event Handlers

		/// <summary>
		/// Positions are captured first because BuildCornerVisuals replaces every visual.
		/// Reselection is queued through the canvas instead of run here, since the rebuilt list is
		/// assigned later through the dispatcher; a new corner is reselected when it lies within
		/// 0.011 of a previously selected one.
		/// </summary>
		protected override void Editor_ChangesCompleted( object sender, ChangesCompletedEventArgs e )
		{
			var selectedPositions = _visuals.Where( v => v.IsSelected ).Select( v => v.Corner.Position ).ToList();
			BuildCornerVisuals();
			Canvas.QueueDispatch( () =>
			{
				_visuals.Where( v => selectedPositions.Any( p => p.IsWithinCircle( v.Corner.Position, 0.011 ) ) )
					.ForEach( v => v.IsSelected = true );

				Canvas.Render();
				SetSeamStyleFromSelectionState();
			} );
		}

		/// <summary>
		/// Intentionally empty; style changes are applied as soon as SelectedSeamStyle is set, and
		/// CanAccept returning false keeps acceptance unavailable.
		/// </summary>
		protected override void Accept( ProfileData data = null )
		{
		}

		protected override bool CanAccept()
		{
			return false;
		}

		#endregion Event Handlers

		#region Help Text

		/// <summary>
		/// The Shift item carries ModifierFlags.Shift, tying it to the modifier that SelectCorner
		/// reads to extend the selection.
		/// </summary>
		protected override IEnumerable<object> GetHelpTextItems()
		{
			yield return new HelpTextItem( "LMB", PatternResources.SeamStyleSelectorToolHelpTextForLmb );
			yield return new HelpTextItem( "Shift", PatternResources.SeamStyleSelectorToolHelpTextForShift, ModifierFlags.Shift );
			yield return new HelpTextItem( "Tab", PatternResources.FocusPropertiesHelpText );
			yield return new HelpTextItem( "Esc", PatternResources.ActivateSelectorHelpText );
		}

		#endregion Help Text
	}
}
