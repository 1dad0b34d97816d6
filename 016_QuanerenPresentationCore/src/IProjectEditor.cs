/*
 * Extends IProjectBasedEditor with the surface for arranging patterns in a project. It has a
 * rendering canvas with a WPF overlay, an input event manager, a settable nest editor and selected
 * pattern, and state with a change event. It also covers pattern selection, zooming, brush and
 * fill updates, and adding, replacing and removing patterns. Changes to the selected location and
 * rotation each pair an event with an On method.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Also implements IResourceLifetimeManager and IGeometryCacheSource, as IPatternEditor does.
    /// </summary>
    public interface IProjectEditor : IProjectBasedEditor, IResourceLifetimeManager, IGeometryCacheSource
    {
        InputEventManager InputEventManager { get; }

        Rendering.Canvas Canvas { get; }
        CanvasStatistics CanvasStatistics { get; }

        Data.IPresentationSettingsSource PresentationSettingsSource { get; set; }

        System.Windows.Controls.Canvas Overlay { get; }

        INestEditor NestEditor { get; set; }
        Pattern SelectedPattern { get; set; }
        
        /// <summary>
        /// Four settable Can flags: one each for editing, adding and removing patterns, and for
        /// changing a pattern's location.
        /// </summary>
        bool CanEditPatterns { get; set; }
        bool CanAddPatterns { get; set; }
        bool CanRemovePatterns { get; set; }
        bool CanChangePatternLocation { get; set; }

        State CurrentState { get; set; }
        bool IsIdle { get; }
        bool IsBusy { get; }
        event EventHandler<StateEventArgs> CurrentStateChanged;

        ISelectionMarquee SelectionMarquee { get; }

        ICommand EditPatternCommand { get; set; }

        Point PatternInfoTipOffset { get; }
        bool ShowPatternInfoTip { get; }

        PlacementGroups PlacementGroups { get; }

        VisualResource GetVisualResource(Pattern pattern);

        Cursor GetCursor(string name);
        void SetCursor(object cursor);

        void CaptureMouse(object cursor);
        void ReleaseMouseCapture(object cursor);

        void Run<T>(Inputs.ProfileData data) where T : class;

        T GetFeature<T>() where T : class;

        void BuildSpatialGrid(RectangularBounds bounds);

        /// <summary>
        /// The Rect overload here requires isTogglingSelection, whereas the Rect overload on
        /// IPatternEditor defaults it to false.
        /// </summary>
        void SelectPatterns(Rect rect, OperationReport report, bool isTogglingSelection);
        void TogglePatternSelectionState(IEnumerable<Pattern> patterns, OperationReport report);
        void SelectPatterns(IEnumerable<Pattern> patterns, OperationReport report);
        void DeselectAllPatterns();
        void InvertPatternSelection();

        void OnSelectedChanged();

        event EventHandler SelectedLocationChanged;
        void OnSelectedLocationsChanged();

        event EventHandler SelectedRotationChanged;
        void OnSelectedRotationChanged();

        bool IsOutsideView(Point point);

        void ZoomAll();
        /// <summary>
        /// ZoomTo takes an IReadOnlyList of patterns; CanZoomToCopies is the bool query paired with
        /// ZoomToCopies.
        /// </summary>
        void ZoomTo(IReadOnlyList<Pattern> patterns);
        void ZoomSelected();
        bool CanZoomToCopies();
        void ZoomToCopies();

        void AddCustomBrushes(ReadOnlyCollection<Pattern> patterns);
        void AddGroupBrushes(ReadOnlyCollection<Group> groups);
        void UpdatePatternPerimeterFills();
        void UpdatePatternPerimeterFills(IEnumerable<Pattern> patterns);
        /// <summary>
        /// patterns defaults to null here; UpdatePatternPerimeterFills instead has a separate
        /// overload with no parameters.
        /// </summary>
        void UpdatePatternFlipIcon(IEnumerable<Pattern> patterns = null);

        event EventHandler<ChangesCompletedEventArgs> ChangesCompleted;

        /// <summary>
        /// The add overloads default selectionAction to DoNothing, and the third overload also
        /// takes groups.
        /// </summary>
        void AddPattern(Pattern pattern, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing);
        void AddPatterns(ReadOnlyCollection<Pattern> patterns, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing);
        void AddPatterns(ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing);
        /// <summary>
        /// Both replace methods default resourceGeneration to GeometryResourceGeneration.New.
        /// </summary>
        void ReplacePattern(Pattern oldPattern, Pattern newPattern, OperationReport report, GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New);
        void ReplacePatterns(ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns, OperationReport report, GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New);
        /// <summary>
        /// Both removals return bool; RemovePatterns also takes a report and promptForRemoval,
        /// which defaults to true.
        /// </summary>
        bool RemovePattern(Pattern pattern);
        bool RemovePatterns(IReadOnlyList<Pattern> patterns, OperationReport report, bool promptForRemoval = true);
    }
}
