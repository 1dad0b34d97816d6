/*
 * Forwards its members to a wrapped editor so that a derived class can be handed out wherever
 * those editor members are needed. The wrapper keeps no state beyond the wrapped reference. Each
 * property getter and setter, event accessor and method passes straight through, often after
 * casting the editor to IProjectEditor, IProjectBasedEditor or IGeometryCacheSource. Those casts
 * run at each call, not at construction, so an editor that lacks one of these interfaces fails
 * only when a member needing it is used. Event handlers subscribed here end up attached to the
 * wrapped editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Project
{
	public abstract class InterfaceWrapper : IEditor
	{
		/// <summary>
		/// The constructor checks only for null; it does not verify that the editor also implements
		/// the interfaces the members below cast to.
		/// </summary>
		protected InterfaceWrapper(IEditor editor) =>
			Editor = editor ?? throw new ArgumentNullException( nameof( editor ) );

		/// <summary>
		/// Set once in the constructor and never replaced, so every forwarded call made through
		/// this wrapper reaches the same editor instance.
		/// </summary>
		public IEditor Editor { get; }

		/// <summary>
		/// Members differ in which interface they cast to, and a hard cast throws
		/// InvalidCastException when it does not match. For example, reading WordGeometryDictionary
		/// fails on an editor that is not an IGeometryCacheSource, even if every IProjectEditor
		/// member works.
		/// </summary>
		public InputEventManager InputEventManager => ((IProjectEditor) Editor).InputEventManager;
		public WordGeometryDictionary WordGeometryDictionary => ((IGeometryCacheSource) Editor).WordGeometryDictionary;

		public Border View => ((IProjectBasedEditor) Editor).View;
		public bool HasFocus => ((IProjectBasedEditor) Editor).HasFocus;
		public Quaneren.Presentation.Core.Rendering.Canvas Canvas => ((IProjectEditor) Editor).Canvas;
		public CanvasStatistics CanvasStatistics => ((IProjectEditor) Editor).CanvasStatistics;

		/// <summary>
		/// The setter writes into the wrapped editor, so a value assigned here is seen at once by
		/// code holding the editor directly, and reading it back also asks the editor.
		/// </summary>
		public IPresentationSettingsSource PresentationSettingsSource
		{
			get => ((IProjectEditor) Editor).PresentationSettingsSource;
			set => ((IProjectEditor) Editor).PresentationSettingsSource = value;
		}

		/// <summary>
		/// Two different Canvas types appear here, the rendering canvas above and a WPF Canvas for
		/// the overlay, which is why both are written with qualified names.
		/// </summary>
		public System.Windows.Controls.Canvas Overlay => ((IProjectEditor) Editor).Overlay;
		public ProjectBrushes Brushes => ((IProjectBasedEditor) Editor).Brushes;

		public void RebuildBrushes() => ((IProjectBasedEditor) Editor).RebuildBrushes();

		public INestEditor NestEditor
		{
			get => ((IProjectEditor) Editor).NestEditor;
			set => ((IProjectEditor) Editor).NestEditor = value;
		}

		public ProjectDefinition ProjectDefinition => ((IProjectBasedEditor) Editor).ProjectDefinition;

		public Pattern SelectedPattern
		{
			get => ((IProjectEditor) Editor).SelectedPattern;
			set => ((IProjectEditor) Editor).SelectedPattern = value;
		}

		public bool CanEditPatterns
		{
			get => ((IProjectEditor) Editor).CanEditPatterns;
			set => ((IProjectEditor) Editor).CanEditPatterns = value;
		}

		public bool CanAddPatterns
		{
			get => ((IProjectEditor) Editor).CanAddPatterns;
			set => ((IProjectEditor) Editor).CanAddPatterns = value;
		}

		public bool CanRemovePatterns
		{
			get => ((IProjectEditor) Editor).CanRemovePatterns;
			set => ((IProjectEditor) Editor).CanRemovePatterns = value;
		}

		public bool CanChangePatternLocation
		{
			get => ((IProjectEditor) Editor).CanChangePatternLocation;
			set => ((IProjectEditor) Editor).CanChangePatternLocation = value;
		}

		public Manager UndoRedoManager
		{
			get => ((IProjectBasedEditor) Editor).UndoRedoManager;
			set => ((IProjectBasedEditor) Editor).UndoRedoManager = value;
		}

		public State CurrentState
		{
			get => ((IProjectEditor) Editor).CurrentState;
			set => ((IProjectEditor) Editor).CurrentState = value;
		}

		/// <summary>
		/// Add and remove go to the editor's own event. A handler subscribed through the wrapper
		/// can therefore be removed either here or on the editor, and it stays attached to the
		/// editor whatever happens to the wrapper.
		/// </summary>
		public event EventHandler<StateEventArgs> CurrentStateChanged
		{
			add => ((IProjectEditor) Editor).CurrentStateChanged += value;
			remove => ((IProjectEditor) Editor).CurrentStateChanged -= value;
		}

		public bool IsIdle => ((IProjectEditor) Editor).IsIdle;
		public bool IsBusy => ((IProjectEditor) Editor).IsBusy;
		public ISelectionMarquee SelectionMarquee => ((IProjectEditor) Editor).SelectionMarquee;

		public ICommand EditPatternCommand
		{
			get => ((IProjectEditor) Editor).EditPatternCommand;
			set => ((IProjectEditor) Editor).EditPatternCommand = value;
		}

		public Point PatternInfoTipOffset => ((IProjectEditor) Editor).PatternInfoTipOffset;
		public bool ShowPatternInfoTip => ((IProjectEditor) Editor).ShowPatternInfoTip;
		/// <summary>
		/// From here, several members call Editor without a cast, so they rely only on the IEditor
		/// contract and cannot fail on a cast.
		/// </summary>
		public Size CentermarkSize => Editor.CentermarkSize;
		public PatternVisualDictionary Patterns => Editor.Patterns;
		public SpatialGrid< Pattern > SpatialGrid => Editor.SpatialGrid;
		public PatternHitTester HitTester => Editor.HitTester;
		public PatternInfoTipView PatternInfoTipView => Editor.PatternInfoTipView;
		public PlacementGroups PlacementGroups => ((IProjectEditor) Editor).PlacementGroups;

		public VisualDependencyContainer GetVisualDependencyContainer() => Editor.GetVisualDependencyContainer();

		public VisualResource GetVisualResource( Pattern pattern ) => ((IProjectEditor) Editor).GetVisualResource( pattern );

		public Cursor GetCursor( string name ) => ((IProjectEditor) Editor).GetCursor( name );

		public void SetCursor( object cursor ) => ((IProjectEditor) Editor).SetCursor( cursor );

		public void CaptureMouse( object cursor ) => ((IProjectEditor) Editor).CaptureMouse( cursor );

		/// <summary>
		/// C# takes optional parameter defaults from the static type at the call site, so a call
		/// through the wrapper uses the null declared here, whatever default the editor's own
		/// declaration has.
		/// </summary>
		public void ReleaseMouseCapture( object cursor = null ) => ((IProjectEditor) Editor).ReleaseMouseCapture( cursor );

		public void Run< T >( ProfileData data = null ) where T : class => ((IProjectEditor) Editor).Run< T >( data );

		public T GetFeature< T >() where T : class => ((IProjectEditor) Editor).GetFeature< T >();

		public void QueueVisualBuildError( string error ) => ((IProjectBasedEditor) Editor).QueueVisualBuildError( error );

		public void WriteVisualBuildErrorsToLogFile( string fileName ) =>
			((IProjectBasedEditor) Editor).WriteVisualBuildErrorsToLogFile( fileName );

		public VisualSnapshot GetVisualSnapshot() => ((IProjectBasedEditor) Editor).GetVisualSnapshot();

		public void BuildSpatialGrid( RectangularBounds bounds = null ) => ((IProjectEditor) Editor).BuildSpatialGrid( bounds );

		/// <summary>
		/// Both selection overloads and the toggle pass the caller's OperationReport on unchanged,
		/// so the caller receives whatever the editor records in it.
		/// </summary>
		public void SelectPatterns( Rect rect, OperationReport report, bool isTogglingSelection ) =>
			((IProjectEditor) Editor).SelectPatterns( rect, report, isTogglingSelection );

		public void TogglePatternSelectionState( System.Collections.Generic.IEnumerable< Pattern > patterns, OperationReport report ) =>
			((IProjectEditor) Editor).TogglePatternSelectionState( patterns, report );

		public void SelectPatterns( System.Collections.Generic.IEnumerable< Pattern > patterns, OperationReport report ) =>
			((IProjectEditor) Editor).SelectPatterns( patterns, report );

		public void DeselectAllPatterns() => ((IProjectEditor) Editor).DeselectAllPatterns();
		public void InvertPatternSelection() => ((IProjectEditor) Editor).InvertPatternSelection();
		public void OnSelectedChanged() => ((IProjectEditor) Editor).OnSelectedChanged();
		/// <summary>
		/// These two events are forwarded; handlers added here are attached to the wrapped editor,
		/// which raises them.
		/// </summary>
		public event EventHandler SelectedLocationChanged
		{
			add => ((IProjectEditor) Editor).SelectedLocationChanged += value;
			remove => ((IProjectEditor) Editor).SelectedLocationChanged -= value;
		}
		public void OnSelectedLocationsChanged() => ((IProjectEditor) Editor).OnSelectedLocationsChanged();
		public event EventHandler SelectedRotationChanged
		{
			add => ((IProjectEditor) Editor).SelectedRotationChanged += value;
			remove => ((IProjectEditor) Editor).SelectedRotationChanged -= value;
		}
		public void OnSelectedRotationChanged() => ((IProjectEditor) Editor).OnSelectedRotationChanged();

		public bool IsOutsideView( Point point ) => ((IProjectEditor) Editor).IsOutsideView( point );

		public void ZoomAll() => ((IProjectEditor) Editor).ZoomAll();

		public void ZoomTo( System.Collections.Generic.IReadOnlyList< Pattern > patterns ) => ((IProjectEditor) Editor).ZoomTo( patterns );

		public void ZoomSelected() => ((IProjectEditor) Editor).ZoomSelected();

		public bool CanZoomToCopies() => ((IProjectEditor) Editor).CanZoomToCopies();

		public void ZoomToCopies() => ((IProjectEditor) Editor).ZoomToCopies();

		public void AddCustomBrushes( System.Collections.ObjectModel.ReadOnlyCollection< Pattern > patterns ) =>
			((IProjectEditor) Editor).AddCustomBrushes( patterns );

		public void AddGroupBrushes( System.Collections.ObjectModel.ReadOnlyCollection< Group > groups ) =>
			((IProjectEditor) Editor).AddGroupBrushes( groups );

		public void UpdatePatternPerimeterFills() => ((IProjectEditor) Editor).UpdatePatternPerimeterFills();

		public void UpdatePatternPerimeterFills( System.Collections.Generic.IEnumerable< Pattern > patterns ) =>
			((IProjectEditor) Editor).UpdatePatternPerimeterFills( patterns );

		public void UpdatePatternFlipIcon( System.Collections.Generic.IEnumerable< Pattern > patterns = null ) =>
			((IProjectEditor) Editor).UpdatePatternFlipIcon( patterns );

		/// <summary>
		/// The params array is passed on as the same array object, so AddActions(a, b) reaches the
		/// editor as the one two-element array built at the call site.
		/// </summary>
		public void AddActions( params Action[] actions ) => Editor.AddActions( actions );
		public void RemoveActions( params Action[] actions ) => Editor.RemoveActions( actions );
		/// <summary>
		/// Clearing is forwarded to the wrapped editor's own RemoveAllActions.
		/// </summary>
		public void RemoveAllActions() => Editor.RemoveAllActions();
		public void AddFeatures( params Feature[] features ) => Editor.AddFeatures( features );
		public void RemoveFeatures( params Feature[] features ) => Editor.RemoveFeatures( features );
		public void RemoveAllFeatures() => Editor.RemoveAllFeatures();

		public event EventHandler VirtuallySelectedCleared
		{
			add => Editor.VirtuallySelectedCleared += value;
			remove => Editor.VirtuallySelectedCleared -= value;
		}

		public void OnVirtuallySelectedCleared() => Editor.OnVirtuallySelectedCleared();

		/// <summary>
		/// Unlike VirtuallySelectedCleared above, this event needs the IProjectEditor cast in both
		/// accessors, so subscribing throws if the editor lacks that interface.
		/// </summary>
		public event EventHandler< ChangesCompletedEventArgs > ChangesCompleted
		{
			add => ((IProjectEditor) Editor).ChangesCompleted += value;
			remove => ((IProjectEditor) Editor).ChangesCompleted -= value;
		}

		/// <summary>
		/// ReplaceGroups, the undo header and the diversity replacement pair go through IEditor
		/// directly and need no cast.
		/// </summary>
		public void ReplaceGroups( System.Collections.ObjectModel.ReadOnlyCollection< Group > oldGroups,
			System.Collections.ObjectModel.ReadOnlyCollection< Group > newGroups, OperationReport report ) =>
			Editor.ReplaceGroups( oldGroups, newGroups, report );

		public string GetPatternsUndoHeader( string header, System.Collections.Generic.IEnumerable< Pattern > patterns ) =>
			Editor.GetPatternsUndoHeader( header, patterns );

		public void ReplacePatternsWithDiversity( ReplacePatternsData data ) => Editor.ReplacePatternsWithDiversity( data );
		public void UndoReplacePatternsWithDiversity( ReplacePatternsData data ) => Editor.UndoReplacePatternsWithDiversity( data );

		/// <summary>
		/// Unless the caller says otherwise, additions use NewItemSelectionAction.DoNothing and
		/// replacements use GeometryResourceGeneration.New. These defaults belong to the wrapper's
		/// signatures and apply to calls made through it.
		/// </summary>
		public void AddPattern( Pattern pattern, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing ) =>
			((IProjectEditor) Editor).AddPattern( pattern, report, selectionAction );

		public void AddPatterns( System.Collections.ObjectModel.ReadOnlyCollection< Pattern > patterns, OperationReport report,
			NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing ) =>
			((IProjectEditor) Editor).AddPatterns( patterns, report, selectionAction );

		public void AddPatterns( System.Collections.ObjectModel.ReadOnlyCollection< Pattern > patterns,
			System.Collections.ObjectModel.ReadOnlyCollection< Group > groups, OperationReport report,
			NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing ) =>
			((IProjectEditor) Editor).AddPatterns( patterns, groups, report, selectionAction );

		public void ReplacePattern( Pattern oldPattern, Pattern newPattern, OperationReport report,
			GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New ) =>
			((IProjectEditor) Editor).ReplacePattern( oldPattern, newPattern, report, resourceGeneration );

		public void ReplacePatterns( System.Collections.ObjectModel.ReadOnlyCollection< Pattern > oldPatterns,
			System.Collections.ObjectModel.ReadOnlyCollection< Pattern > newPatterns, OperationReport report,
			GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New ) =>
			((IProjectEditor) Editor).ReplacePatterns( oldPatterns, newPatterns, report, resourceGeneration );

		/// <summary>
		/// The single-pattern removal takes no report and no prompt flag, while the list form below
		/// prompts unless told not to; both return the editor's bool unchanged.
		/// </summary>
		public bool RemovePattern( Pattern pattern ) => ((IProjectEditor) Editor).RemovePattern( pattern );

		public bool RemovePatterns( System.Collections.Generic.IReadOnlyList< Pattern > patterns, OperationReport report,
			bool promptForRemoval = true ) => ((IProjectEditor) Editor).RemovePatterns( patterns, report, promptForRemoval );
	}
}
