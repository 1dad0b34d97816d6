/*
 * Supplies the bindable commands, check states and visibility flags for the pattern editor's
 * selection context menu and for its grid settings. Each menu command pairs an action method with
 * a Can predicate, and the action rechecks that predicate before delegating to PatternEditor. Grid
 * settings are read from and written straight to SettingsSource.PatternEditorSettings. Each setter
 * raises change notifications and then calls RefreshGridProperties, which rebuilds GridProperties
 * and assigns it to the editor canvas. Grid colour presets live in GridColorPresets, where slot 0
 * is always a built-in default that LoadGridColorPresets creates and SaveGridColorPresets leaves
 * out of the stored list.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Tools;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.PatternSmith.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class EditorWindowContext : ObservableObject, IPatternEditingSource, IToolInputSource,
        IPlottingToolCollectionSource, IUniformPatternImageDataSource, IFocusableContentHost, IServiceProvider, IScrollIntoViewDataContext
    {
        #region Properties

        #region Selection Context Menu

        #region Select All

        /// <summary>
        /// Visible only when the side panel shows ElementProperties and the first selected
        /// ContinuousEntity has notches; later selected entities are not checked. With no
        /// ContinuousEntity selected, FirstOrDefault yields null, the ?. chain gives null, and null
        /// == true is false, so the result is Collapsed.
        /// </summary>
        public Visibility SelectAllNotchesVisibility =>
            PanelContent is ElementProperties && PatternEditor.GetSelectedEntities<ContinuousEntity>()
                .FirstOrDefault()?.HasNotches() == true
                ? Visibility.Visible
                : Visibility.Collapsed;

        #endregion

        #region Deselect All

        /// <summary>
        /// Rechecks the predicate so that a direct call does nothing when nothing is selected,
        /// matching what the disabled command would do.
        /// </summary>
        private void DeselectAllEntities()
        {
            if (!CanDeselectAllEntities())
            {
                return;
            }

            PatternEditor.DeselectAllEntities();
        }

        private bool CanDeselectAllEntities()
        {
            // True as soon as any entry in the editor's selection-state map has the value true.
            return PatternEditor.EntitySelectionStates.Any(p => p.Value);
        }

        /// <summary>
        /// Created on first read and cached in the backing field; RelayCommand calls
        /// CanDeselectAllEntities whenever WPF re-queries CanExecute.
        /// </summary>
        public RelayCommand DeselectAllEntitiesCommand =>
            _deselectAllEntitiesCommand ?? (_deselectAllEntitiesCommand =
                new RelayCommand(DeselectAllEntities, CanDeselectAllEntities));

        public Visibility DeselectAllEntitiesVisibility => GetVisibility(CanDeselectAllEntities());

        #endregion

        #region Invert Selection

        private void InvertEntitySelection()
        {
            PatternEditor.InvertEntitySelection();
        }

        /// <summary>
        /// Has no CanExecute predicate, so it is always enabled; InvertEntitySelectionVisibility
        /// decides whether the item is shown at all.
        /// </summary>
        public RelayCommand InvertEntitySelectionCommand => _invertEntitySelectionCommand ??
                                                            (_invertEntitySelectionCommand =
                                                                new RelayCommand(InvertEntitySelection));

        /// <summary>
        /// Shown only for a partial selection. With 3 entities and 1 selected, Any is true and All
        /// is false, so it is Visible. With all 3 selected, or none, or an empty map, it is
        /// Collapsed.
        /// </summary>
        public Visibility InvertEntitySelectionVisibility =>
            GetVisibility(PatternEditor.EntitySelectionStates.Any(p => p.Value) &&
                          !PatternEditor.EntitySelectionStates.All(p => p.Value));

        #endregion

        /// <summary>
        /// Shows the separator if any of the listed selection items is visible, so it never appears
        /// with nothing beside it. Each getter is re-evaluated on every read.
        /// </summary>
        public Visibility SelectionContextMenuSeparatorVisibility =>
            SelectAllEntitiesVisibility == Visibility.Visible ||
            SelectAllEntitiesByVisibility == Visibility.Visible ||
            SelectAllNotchesVisibility == Visibility.Visible ||
            InvertEntitySelectionVisibility == Visibility.Visible
            || DeselectAllEntitiesVisibility == Visibility.Visible
                ? Visibility.Visible
                : Visibility.Collapsed;

        #endregion

        #region Zoom

        private void ZoomAll()
        {
            PatternEditor.ZoomAll();
        }

        /// <summary>
        /// No predicate, so zooming to everything is always enabled.
        /// </summary>
        public RelayCommand ZoomAllCommand =>
            _zoomAllCommand ?? (_zoomAllCommand = new RelayCommand(ZoomAll));

        private void ZoomSelected()
        {
            PatternEditor.ZoomSelected();
        }

        /// <summary>
        /// Virtually selected interactive visuals count as well as the real selection, so zooming
        /// works when either one is non-empty.
        /// </summary>
        private bool CanZoomSelected()
        {
            return PatternEditor.EntityVisuals.Selected.Any() ||
                   PatternEditor.EntityVisuals.VirtuallySelectedInteractive.Any();
        }

        public RelayCommand ZoomSelectedCommand =>
            _zoomSelectedCommand ?? (_zoomSelectedCommand = new RelayCommand(ZoomSelected, CanZoomSelected));

        public Visibility ZoomSelectedVisibility => CanZoomSelected() ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region Corner Radius

        private void BreakAtCorners()
        {
            if (!CanBreakAtCorners())
            {
                return;
            }

            PatternEditor.Run<BreakAtCorners>();
        }

        private bool CanBreakAtCorners()
        {
            // Enabled when at least one real or virtual selected interactive entity is a type that
            // BreakAtCornersTool supports; Run<BreakAtCorners> then does the actual work.
            return PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive()
                .Any(BreakAtCornersTool.IsSupportedEntityType);
        }

        public RelayCommand BreakAtCornersCommand =>
            _breakAtCornersCommand ?? (_breakAtCornersCommand =
                new RelayCommand(BreakAtCorners, CanBreakAtCorners));


        public Visibility BreakAtCornersVisibility => CanBreakAtCorners() ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region Perimeter

        /// <summary>
        /// state true means include, false means exclude. With true, only entities whose
        /// ExcludeFromPerimeter is true are picked and replaced with copies that have it set to
        /// false. With false, the reverse happens. Entities already in the target state are left
        /// untouched.
        /// </summary>
        private void IncludeInPerimeter(bool state)
        {
            var editableEntities = PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive()
                .Where(e => e is ContinuousEntity cEntity && cEntity.ExcludeFromPerimeter == state).ToList().AsReadOnly();

            // This should never happen, but sanity check just the same
            if (!editableEntities.Any())
            {
                return;
            }

            // Select keeps the order of editableEntities, so the replacements line up one-to-one
            // with the originals passed to ReplaceEntities.
            var newEntities = editableEntities.Select(e =>
                ((ContinuousEntity) e).With(excludeFromPerimeter: !state)).Cast<Entity>().ToList().AsReadOnly();

            // The old entities, their replacements and a report carrying the new exclude flag all
            // go to the editor in one call.
            PatternEditor.ReplaceEntities(editableEntities, newEntities,
                new ExcludeEntitiesFromPerimeterReport(editableEntities, !state));
        }

        private void IncludeInPerimeter()
        {
            if (!CanIncludeInPerimeter())
            {
                return;
            }

            // Passing true flips every selected entity that is currently excluded back to
            // included.
            IncludeInPerimeter(true);
        }

        private bool CanIncludeInPerimeter()
        {
            return PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive()
                .Any(e => e is ContinuousEntity cEntity && cEntity.ExcludeFromPerimeter);
        }

        public RelayCommand IncludeInPerimeterCommand => _includeInPerimeterCommand ??
                                                         (_includeInPerimeterCommand =
                                                             new RelayCommand(IncludeInPerimeter,
                                                                 CanIncludeInPerimeter));

        /// <summary>
        /// All returns true for an empty sequence, so with nothing selected this reads as checked.
        /// Any selected non-continuous entity makes it false. A mixed selection leaves both this
        /// and IsExcludeInPerimeterChecked false.
        /// </summary>
        public bool IsIncludeInPerimeterChecked =>
            PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive()
                .All(e => e is ContinuousEntity cEntity && !cEntity.ExcludeFromPerimeter);

        private void ExcludeFromPerimeter()
        {
            if (!CanExcludeFromPerimeter())
            {
                return;
            }

            // Passing false flips every selected entity that is currently included to excluded.
            IncludeInPerimeter(false);
        }

        private bool CanExcludeFromPerimeter()
        {
            return PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive()
                .Any(e => e is ContinuousEntity cEntity && !cEntity.ExcludeFromPerimeter);
        }

        public RelayCommand ExcludeFromPerimeterCommand => _excludeFromPerimeterCommand ??
                                                           (_excludeFromPerimeterCommand =
                                                               new RelayCommand(ExcludeFromPerimeter,
                                                                   CanExcludeFromPerimeter));

        /// <summary>
        /// Mirror of IsIncludeInPerimeterChecked and has the same empty-selection behaviour: with
        /// no selection it is true.
        /// </summary>
        public bool IsExcludeInPerimeterChecked =>
            PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive()
                .All(e => e is ContinuousEntity cEntity && cEntity.ExcludeFromPerimeter);

        /// <summary>
        /// All is true for an empty selection too, so the perimeter items collapse both when
        /// nothing is selected and when no selected entity is a ContinuousEntity.
        /// </summary>
        public Visibility PerimeterAttributeVisibility
        {
            get
            {
                if (PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive()
                    .All(e => !(e is ContinuousEntity)))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        #endregion

        #region Fiducials

        private void SetAsFiducial()
        {
            if (!CanSetAsFiducial())
            {
                return;
            }

            PatternEditor.GetFeature<SetEntityAsFiducial>().Execute();
        }

        private bool CanSetAsFiducial()
        {
            // Enabled if the feature's candidate entities include at least one that is not already
            // a fiducial. The out value returned by EntityIsFiducial is discarded.
            return PatternEditor.GetFeature<SetEntityAsFiducial>().GetEntities().Any(e =>
                !FiducialLayer.EntityIsFiducial(e, out var _));
        }

        public RelayCommand SetAsFiducialCommand =>
            _setAsFiducialCommand ?? (_setAsFiducialCommand = new RelayCommand(SetAsFiducial, CanSetAsFiducial));

        public Visibility SetAsFiducialVisibility => CanSetAsFiducial() ? Visibility.Visible : Visibility.Collapsed;

        private void ClearAsFiducial()
        {
            if (!CanClearAsFiducial())
            {
                return;
            }

            PatternEditor.GetFeature<ClearEntityAsFiducial>().Execute();
        }

        private bool CanClearAsFiducial()
        {
            return PatternEditor.GetFeature<ClearEntityAsFiducial>().GetEntities().Any();
        }

        /// <summary>
        /// Built without CanClearAsFiducial, so it is always enabled. ClearAsFiducial's own guard
        /// turns an empty case into a no-op, and ClearAsFiducialVisibility hides the item.
        /// </summary>
        public RelayCommand ClearAsFiducialCommand =>
            _clearAsFiducialCommand ?? (_clearAsFiducialCommand = new RelayCommand(ClearAsFiducial));

        public Visibility ClearAsFiducialVisibility => CanClearAsFiducial() ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region Relics

        private void ClearRelics()
        {
            if (!CanClearRelics())
            {
                return;
            }

            PatternEditor.ClearRelicEntities();
        }

        private bool CanClearRelics()
        {
            return PatternEditor.HasRelicEntities();
        }

        public RelayCommand ClearRelicsCommand =>
            _clearRelicsCommand ?? (_clearRelicsCommand = new RelayCommand(ClearRelics, CanClearRelics));

        /// <summary>
        /// When the set of relic entities changes, asks bound controls to re-query CanClearRelics
        /// so the command's enabled state follows the editor.
        /// </summary>
        private void PatternEditor_RelicEntitiesChanged(object sender, EventArgs e)
        {
            ClearRelicsCommand.RaiseCanExecuteChanged();
        }

        public Visibility ClearRelicsVisibility =>
            PatternEditor.HasRelicEntities() ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region Grid Settings Presets

        /// <summary>
        /// Wraps stored settings in a preset and subscribes this context to its lock, rename and
        /// remove events. Only user presets are built here; the default preset at slot 0 is created
        /// without these subscriptions.
        /// </summary>
        private GridColorPreset GetGridColorPreset(GridColorPresetSettings settings)
        {
            var gridPreset = new GridColorPreset(settings);
            gridPreset.IsLockingAllColorSelectionsChanged += GridColorPreset_IsLockingAllColorSelectionsChanged;
            gridPreset.RenameRequested += GridColorPreset_RenameRequested;
            gridPreset.RemoveRequested += GridColorPreset_RemoveRequested;
            return gridPreset;
        }

        private void LoadGridColorPresets()
        {
            // Slot 0 is the built-in default, taken from the theme's grid colour resource keys. It
            // is added before the stored presets so that saved indices line up.
            GridColorPresets.Add(new GridColorPreset(Resources.Default,
                AssetResourceKeys.PatternEditorGridLineColor, AssetResourceKeys.PatternEditorGridOriginColor,
                AssetResourceKeys.PatternEditorGridLabelColor, AssetResourceKeys.PatternEditorGridLabelAlternateColor));

            foreach (var preset in SettingsSource.PatternEditorSettings.GridColorPresets)
            {
                GridColorPresets.Add(GetGridColorPreset(preset));
            }

            // Restores the saved selection index. For an out-of-range index, such as 5 with only 3
            // presets or -1, ElementAtOrDefault returns null and the default at slot 0 is used
            // instead. The backing field is written directly, so no setter logic runs here.
            _selectedGridColorPreset = GridColorPresets.ElementAtOrDefault(
                                           SettingsSource.PatternEditorSettings.SelectedGridColorPreset) ??
                                       GridColorPresets.First();

            // Pushes the chosen preset's four colours into the pickers so the colour UI starts in
            // step with the active preset.
            GridLineColorPicker.Properties.ChangeSelectedColor(_selectedGridColorPreset.LineColor);
            GridOriginColorPicker.Properties.ChangeSelectedColor(_selectedGridColorPreset.OriginColor);
            GridLabelColorPicker.Properties.ChangeSelectedColor(_selectedGridColorPreset.LabelColor);
            GridLabelColorPicker.AlternateProperties.ChangeSelectedColor(_selectedGridColorPreset.AlternateLabelColor);
        }

        private void SaveGridColorPresets()
        {
            // Clear followed by AddRange replaces the stored list, and Skip(1) drops the built-in
            // default.
            SettingsSource.PatternEditorSettings.GridColorPresets.Clear();
            SettingsSource.PatternEditorSettings.GridColorPresets.AddRange(
                GridColorPresets.Skip(1).Select(p => p.GetSettings()));
            // The index is taken in the full list, default included, which is the same layout Load
            // rebuilds. With the default plus two user presets and the second user preset
            // selected, 2 is saved; on load, slot 0 is the default again, so index 2 lands on the
            // same preset.
            SettingsSource.PatternEditorSettings.SelectedGridColorPreset = GridColorPresets.IndexOf(SelectedGridColorPreset);
        }

        #endregion

        #region Grid Appearance Settings

        /// <summary>
        /// Falls back to black when the theme resource is missing or is not a SolidColorBrush.
        /// </summary>
        private Color GetEditorBackgroundColor()
        {
            return (PatternEditor.TryFindResource(AssetResourceKeys.EditorBackground) as SolidColorBrush)?.Color ??
                   Colors.Black;
        }

        /// <summary>
        /// Combines the two settings into flags: rows only gives Rows, both give Rows | Columns,
        /// and neither gives None.
        /// </summary>
        private GridLabels GridAlternatingLabelFlags
        {
            get
            {
                var gridLabels = GridLabels.None;

                if (SettingsSource.PatternEditorSettings.IsUsingAlternatingColorsOnGridRows)
                {
                    gridLabels |= GridLabels.Rows;
                }

                if (SettingsSource.PatternEditorSettings.IsUsingAlternatingColorsOnGridColumns)
                {
                    gridLabels |= GridLabels.Columns;
                }

                return gridLabels;
            }
        }

        /// <summary>
        /// Exponential converts the stored spacing from native length with
        /// LengthConverter.FromNative and rounds it to 3 decimals. Its last argument is true for
        /// every unit except inches. NormalizedIntervals looks up GridCellDensityMap by the current
        /// GridDensity. Any other mode value throws ArgumentOutOfRangeException.
        /// </summary>
        private GridCellScalingFormula GetGridScalingFormulaFromSettings()
        {
            switch (SettingsSource.PatternEditorSettings.GridScalingMode)
            {
                case GridScalingFormulaType.Exponential:
                    return new ExponentialScalingFormula(Math.Round(SettingsSource.LengthConverter.FromNative(
                            SettingsSource.PatternEditorSettings
                                .GridCellSpacing), 3),
                        SettingsSource.PatternEditorSettings.IsGridCellSpacingMinimum,
                        SettingsSource.LengthUnits != LengthUnits.Inches);
                case GridScalingFormulaType.NormalizedIntervals:
                    return new NormalizedIntervalScalingFormula(PatternEditorSettings
                        .GridCellDensityMap[GridDensity]);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns null when the grid is hidden or no preset is selected, and the canvas then
        /// receives null. A new object is built on every read from the current settings. Backdrop
        /// opacity is held as a percentage and divided by 100, so 40 becomes 0.4f. Labels and
        /// backdrop are each either on both axes or on none.
        /// </summary>
        public GridProperties GridProperties
        {
            get
            {
                if (!IsShowingGrid || SelectedGridColorPreset == null)
                {
                    return null;
                }

                // Grid labels are built in SettingsSource.LengthUnits with that unit's digit count.
                return new GridProperties(GetGridScalingFormulaFromSettings(), false, SettingsSource.LengthUnits,
                    AppSettings.Default.LengthUnitsDigitCount[SettingsSource.LengthUnits], 
                    new GridLineProperties(GridLineOptions.Both, SelectedGridColorPreset.LineColor,
                        1.0f, null, PatternRenderingZOrders.GridLine),
                    new GridLineProperties(GridLineOptions.Both, SelectedGridColorPreset.OriginColor,
                        1.0f, null, PatternRenderingZOrders.GridOrigin),
                    IsShowingGridLabels
                        ? GridLabels.Columns | GridLabels.Rows
                        : GridLabels.None,
                    SettingsSource.PatternEditorSettings.IsUsingGridBackdrop
                        ? GridLabels.Columns | GridLabels.Rows
                        : GridLabels.None, GetEditorBackgroundColor(),
                    (float) SettingsSource.PatternEditorSettings.GridBackdropOpacity /
                    100,
                    SettingsSource.PatternEditorSettings.GridFontFamilyName, SettingsSource.PatternEditorSettings.GridFontSize, SelectedGridColorPreset.LabelColor,
                    SelectedGridColorPreset.AlternateLabelColor, GridAlternatingLabelFlags,
                    SettingsSource.PatternEditorSettings.IsSwappingAlternatingColors, PatternRenderingZOrders.Text);
            }
        }

        /// <summary>
        /// Does nothing until the editor has a canvas. Otherwise it replaces the canvas grid with a
        /// freshly built GridProperties, or with null.
        /// </summary>
        private void RefreshGridProperties()
        {
            if (PatternEditor.Canvas == null)
            {
                return;
            }

            PatternEditor.Canvas.GridProperties = GridProperties;
        }

        public bool IsShowingGrid
        {
            get => SettingsSource.PatternEditorSettings.IsShowingGrid;
            set
            {
                SettingsSource.PatternEditorSettings.IsShowingGrid = value;
                RaisePropertyChanged(() => IsShowingGrid);
                RefreshGridProperties();
                // Gives keyboard focus back to the editor view after the toggle, if a view exists.
                PatternEditor.View?.Focus();

                // The origin is shown unless the grid is on and the hide-centermark-with-grid
                // setting is also on. For example, grid on with hiding on gives false, while grid
                // off gives true whatever the hiding setting is.
                PatternEditor.IsShowingOrigin = !SettingsSource.PatternEditorSettings.IsShowingGrid ||
                                                !SettingsSource.PatternEditorSettings.IsHidingCentermarkWithGrid;
            }
        }

        public bool IsShowingGridLabels
        {
            get => SettingsSource.PatternEditorSettings.IsShowingGridLabels;
            set
            {
                SettingsSource.PatternEditorSettings.IsShowingGridLabels = value;
                RaisePropertyChanged(() => IsShowingGridLabels);
                PatternEditor.View?.Focus();
                RefreshGridProperties();
            }
        }

        #endregion

        #region Grid Scaling Settings

        /// <summary>
        /// The only property in this region with its own backing field; MvvmLight's Set raises
        /// PropertyChanged only when the value actually differs.
        /// </summary>
        public Visibility SnapLimitWarningVisibility
        {
            get => _snapLimitWarningVisibility;
            set => Set(() => SnapLimitWarningVisibility, ref _snapLimitWarningVisibility, value);
        }

        /// <summary>
        /// Assigning false does not change the mode; only assigning true does. Both scaling
        /// properties read the single GridScalingMode, so they stay mutually exclusive. Each setter
        /// notifies all four dependent properties so the paired options and the mode-specific
        /// panels update together.
        /// </summary>
        public bool IsExponentialScaling
        {
            get => SettingsSource.PatternEditorSettings.GridScalingMode == GridScalingFormulaType.Exponential;
            set
            {
                if (value)
                {
                    SettingsSource.PatternEditorSettings.GridScalingMode = GridScalingFormulaType.Exponential;
                }

                RaisePropertyChanged(() => IsExponentialScaling);
                RaisePropertyChanged(() => IsNormalizedIntervalScaling);
                RaisePropertyChanged(() => GridCellSpacingVisibility);
                RaisePropertyChanged(() => GridDensityVisibility);
                RefreshGridProperties();
            }
        }

        /// <summary>
        /// Counterpart of IsExponentialScaling that selects normalized intervals, with the same
        /// rule that only assigning true changes the mode.
        /// </summary>
        public bool IsNormalizedIntervalScaling
        {
            get => SettingsSource.PatternEditorSettings.GridScalingMode == GridScalingFormulaType.NormalizedIntervals;
            set
            {
                if (value)
                {
                    SettingsSource.PatternEditorSettings.GridScalingMode = GridScalingFormulaType.NormalizedIntervals;
                }

                RaisePropertyChanged(() => IsExponentialScaling);
                RaisePropertyChanged(() => IsNormalizedIntervalScaling);
                RaisePropertyChanged(() => GridCellSpacingVisibility);
                RaisePropertyChanged(() => GridDensityVisibility);
                RefreshGridProperties();
            }
        }

        /// <summary>
        /// Stored as given. GetGridScalingFormulaFromSettings converts it with FromNative, so the
        /// stored value is treated as a native length, and it only matters in exponential mode.
        /// </summary>
        public double GridCellSpacing
        {
            get => SettingsSource.PatternEditorSettings.GridCellSpacing;
            set
            {
                SettingsSource.PatternEditorSettings.GridCellSpacing = value;
                RaisePropertyChanged(() => GridCellSpacing);
                RefreshGridProperties();
            }
        }

        /// <summary>
        /// Visible only in exponential mode, the only mode whose formula reads the spacing and
        /// minimum flag.
        /// </summary>
        public Visibility GridCellSpacingVisibility =>
            GetVisibility(SettingsSource.PatternEditorSettings.GridScalingMode ==
                          GridScalingFormulaType.Exponential);

        public bool IsGridSpacingMinimum
        {
            get => SettingsSource.PatternEditorSettings.IsGridCellSpacingMinimum;
            set
            {
                SettingsSource.PatternEditorSettings.IsGridCellSpacingMinimum = value;
                RaisePropertyChanged(() => IsGridSpacingMinimum);
                RefreshGridProperties();
            }
        }

        /// <summary>
        /// Used only in normalized-interval mode, as the key into
        /// PatternEditorSettings.GridCellDensityMap.
        /// </summary>
        public int GridDensity
        {
            get => SettingsSource.PatternEditorSettings.GridDensity;
            set
            {
                SettingsSource.PatternEditorSettings.GridDensity = value;
                RaisePropertyChanged(() => GridDensity);
                RefreshGridProperties();
            }
        }

        /// <summary>
        /// Visible only in normalized-interval mode, the only mode whose formula reads the density.
        /// </summary>
        public Visibility GridDensityVisibility =>
            GetVisibility(SettingsSource.PatternEditorSettings.GridScalingMode ==
                          GridScalingFormulaType.NormalizedIntervals);

        #endregion

        #region Grid Color Settings

        public GridColorPicker GridLineColorPicker { get; }

        /// <summary>
        /// Ignored when no preset is selected or the preset is locking its colours, so picker
        /// changes never alter a locked preset. Otherwise it copies the colour into the preset and
        /// redraws the grid.
        /// </summary>
        private void GridLineColorPicker_SelectedColorChanged(object sender, EventArgs e)
        {
            if (SelectedGridColorPreset == null || SelectedGridColorPreset.IsLockingAllColorSelections)
            {
                return;
            }

            SelectedGridColorPreset.LineColor = GridLineColorPicker.Properties.SelectedColor;
            RefreshGridProperties();
        }

        public GridColorPicker GridOriginColorPicker { get; }

        /// <summary>
        /// Same rule as the line-colour handler, applied to the origin colour.
        /// </summary>
        private void GridOriginColorPicker_SelectedColorChanged(object sender, EventArgs e)
        {
            if (SelectedGridColorPreset == null || SelectedGridColorPreset.IsLockingAllColorSelections)
            {
                return;
            }

            SelectedGridColorPreset.OriginColor = GridOriginColorPicker.Properties.SelectedColor;
            RefreshGridProperties();
        }

        public GridLabelColorPicker GridLabelColorPicker { get; }

        #endregion

        #endregion
    }
}
