/*
 * Declares the contract for the nest editor, a canvas view with rulers and an overlay that tracks
 * a current nest, a copy selection and a current state. It adds, removes and replaces nests,
 * copies, flaws and images, nestles copies, and zooms or scrolls the view. Most add, remove and
 * replace operations take an OperationReport that the caller supplies. Selection, location,
 * rotation, state and current-nest changes each have an event, and the first three also have a
 * public On method that raises it. INestDataQuerySource supplies the material length and spacing
 * values the editor can query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Pattern = Quaneren.Core.Pattern;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Source of per-nest material nesting length and of edge and copy spacing. The spacings are
    /// returned as NonnegativeDouble rather than plain double.
    /// </summary>
    public interface INestDataQuerySource
    {
        double GetMaterialNestingLength(Nest nest);
        NonnegativeDouble GetEdgeSpacing();
        NonnegativeDouble GetCopySpacing();
    }

    /// <summary>
    /// Besides the editor contract, the editor itself is an IResourceLifetimeManager and also
    /// exposes another manager through a settable property.
    /// </summary>
    public interface INestEditor : IProjectBasedEditor, IResourceLifetimeManager
    {
        InputEventManager InputEventManager { get; }
        /// <summary>
        /// Settable separately from the editor's own IResourceLifetimeManager implementation.
        /// </summary>
        IResourceLifetimeManager ResourceLifetimeManager { get; set; }
        Rendering.Canvas Canvas { get; }
        CanvasStatistics CanvasStatistics { get; set; }
        IPresentationSettingsSource PresentationSettingsSource { get; set; }
        System.Windows.Controls.Canvas Overlay { get; }
        UniformRuler VerticalRuler { get; }
        UniformRuler HorizontalRuler { get; }
        IProjectEditor ProjectEditor { get; }
        Nest CurrentNest { get; }
        Copy SelectedCopy { get; set; }
        AlignmentManager AlignmentManager { get; }
        void UpdateSelectedCopyAlignment();
        /// <summary>
        /// Settable current state, and each change is announced through CurrentStateChanged with
        /// StateEventArgs.
        /// </summary>
        State CurrentState { get; set; }
        bool IsIdle { get; }
        bool IsBusy { get; }
        event EventHandler<StateEventArgs> CurrentStateChanged;
        ISelectionMarquee SelectionMarquee { get; }
        ICommand EditPatternCommand { get; set; }
        ICommand NextNestCommand { get; }
        ICommand PreviousNestCommand { get; }
        bool CanNestPatterns { get; set; }
        bool CanChangeNestProperties { get; set; }
        bool CanChangeCopyProperties { get; set; }
        bool IsNestle { get; set; }
        bool ShowBiteLine { get; set; }
        bool ShowVerticalNestedLine { get; set; }
        bool ShowHorizontalNestedLine { get; set; }
        bool SnapCopiesToMaterialPatternHorizontal { get; set; }
        bool SnapCopiesToMaterialPatternVertical { get; set; }
        bool ShowPlacementGroups { get; set; }
        PlacementGroups PlacementGroups { get; }
        bool ShowCopyInfoTip { get; set; }
        Point CopyInfoTipOffset { get; }
        INestDataQuerySource NestDataQuerySource { get; set; }
        void RebuildCanvas();
        Cursor GetCursor(string name);
        void SetCursor(object cursor);
        void CaptureMouse(object cursor);
        void ReleaseMouseCapture(object cursor);
        /// <summary>
        /// Run and GetFeature are generic over reference types only, and Run receives ProfileData
        /// for the type named.
        /// </summary>
        void Run<T>(ProfileData data) where T : class;
        T GetFeature<T>() where T : class;
        void SetFocusState(bool isFocused);
        /// <summary>
        /// Rectangle selection takes a toggling flag, unlike the overload that takes an explicit
        /// set of copies.
        /// </summary>
        void SelectCopies(Rect rect, OperationReport report, bool isTogglingSelection);
        void ToggleCopySelectionState(IEnumerable<Copy> copies, OperationReport report);
        void SelectCopies(IEnumerable<Copy> copies, OperationReport report);
        void DeselectAllCopies();
        void InvertCurrentCopySelection();
        event EventHandler SelectedChanged;
        void OnSelectedChanged();
        event EventHandler SelectedLocationChanged;
        void OnSelectedLocationsChanged();
        event EventHandler SelectedRotationChanged;
        void OnSelectedRotationChanged();
        event EventHandler CurrentNestChanged;
        RectangularBounds GetNestBounds(Nest nest);
        RectangularBounds GetNestBoundsWithEdgeSpacing();
        void AddCustomBrushes(ReadOnlyCollection<Pattern> patterns);
        void AddGroupBrushes(ReadOnlyCollection<Group> groups);
        void NestleCopies(IEnumerable<Copy> copies, Point2d displacement, OperationReport report);
        void NestleAndCompactCopies(IEnumerable<Copy> copies, Point2d displacement, OperationReport report);
        /// <summary>
        /// Unlike the two nestle methods above, this one takes no OperationReport and returns its
        /// result as a Copy-to-Copy dictionary.
        /// </summary>
        Dictionary<Copy, Copy> GetNestledAndCompactedCopies(IEnumerable<Copy> copies, Point2d displacement);
        event EventHandler<ChangesCompletedEventArgs> ChangesCompleted;
        /// <summary>
        /// Callers that omit selectionAction get NewItemSelectionAction.DoNothing, as with the
        /// mixed-change replace methods.
        /// </summary>
        void AddCopies(ReadOnlyCollection<Copy> copies, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing);
        void RemoveCopies(ReadOnlyCollection<Copy> copies, OperationReport report);
        void RemoveAllPatternCopies(IReadOnlyCollection<Pattern> patterns, OperationReport report);
        void ReplaceCopies(ReadOnlyCollection<Copy> oldCopies, ReadOnlyCollection<Copy> newCopies, OperationReport report);
        void AddNest(Nest nest, bool isCurrentNest, OperationReport report);
        void AddEmptyNest(string name);
        void RemoveNest(Nest nest, OperationReport report);
        void RemoveAllNestsOnCurrentMaterial(OperationReport report);
        void RemoveAllEmptyNestsOnCurrentMaterial(OperationReport report);
        void ReplaceAllNests(IReadOnlyList<Nest> oldNests, IReadOnlyList<Nest> newNests, OperationReport report);
        void ReplaceAllMaterialNests(IReadOnlyList<Nest> oldNests, IReadOnlyList<Nest> newNests, OperationReport report);
        void ReplaceNest(Nest oldNest, Nest newNest, OperationReport report);
        /// <summary>
        /// Mixed-change replacement takes the changed copies alongside the old and new nest, and
        /// the plural form takes old and new nests paired in a dictionary.
        /// </summary>
        void ReplaceNestWithMixedChanges(Nest oldNest, Nest newNest, ReadOnlyCollection<Copy> changedCopies, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing);
        void ReplaceNestsWithMixedChanges(IReadOnlyDictionary<Nest, Nest> nests, 
            IReadOnlyCollection<Copy> changedCopies, OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.DoNothing);
        void ReplaceFlaws(Nest oldNest, Nest newNest, OperationReport report);
        void AddImage(Nest nest, OperationReport report);
        void ReplaceImage(Nest oldNest, Nest newNest, OperationReport report);
        void ChangeCurrentVisuals(Nest nest);
        void ChangeCurrentNest(Nest nest);
        void NextNest();
        void PreviousNest();
        void SynchronizePatternChanges(ReplacePatternChanges changes);
        /// <summary>
        /// Each zoom action except ZoomToCopiesOf has a matching Can method that returns a bool.
        /// </summary>
        void ZoomAll();
        bool CanZoomAll();
        void ZoomSelected();
        bool CanZoomSelected();
        void ZoomToPattern();
        bool CanZoomToPattern();
        void ZoomToCopiesOf(Pattern pattern);
        void ScrollCanvasLeft();
        void ScrollCanvasRight();
        bool IsCheckingBounds { get; }
    }
}
