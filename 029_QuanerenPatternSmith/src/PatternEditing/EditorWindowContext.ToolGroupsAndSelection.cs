/*
 * Exposes the ribbon state and commands of the pattern editor window. Editing tools are gathered
 * into groups so that one button stands for several tools, and each bool property reads or
 * switches the active group through EditingToolType. Clipboard, seam, guide and perimeter commands
 * pass their work to features or methods of PatternEditor, and most check the feature's CanExecute
 * again before running it. A new pattern is either a blank one added to PatternCollectionManager
 * or one built from the selection through NewPatternDialog; when that selection is removed, the
 * follow-up waits until the editor raises ChangesCompleted. Seam presets are read from and written
 * to an XML file and padded to a fixed number of slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.PatternSmith.Composition;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.AutomaticCleanup;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Help;
using Quaneren.Presentation.Core.Tools;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Reports;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Actions;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Pattern.Tools.Optimizing;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Pattern.Tools.Tracing;
using Resources = Quaneren.PatternSmith.Properties.Resources;
using CutEntities = Quaneren.Presentation.Pattern.Features.CutEntities;
using CopyEntities = Quaneren.Presentation.Pattern.Features.CopyEntities;
using PasteEntities = Quaneren.Presentation.Pattern.Features.PasteEntities;
using ConvertSeamToEntities = Quaneren.Presentation.Pattern.Features.ConvertSeamToEntities;

namespace Quaneren.PatternSmith.PatternEditing
{
    /// <summary>
    /// The editing tool groups of the ribbon, the clipboard, new patterns, entity optimization,
    /// the seam presets, the perimeter options and the selection commands of the pattern editor.
    /// </summary>
    public partial class EditorWindowContext
    {
        #region Editing Tool Groups

        /// <summary>
        /// A ribbon button stands for a group of tools: it shows and activates the group's last
        /// used tool. Tools outside these groups get a group of their own when first used.
        /// </summary>
        private void InitializeEditingToolGroups()
        {
            // Each call passes a callback that re-raises the group's bool property, an optional
            // setter that changes the button image by name, and the group's tool types. A getter
            // only needs one member of its group: IsCreateLinesActive asks about LineCreationTool,
            // and because ContainsType matches any type in the group, it is also true while
            // PolyCreationTool or PointCreationTool is active.
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsCreateLinesActive), n => CreateLinesImageSource = GetImage(n),
                new ToolType(typeof(LineCreationTool)), new ToolType(typeof(PolyCreationTool)), new ToolType(typeof(PointCreationTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsCreateCurvesActive), n => CreateCurvesImageSource = GetImage(n),
                new ToolType(typeof(BezierCreationTool)), new ToolType(typeof(SplineCreationTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsCreateConicsActive), n => CreateConicsImageSource = GetImage(n),
                new ToolType(typeof(ArcCreationTool)), new ToolType(typeof(ArcSweepCreationTool)), new ToolType(typeof(CircleCreationTool)), new ToolType(typeof(EllipseCreationTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsCreatePolygonsActive), n => CreatePolygonsImageSource = GetImage(n),
                new ToolType(typeof(RectangleCreationTool)), new ToolType(typeof(PolygonCreationTool)), new ToolType(typeof(TriangleCreationTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsCreateTextsActive), n => CreateTextsImageSource = GetImage(n),
                new ToolType(typeof(TextCreationTool)), new ToolType(typeof(BarcodeCreationTool)));
            // The notch group holds five tools, all behind the single IsCreateNotchesActive
            // button.
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsCreateNotchesActive), n => CreateNotchesImageSource = GetImage(n),
                new ToolType(typeof(SingleNotchCreationTool)), new ToolType(typeof(MidpointNotchCreationTool)), new ToolType(typeof(EvenlySpacedNotchCreationTool)),
                new ToolType(typeof(FreeHandNotchCreationTool)), new ToolType(typeof(FreeHandSingleNotchCreationTool)));
            // Groups with a single tool pass null in place of an image setter, since there is no
            // other tool in the group to switch the image to.
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsCreateAnchorActive), null, new ToolType(typeof(AnchorCreationTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsEditBreakActive), null, new ToolType(typeof(BreakTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsEditPointsActive), n => EditPointsImageSource = GetImage(n),
                new ToolType(typeof(AddRemovePointsTool)), new ToolType(typeof(PointAtDistanceTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsEditAlignActive), n => EditAlignImageSource = GetImage(n),
                new ToolType(typeof(AlignTool)), new ToolType(typeof(AlignParallelTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsEditLengthActive), null, new ToolType(typeof(LengthTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsEditExtendTrimActive), null, new ToolType(typeof(ExtendTrimTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsEditMirrorActive), null, new ToolType(typeof(MirrorTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsActionMergeActive), null, new ToolType(typeof(MergeTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsActionMoveActive), null, new ToolType(typeof(MoveTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsActionRotateActive), null, new ToolType(typeof(RotateTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsActionScaleActive), null, new ToolType(typeof(ScaleTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsActionThinActive), null, new ToolType(typeof(ThinTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsActionCircleToPointActive), null, new ToolType(typeof(CircleToPointTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsActionDuplicateActive), n => ActionDuplicateImageSource = GetImage(n),
                new ToolType(typeof(DuplicateDeltaTool)), new ToolType(typeof(DuplicateOffsetTool)), new ToolType(typeof(DuplicateArrayTool)), new ToolType(typeof(DuplicatePolarArrayTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsConvertToSplineActive), null, new ToolType(typeof(ConvertToSplineTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsArcFitActive), null, new ToolType(typeof(ArcFitTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsArcOffsetActive), null, new ToolType(typeof(ArcOffsetTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsConvertToBezierActive), null, new ToolType(typeof(ConvertToBezierTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsBezierFitActive), null, new ToolType(typeof(BezierFitTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsFilletActive), n => FilletImageSource = GetImage(n),
                new ToolType(typeof(ArcFilletTool)), new ToolType(typeof(BezierFilletTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsNormalConstructionGuideActive), null, new ToolType(typeof(NormalGuideTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsAngleConstructionGuideActive), null, new ToolType(typeof(AngleGuideTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsTangentConstructionGuideActive), null, new ToolType(typeof(TangentGuideTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsDistanceConstructionGuideActive), null, new ToolType(typeof(DistanceGuideTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsPerimeterStartSelectionToolActive), null, new ToolType(typeof(PerimeterStartSelectionTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsPlotPriorityToolActive), null, new ToolType(typeof(PlotPriorityTool)));
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsBackgroundPhotoMarkerPlacementToolChecked), null, new ToolType(typeof(BackgroundPhotoMarkerPlacementTool)));
            // SelectorTool is registered as a group of its own; ActivateEditingToolInGroup falls
            // back to it when the active group is switched off.
            InitializeEditingToolGroup(() => RaisePropertyChanged(() => IsSelectorActive), null, new ToolType(typeof(SelectorTool)));
        }

        /// <summary>
        /// The search is linear and the first matching group wins, so a type listed in two groups
        /// would always resolve to the earlier one.
        /// </summary>
        private ToolGroup GetEditingToolGroup(Type type)
        {
            var group = _editingToolGroups.FirstOrDefault(g => g.ContainsType(type));
            if (group != null)
                return group;

            // The type is both the only member and the current tool of the new group. Keeping the
            // group in _editingToolGroups means later lookups return this same object, which the
            // References comparisons against _activeEditingToolGroup depend on.
            group = new ToolGroup(new[] { new ToolType(type) }, new ToolType(type));
            _editingToolGroups.Add(group);
            return group;
        }

        /// <summary>
        /// Whether the active tool belongs to the group of T.
        /// </summary>
        private bool IsEditingToolGroupActive<T>()
        {
            // False while _activeEditingToolGroup is null. Unlike IsActiveEditingTool, which
            // compares exact types, this is true for any tool of the group.
            return _activeEditingToolGroup != null && _activeEditingToolGroup.ContainsType(typeof(T));
        }

        private bool IsActiveEditingTool<T>()
        {
            // Exact type comparison only, so the selector's button does not light up while another
            // tool is active.
            return EditingToolType == typeof(T);
        }

        private void ActivateEditingToolInGroup<T>(bool isEnabled)
        {
            ActivateEditingToolInGroup(typeof(T), isEnabled);
        }

        /// <summary>
        /// Enabling activates the group's last used tool (or the type itself); disabling the
        /// active group goes back to the selector.
        /// </summary>
        public void ActivateEditingToolInGroup(Type type, bool isEnabled, bool useCurrentToolInGroup = true)
        {
            // Fetching the group first means an unregistered type receives its one-tool group
            // before either branch below runs.
            var group = GetEditingToolGroup(type);
            if (isEnabled)
            {
                // With useCurrentToolInGroup, the group's current tool is used. For example,
                // turning on the lines button while PolyCreationTool is the group's current tool
                // starts PolyCreationTool, not LineCreationTool. Passing false activates exactly
                // the given type.
                EditingToolType = useCurrentToolInGroup ? group.CurrentTool.CurrentType : type;
            }
            else if (group.References(_activeEditingToolGroup) && type != typeof(SelectorTool))
            {
                // Switching off only acts when this group is the active one, so unchecking the
                // button of an inactive group leaves the tool alone. The SelectorTool exception
                // means unchecking the selector does not set it again.
                EditingToolType = typeof(SelectorTool);
            }

            // This is raised in every branch, even when EditingToolType was left unchanged. A
            // bound button therefore reads its property again; for example, unchecking an inactive
            // group's button leaves the tool as it is and lets the button show its real state.
            group.RaiseProperty();
        }

        public bool IsSelectorActive
        {
            get { return IsActiveEditingTool<SelectorTool>(); }
            // Setting true makes the selector the tool. Setting false only re-raises the property,
            // because ActivateEditingToolInGroup ignores switching off SelectorTool.
            set { ActivateEditingToolInGroup<SelectorTool>(value); }
        }

        public bool IsCreateLinesActive
        {
            get { return IsEditingToolGroupActive<LineCreationTool>(); }
            set { ActivateEditingToolInGroup<LineCreationTool>(value); }
        }

        public ImageSource CreateLinesImageSource
        {
            // The image is built on first read from a default name, and stays until the group's
            // image setter replaces it with the image of the tool that is now current.
            get { return _createLinesImageSource ?? (_createLinesImageSource = GetImage("Line")); }
            // MvvmLight's Set raises PropertyChanged only when the new image differs from the
            // stored one.
            set { Set(() => CreateLinesImageSource, ref _createLinesImageSource, value); }
        }

        public bool IsCreateCurvesActive
        {
            get { return IsEditingToolGroupActive<BezierCreationTool>(); }
            set { ActivateEditingToolInGroup<BezierCreationTool>(value); }
        }

        public ImageSource CreateCurvesImageSource
        {
            // Same lazy default as the lines button, starting from the Bezier image.
            get { return _createCurvesImageSource ?? (_createCurvesImageSource = GetImage("Bezier")); }
            set { Set(() => CreateCurvesImageSource, ref _createCurvesImageSource, value); }
        }

        public bool IsCreateConicsActive
        {
            get { return IsEditingToolGroupActive<ArcCreationTool>(); }
            set { ActivateEditingToolInGroup<ArcCreationTool>(value); }
        }

        public ImageSource CreateConicsImageSource
        {
            // Same lazy default, starting from the Arc image.
            get { return _createConicsImageSource ?? (_createConicsImageSource = GetImage("Arc")); }
            set { Set(() => CreateConicsImageSource, ref _createConicsImageSource, value); }
        }

        public bool IsCreateTextsActive
        {
            get { return IsEditingToolGroupActive<TextCreationTool>(); }
            set { ActivateEditingToolInGroup<TextCreationTool>(value); }
        }

        public ImageSource CreateTextsImageSource
        {
            // Same lazy default, starting from the Text image.
            get { return _createTextsImageSource ?? (_createTextsImageSource = GetImage("Text")); }
            set { Set(() => CreateTextsImageSource, ref _createTextsImageSource, value); }
        }

        /// <summary>
        /// Activates an exact tool type without going through its group's current tool; a null
        /// command parameter is ignored.
        /// </summary>
        private void ActivateEditingTool(Type type)
        {
            if (type != null)
                EditingToolType = type;
        }

        /// <summary>
        /// The command is created on first access and then reused, so every binding shares one
        /// instance.
        /// </summary>
        public RelayCommand<Type> ActivateEditingToolCommand => _activateEditingToolCommand ??= new RelayCommand<Type>(ActivateEditingTool);

        /// <summary>
        /// The group's button: it activates the group's last used tool, or leaves the group for the
        /// selector when the group is active.
        /// </summary>
        private void ToggleEditingToolGroup(Type type)
        {
            // A button without a type parameter does nothing.
            if (type == null)
                return;

            var group = GetEditingToolGroup(type);
            // The direction of the toggle comes from whether this group is active. Pressing the
            // lines button while a line tool is active passes false and returns to the selector;
            // pressing it while any other tool is active passes true and starts the group's
            // current tool.
            ActivateEditingToolInGroup(type, !group.References(_activeEditingToolGroup));
        }

        public RelayCommand<Type> ToggleEditingToolGroupCommand => _toggleEditingToolGroupCommand ??= new RelayCommand<Type>(ToggleEditingToolGroup);

        /// <summary>
        /// A tool asks to be closed (the selector takes over) or for the focus of its panel.
        /// </summary>
        private void RegisterEditingToolEvents(IEditingTool tool, bool register)
        {
            // Only EditingTool instances expose these events; any other IEditingTool
            // implementation is skipped, both when registering and when unregistering.
            if (!(tool is EditingTool editingTool))
                return;

            if (register)
            {
                // A call with true must be matched by a call with false on the same tool, or the
                // tool keeps referring to this context through the handlers.
                editingTool.CloseRequested += EditingTool_CloseRequested;
                editingTool.FocusRequested += EditingTool_FocusRequested;
            }
            else
            {
                editingTool.CloseRequested -= EditingTool_CloseRequested;
                editingTool.FocusRequested -= EditingTool_FocusRequested;
            }
        }

        private void EditingTool_CloseRequested(object sender, CloseToolEventArgs e)
        {
            // The event arguments are not read; every close request ends the tool the same way.
            CloseEditingTool();
        }

        private void EditingTool_FocusRequested(object sender, EventArgs e)
        {
            // A FocusRequested raised with arguments other than FocusTargetEventArgs passes null
            // as the state.
            TryFocusContent((e as FocusTargetEventArgs)?.State);
        }

        #endregion

        #region Clipboard

        public void Cut()
        {
            // Execute runs only after the same CanExecute check the command uses, so a direct
            // caller cannot cut when the feature refuses.
            if (CanCut())
                PatternEditor.GetFeature<CutEntities>().Execute();
        }

        /// <summary>
        /// The feature is fetched from PatternEditor on every call rather than kept here.
        /// </summary>
        public bool CanCut() => PatternEditor.GetFeature<CutEntities>().CanExecute();

        public RelayCommand CutCommand => _cutCommand ??= new RelayCommand(Cut, CanCut);

        public void Copy()
        {
            // Same guard as Cut, applied to copying.
            if (CanCopy())
                PatternEditor.GetFeature<CopyEntities>().Execute();
        }

        public bool CanCopy() => PatternEditor.GetFeature<CopyEntities>().CanExecute();

        public RelayCommand CopyCommand => _copyCommand ??= new RelayCommand(Copy, CanCopy);

        public void Paste()
        {
            // Same guard as Cut, applied to pasting.
            if (CanPaste())
                PatternEditor.GetFeature<PasteEntities>().Execute();
        }

        public bool CanPaste() => PatternEditor.GetFeature<PasteEntities>().CanExecute();

        public RelayCommand PasteCommand => _pasteCommand ??= new RelayCommand(Paste, CanPaste);

        #endregion

        #region New Pattern

        /// <summary>
        /// A blank pattern joins the pattern collection and is opened; changes to the pattern in
        /// the editor are saved or discarded first, as on any switch. With elements selected, the
        /// new pattern is made from them as NewPatternDialog chooses instead.
        /// </summary>
        public void NewPattern()
        {
            // The permission is checked here as well as by the command, so a call from code also
            // respects it.
            if (!CanNewPattern())
                return;

            // The selection only counts while a pattern is open; for example, with two lines
            // selected the dialog path runs and no blank pattern is made.
            if (EditablePattern != null && PatternEditor.EntityVisuals.SelectedInteractive.Any())
            {
                NewPatternFromSelection();
                return;
            }

            // GetNewPattern(null) builds the blank pattern. Both trailing flags are true here,
            // whereas ActOnNewPatternDialog passes false and then the Edit choice for a pattern
            // made from a selection.
            var item = new PatternCollectionItem(PatternCollectionManager, this, GetNewPattern(null), true, true);
            PatternCollectionManager.AddItem(item);
        }

        /// <summary>
        /// The selected elements become a pattern of the project (a derived perimeter when the
        /// selection is used as perimeter, else a box), are removed here if chosen, and the
        /// editor then starts a blank pattern, stays, edits the new pattern or closes.
        /// </summary>
        private void NewPatternFromSelection()
        {
            // A null dialog result ends the method with nothing changed.
            var dialog = NewPatternDialog.ShowDialog(EditorWindow, PatternEditor);
            if (dialog == null)
                return;

            // The selection is copied to a list before any removal, so the same entities feed both
            // the new pattern and RemoveEntities.
            var selected = PatternEditor.EntityVisuals.SelectedInteractive.ToList();
            // The pattern is built before anything is removed, using the perimeter options of the
            // open pattern.
            var args = new AddPatternToProjectEventArgs(GetPatternFromEntities(new EntityCollection(selected), dialog.PatternName, dialog.IsElementPerimeter, EditablePattern.PerimeterOptions));
            if (dialog.IsRemovingSelectedEntities)
            {
                // The editor stays busy until the removal is committed, so the chosen action waits
                // for the editor's ChangesCompleted.
                PatternEditor.ChangesCompleted += PatternEditor_RemovalCompleted;
                PatternEditor.RemoveEntities(selected, new RemoveEntitiesReport(selected));
            }

            // Handlers may replace args.Pattern with the pattern as added. ActOnNewPatternDialog
            // reads args.Pattern only after this call, so it sees the handler's version.
            AddPatternToProjectRequested?.Invoke(this, args);
            // Exactly one path calls ActOnNewPatternDialog: this direct call when nothing is
            // removed, or the local handler below after the removal.
            if (!dialog.IsRemovingSelectedEntities)
                ActOnNewPatternDialog(dialog, args);

            void PatternEditor_RemovalCompleted(object sender, ChangesCompletedEventArgs e)
            {
                // Unsubscribing first makes the handler run for a single ChangesCompleted only.
                PatternEditor.ChangesCompleted -= PatternEditor_RemovalCompleted;
                // BeginInvoke queues the follow-up rather than running it inside the editor's
                // event, so the pattern is added after the editor has finished raising
                // ChangesCompleted.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() => ActOnNewPatternDialog(dialog, args)), DispatcherPriority.Normal, null);
            }
        }

        private void ActOnNewPatternDialog(NewPatternDialog dialog, AddPatternToProjectEventArgs args)
        {
            // The new pattern is always added to the collection; the last flag is true only for
            // the Edit action.
            PatternCollectionManager.AddItem(new PatternCollectionItem(PatternCollectionManager, this, args.Pattern, false, dialog.Action == NewPatternDialogAction.Edit));

            // Actions without a case need only the add above; Start also opens a blank pattern,
            // and CloseEditor finishes through Done.
            switch (dialog.Action)
            {
                case NewPatternDialogAction.Start:
                    PatternCollectionManager.AddItem(new PatternCollectionItem(PatternCollectionManager, this, GetNewPattern(null), true, true));
                    break;
                case NewPatternDialogAction.CloseEditor:
                    Done();
                    break;
            }
        }

        /// <summary>
        /// Copies of the entities, centred on the origin as PatternExtraction places them; a
        /// derived perimeter that is open or leaves internals outside falls back to a box.
        /// </summary>
        private static Pattern GetPatternFromEntities(EntityCollection entities, string name, bool isElementPerimeter, PerimeterOptions perimeterOptions)
        {
            // Example: entities whose bounds span x from 100 to 300 and y from 50 to 150 have
            // their centre at (200, 100). They are moved by (-200, -100), so their bounds then
            // span -100 to 100 and -50 to 50.
            var translation = new Transform2d();
            translation.Translate(-entities.GetBounds().Center);
            // The perimeter is derived from the entities only when the dialog asked for it, and is
            // a box otherwise. WithCounterClockwisePerimeter sets the orientation of the resulting
            // perimeter.
            var pattern = new Pattern(entities.GetTransformedEntities(translation), Guid.Empty, isElementPerimeter ? PerimeterType.Derived : PerimeterType.Box,
                perimeterOptions, Pattern.DefaultConstraints, name).WithCounterClockwisePerimeter();

            // The out reason is discarded, so an invalid derived perimeter is replaced with a box
            // without any message.
            return pattern.HasInvalidDerivedPerimeter(out _) ? pattern.With(perimeterType: PerimeterType.Box) : pattern;
        }

        private bool CanNewPattern() => AppSettings.Default.PermissionSettings.AllowAddingPatterns;

        public RelayCommand NewPatternCommand => _newPatternCommand ??= new RelayCommand(NewPattern, CanNewPattern);

        /// <summary>
        /// Raised when the editor asks for a pattern to be added to the project; the handler
        /// hands back the pattern as added.
        /// </summary>
        public event EventHandler<AddPatternToProjectEventArgs> AddPatternToProjectRequested;

        #endregion

        #region Entity Optimization

        /// <summary>
        /// The automatic replacement of the current configuration, or null when none is set up or
        /// it has no method turned on.
        /// </summary>
        public AutoReplace PatternOptimization
        {
            get
            {
                // The settings are resolved from the container on every read, so each get builds a
                // new AutoReplace from whichever configuration is current at that moment.
                var configuration = ApplicationContainer.Default.Resolve<AutomaticReplacementConfigurationsSettings>().CurrentConfiguration;
                if (configuration == null || configuration.NoMethodsSelected())
                    return null;

                return new AutoReplace(configuration, ToolMap);
            }
        }

        public void OptimizeEntities()
        {
            if (!CanOptimizeEntities())
                return;

            // The optimization dialog runs modally over the editor window, against PatternEditor.
            EntityOptimizationProcessDialog.ShowDialog(EditorWindow, PatternEditor);
        }

        /// <summary>
        /// Needs an open pattern with at least one entity and an idle editor; a pattern with no
        /// entities disables the command.
        /// </summary>
        private bool CanOptimizeEntities() => EditablePattern != null && EditablePattern.Entities.Count > 0 && IsPatternEditorIdle;

        public RelayCommand OptimizeEntitiesCommand => _optimizeEntitiesCommand ??= new RelayCommand(OptimizeEntities, CanOptimizeEntities);

        private void ShowEntityOptimizeSetupDialog()
        {
            // The settings object shows its own dialog, given the application settings and the
            // help address for cut optimization setup.
            ApplicationContainer.Default.Resolve<AutomaticReplacementConfigurationsSettings>()
                .ShowSettingsDialog(EditorWindow, AppSettings.Default, WebHelpUrlConstants.PatternSmith.CutOptimizationSetup);
        }

        public RelayCommand ShowEntityOptimizeSetupDialogCommand => _showEntityOptimizeSetupDialogCommand ??= new RelayCommand(ShowEntityOptimizeSetupDialog);

        #endregion

        #region Selection

        private void SelectAllEntities()
        {
            // The editor selects the entities, and RefreshPanelContent then lets the panel show
            // the new selection.
            PatternEditor.SelectAllEntities();
            PatternEditor.RefreshPanelContent();
        }

        /// <summary>
        /// Enabled while at least one entity is unselected. With every entity selected, or with no
        /// entities at all, Any is false and the command and its menu item are off.
        /// </summary>
        private bool CanSelectAllEntities() => PatternEditor.EntitySelectionStates.Any(p => !p.Value);

        public RelayCommand SelectAllEntitiesCommand => _selectAllEntitiesCommand ??= new RelayCommand(SelectAllEntities, CanSelectAllEntities);

        public Visibility SelectAllEntitiesVisibility => GetVisibility(CanSelectAllEntities());

        /// <summary>
        /// Selects every entity sharing the element type or plotting tool of the selection.
        /// </summary>
        private void SelectAllEntitiesBy(SelectBy selectBy)
        {
            PatternEditor.SelectAllEntitiesBy(selectBy);
            PatternEditor.RefreshPanelContent();
        }

        /// <summary>
        /// Needs something selected to take the type or tool from, and something still unselected
        /// to add. For example, one of three lines selected passes both checks.
        /// </summary>
        private bool CanSelectAllEntitiesBy(SelectBy selectBy) => PatternEditor.EntitySelectionStates.Any(p => p.Value) && CanSelectAllEntities();

        public RelayCommand<SelectBy> SelectAllEntitiesByCommand => _selectAllEntitiesByCommand ??= new RelayCommand<SelectBy>(SelectAllEntitiesBy, CanSelectAllEntitiesBy);

        /// <summary>
        /// Visibility is worked out for ElementType only; CanSelectAllEntitiesBy does not read its
        /// argument, so any SelectBy value gives the same answer.
        /// </summary>
        public Visibility SelectAllEntitiesByVisibility => GetVisibility(CanSelectAllEntitiesBy(SelectBy.ElementType));

        private void SelectAllNotches()
        {
            PatternEditor.SelectAllNotches();
        }

        /// <summary>
        /// CanExecute follows the menu item's visibility, so the item and the command change
        /// together.
        /// </summary>
        public RelayCommand SelectAllNotchesCommand => _selectAllNotchesCommand ??= new RelayCommand(SelectAllNotches, () => SelectAllNotchesVisibility == Visibility.Visible);

        /// <summary>
        /// Shows the inner entities lying outside the perimeter, which keep it from being valid.
        /// </summary>
        private void SelectEntitiesOutsidePerimeter(IList<Entity> entities)
        {
            // Entities without a visual in the editor are dropped first, so the report lists only
            // entities that can be selected.
            var toSelect = entities.Where(e => PatternEditor.EntityVisuals.ContainsKey(e)).ToList();
            PatternEditor.SelectEntities(toSelect, new SelectEntitiesReport(toSelect));
            PatternEditor.RefreshPanelContent();
        }

        /// <summary>
        /// The element panel and its commands follow a change of the real or virtual selection.
        /// </summary>
        private void RefreshAfterSelecting()
        {
            // This command's CanExecute depends on the selection, so it is raised together with
            // the visibility properties of the context menu.
            ViewPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => SelectAllEntitiesVisibility);
            RaisePropertyChanged(() => SelectAllEntitiesByVisibility);
            RaisePropertyChanged(() => SelectAllNotchesVisibility);
            RaisePropertyChanged(() => DeselectAllEntitiesVisibility);
            RaisePropertyChanged(() => InvertEntitySelectionVisibility);
            RaisePropertyChanged(() => SelectionContextMenuSeparatorVisibility);
            RaisePropertyChanged(() => RemoveEntitiesVisibility);
        }

        /// <summary>
        /// Entities highlighted in the element explorer become the selection and their properties
        /// are shown; with a selection and nothing highlighted, the explorer is shown instead.
        /// </summary>
        private void ViewPropertiesOrExplorer()
        {
            if (!CanViewPropertiesOrExplorer())
                return;

            // Entities highlighted in the explorer take priority over the editor's real selection.
            var virtuallySelected = PatternEditor.EntityVisuals.VirtuallySelectedInteractive.ToList();
            if (virtuallySelected.Any())
            {
                // The explorer highlight is cleared before the same entities are selected in the
                // editor, so they are not both highlighted and selected.
                ElementExplorer.ClearSelectedElements();
                PatternEditor.SelectEntities(virtuallySelected, new SelectEntitiesReport(virtuallySelected));
                PatternEditor.RefreshPanelContent();
            }
            else
            {
                var selected = PatternEditor.EntityVisuals.SelectedInteractive.ToList();
                // The real selection moves to the explorer: it is cleared in the editor and handed
                // to ElementExplorer.SelectElements instead.
                PatternEditor.DeselectAllEntities();
                ElementExplorer.SelectElements(selected);
            }

            // Both branches change what is selected, so the menu and this command are refreshed
            // either way.
            RefreshAfterSelecting();
        }

        /// <summary>
        /// Needs a real or virtual selection and an idle editor.
        /// </summary>
        private bool CanViewPropertiesOrExplorer() => PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive().Any() && IsPatternEditorIdle;

        public RelayCommand ViewPropertiesOrExplorerCommand => _viewPropertiesOrExplorerCommand ??= new RelayCommand(ViewPropertiesOrExplorer, CanViewPropertiesOrExplorer);

        #endregion

        #region Seam Presets

        /// <summary>
        /// The number of slots the preset list is padded up to after loading or resetting; a file
        /// holding more presets keeps all of them, since only a shortfall is filled.
        /// </summary>
        private const int SeamPresetCount = 5;

        /// <summary>
        /// Reads the presets from their file; a missing or unreadable file gives five empty
        /// presets. Problems are written to the presets log.
        /// </summary>
        private void LoadSeamPresets()
        {
            var data = new SeamPresetCollectionData();
            var fileName = ApplicationContainer.SeamAllowancePresetsFile;
            // Without a file the empty default data is used and no log is written.
            if (File.Exists(fileName))
            {
                // Collects problems found while parsing, so they are written out even when reading
                // throws.
                var errorRecord = new AtomicErrorRecord();
                try
                {
                    var root = XDocument.Load(fileName).Root;
                    // A missing root or version attribute falls back to version 1 through the
                    // factory passed to ReadAsInteger.
                    var version = AtomicReader.ReadAsInteger(root?.Attribute(SeamPresetCollectionDataXml.Constants.Version)?.Value, () => 1, errorRecord);
                    // A null result from the builder is replaced with empty data, so the steps
                    // below never see null.
                    data = SeamPresetCollectionDataXml.ObjectBuilder.BuildObject(root, version, () => new SeamPresetCollectionData(), errorRecord) ?? new SeamPresetCollectionData();
                }
                catch (Exception ex)
                {
                    // Any exception, including malformed XML from XDocument.Load, discards partly
                    // read data and starts from empty presets.
                    errorRecord.Add("Failed reading the seam presets: {0}", ex.Message);
                    data = new SeamPresetCollectionData();
                }
                finally
                {
                    // The log is written whenever the file existed, whether reading succeeded or
                    // failed.
                    errorRecord.WriteToFile(ApplicationContainer.SeamAllowancePresetsLogFile, new Common.UI.About.AboutProduct(true).Version);
                }
            }

            // Each preset receives callbacks that set ActiveSeamPreset and apply a preset, which
            // is how the preset buttons reach this context.
            SeamPresets.WithData(data, ToolMap, SettingsSource, p => ActiveSeamPreset = p, ApplySeamPreset);
            // Example: a file with two presets gets three more, each with an empty name and 0 as
            // its second argument.
            while (SeamPresets.Count < SeamPresetCount)
            {
                SeamPresets.Add(new SeamPreset(string.Empty, 0, ToolMap, ReferenceLayer, SettingsSource, p => ActiveSeamPreset = p, ApplySeamPreset));
            }

            // The first checked preset becomes active, otherwise the first slot; First cannot fail
            // here because the loop above ensures at least five presets.
            ActiveSeamPreset = SeamPresets.FirstOrDefault(p => p.IsChecked) ?? SeamPresets.First();
        }

        public void SaveSeamPresets()
        {
            try
            {
                // Always written as version 1 under the Root element, the same version
                // LoadSeamPresets assumes when the attribute is absent.
                var element = SeamPresetCollectionDataXml.ElementBuilder.BuildElement(SeamPresetCollectionDataXml.Constants.Root, SeamPresets.GetData(), 1);
                new XDocument(element).Save(ApplicationContainer.SeamAllowancePresetsFile);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller never sees a save error.
                Logger.LogException(ex);
            }
        }

        private void ApplySeamPreset(SeamPreset preset)
        {
            var feature = PatternEditor.GetFeature<ApplySeamPresetToEntities>();
            // A null preset, or a feature that cannot run, leaves the entities unchanged.
            if (preset != null && feature.CanExecute())
                feature.Execute(preset);
        }

        private void ApplyActiveSeamPreset() => ApplySeamPreset(ActiveSeamPreset);

        /// <summary>
        /// CanExecute repeats both checks of ApplySeamPreset, so the button is disabled instead of
        /// silently doing nothing.
        /// </summary>
        public RelayCommand ApplyActiveSeamPresetCommand => _applyActiveSeamPresetCommand ??=
            new RelayCommand(ApplyActiveSeamPreset, () => ActiveSeamPreset != null && PatternEditor.GetFeature<ApplySeamPresetToEntities>().CanExecute());

        private void ChangeActiveSeamPreset(int index)
        {
            // Indexes outside the list are ignored; with five presets, index 5 or -1 leaves the
            // active preset as it is.
            if (index >= 0 && index < SeamPresets.Count)
                ActiveSeamPreset = SeamPresets[index];
        }

        public RelayCommand<int> ChangeActiveSeamPresetCommand => _changeActiveSeamPresetCommand ??= new RelayCommand<int>(ChangeActiveSeamPreset);

        /// <summary>
        /// Both seam commands ask the editor's feature for CanExecute, fetching the feature anew on
        /// each check and each run.
        /// </summary>
        public RelayCommand ConvertSeamToEntitiesCommand => _convertSeamToEntitiesCommand ??=
            new RelayCommand(() => PatternEditor.GetFeature<ConvertSeamToEntities>().Execute(), () => PatternEditor.GetFeature<ConvertSeamToEntities>().CanExecute());

        public RelayCommand RemoveSeamFromEntitiesCommand => _removeSeamFromEntitiesCommand ??=
            new RelayCommand(() => PatternEditor.GetFeature<RemoveSeamFromEntities>().Execute(), () => PatternEditor.GetFeature<RemoveSeamFromEntities>().CanExecute());

        /// <summary>
        /// The presets are edited in the options of the seam preset panel (SeamPresetOptionsView),
        /// shown in the editor's panel.
        /// </summary>
        private void EditSeamPresets()
        {
            // A new view is created on each call, bound to this context as its DataContext.
            PanelContent = new SeamPresetOptionsView { DataContext = this };
        }

        public RelayCommand EditSeamPresetsCommand => _editSeamPresetsCommand ??= new RelayCommand(EditSeamPresets);

        private void ResetSeamPresets()
        {
            // Any answer other than Yes leaves the presets untouched.
            if (UniformMessageBox.ShowConfirmation(EditorWindow, Resources.ResetSeamPresetsConfirmation, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            // The same rebuild as in loading, but from empty data, so all five slots end up blank.
            SeamPresets.WithData(new SeamPresetCollectionData(), ToolMap, SettingsSource, p => ActiveSeamPreset = p, ApplySeamPreset);
            while (SeamPresets.Count < SeamPresetCount)
            {
                SeamPresets.Add(new SeamPreset(string.Empty, 0, ToolMap, ReferenceLayer, SettingsSource, p => ActiveSeamPreset = p, ApplySeamPreset));
            }

            // Unlike loading, no checked preset is looked for; the first slot is always chosen.
            ActiveSeamPreset = SeamPresets.First();
            // Saved immediately, so the reset lasts without a separate save.
            SaveSeamPresets();
        }

        public RelayCommand ResetSeamPresetsCommand => _resetSeamPresetsCommand ??= new RelayCommand(ResetSeamPresets);

        #endregion

        #region Guides

        private void EraseGuides()
        {
            // The guides are removed by running the RemoveGuides action in the editor.
            PatternEditor.Run<RemoveGuides>();
        }

        public RelayCommand EraseGuidesCommand => _eraseGuidesCommand ??= new RelayCommand(EraseGuides);

        #endregion

        #region Perimeter

        private void ChangePerimeterType(PerimeterType perimeterType)
        {
            // Returns when no pattern is open or the type is already the current one, so the
            // editor receives no change that does nothing.
            if (EditablePattern == null || EditablePattern.PerimeterType == perimeterType)
                return;

            PatternEditor.ChangePerimeterType(perimeterType);
        }

        public RelayCommand<PerimeterType> ChangePerimeterTypeCommand => _changePerimeterTypeCommand ??=
            new RelayCommand<PerimeterType>(ChangePerimeterType, t => EditablePattern != null && IsPatternEditorIdle);

        /// <summary>
        /// Marking means both Mark and Inkjet, and the marking flag counts as on only when both are
        /// excluded.
        /// </summary>
        private static readonly ProcessType[] MarkingProcessTypes = { ProcessType.Mark, ProcessType.Inkjet };

        private static readonly ProcessType[] ReferenceProcessTypes = { ProcessType.Reference };

        /// <summary>
        /// Entities of marking tools are left out of the perimeter.
        /// </summary>
        public bool IsPerimeterExcludingMarkingTools
        {
            // Because All is used, a partial exclusion reads as false: Mark excluded without
            // Inkjet shows as unchecked.
            get { return EditablePattern != null && MarkingProcessTypes.All(EditablePattern.PerimeterOptions.ExclusiveProcessTypes.Contains); }
            set { ChangePerimeterExclusives(MarkingProcessTypes, value); }
        }

        /// <summary>
        /// Entities of reference tools are left out of the perimeter.
        /// </summary>
        public bool IsPerimeterExcludingReferenceTools
        {
            // With a single Reference type, the flag simply tells whether Reference is among the
            // excluded process types.
            get { return EditablePattern != null && ReferenceProcessTypes.All(EditablePattern.PerimeterOptions.ExclusiveProcessTypes.Contains); }
            set { ChangePerimeterExclusives(ReferenceProcessTypes, value); }
        }

        /// <summary>
        /// Builds new perimeter options from the old ones and passes both to the editor with a
        /// report describing the change.
        /// </summary>
        private void ChangePerimeterExclusives(IEnumerable<ProcessType> processTypes, bool isExcluding)
        {
            if (EditablePattern == null)
                return;

            var oldOptions = EditablePattern.PerimeterOptions;
            // An empty Layer array is passed, so only process types are added to or removed from
            // the excluded set.
            var newOptions = isExcluding
                ? oldOptions.WithExclusives(new Layer[0], processTypes)
                : oldOptions.WithoutExclusives(new Layer[0], processTypes);

            // The same resource text serves as both header strings of the report.
            var report = new ChangePerimeterOptionsReport(Resources.PerimeterOptionsChangedUndoHeader, Resources.PerimeterOptionsChangedUndoHeader, "Perimeter", oldOptions, newOptions);
            // Old and new options travel to the editor together with the report, whose header
            // texts come from the undo resource.
            PatternEditor.ChangePerimeterOptions(oldOptions, newOptions, report);

            // Both flags are raised, since both read the same ExclusiveProcessTypes.
            RaisePropertyChanged(() => IsPerimeterExcludingMarkingTools);
            RaisePropertyChanged(() => IsPerimeterExcludingReferenceTools);
        }

        /// <summary>
        /// The toggle goes through the property, so it flips the current all-excluded state. With
        /// only Mark excluded the flag reads false, and toggling then excludes both Mark and
        /// Inkjet.
        /// </summary>
        public RelayCommand ToggleIsPerimeterExcludingMarkingToolsCommand => _toggleIsPerimeterExcludingMarkingToolsCommand ??=
            new RelayCommand(() => IsPerimeterExcludingMarkingTools = !IsPerimeterExcludingMarkingTools, () => EditablePattern != null && IsPatternEditorIdle);

        public RelayCommand ToggleIsPerimeterExcludingReferenceToolsCommand => _toggleIsPerimeterExcludingReferenceToolsCommand ??=
            new RelayCommand(() => IsPerimeterExcludingReferenceTools = !IsPerimeterExcludingReferenceTools, () => EditablePattern != null && IsPatternEditorIdle);

        /// <summary>
        /// Checks the derived perimeter as accepting the pattern would, showing what keeps it
        /// from being valid.
        /// </summary>
        private void ValidateElementPerimeter()
        {
            // Without an open pattern nothing is checked.
            if (EditablePattern != null)
                ValidatePerimeterType();
        }

        public RelayCommand ValidateElementPerimeterCommand => _validateElementPerimeterCommand ??=
            new RelayCommand(ValidateElementPerimeter, () => EditablePattern != null && IsPatternEditorIdle);

        #endregion
    }
}
