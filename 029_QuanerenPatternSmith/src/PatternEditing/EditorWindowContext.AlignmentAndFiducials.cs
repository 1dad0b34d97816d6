/*
 * Exposes the editor window's commands and bindable state for toggling geometry between polyline
 * and spline form, grouping entities, working with primary and secondary alignment parts and
 * fiducials, and choosing the active seam preset. Each command is a RelayCommand built on first
 * read and cached, and its can-execute predicate is checked again inside the action. Feature
 * commands then ask PatternEditor.ActivateFeatureCommand whether the chosen feature type may run
 * before executing it. Selection commands look up an interactive entity, select it with a
 * SelectEntitiesReport, refresh the panel and focus the view. Hover commands show or hide an
 * unselected entity's interactive points and re-render the canvas.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Features;
using GalaSoft.MvvmLight.CommandWpf;
using GroupEntities = Quaneren.Presentation.Pattern.Features.GroupEntities;
using UngroupEntities = Quaneren.Presentation.Pattern.Features.UngroupEntities;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class EditorWindowContext : ObservableObject, IPatternEditingSource, IToolInputSource,
        IPlottingToolCollectionSource, IUniformPatternImageDataSource, IFocusableContentHost, IScrollIntoViewDataContext, IServiceProvider
    {
        #region RoughGeometry / Smoothing Methods

        /// <summary>
        /// Activates the ConvertToPoly feature. It returns silently if the shared smoothing guard
        /// fails or if the editor's activate command refuses the type, so a direct call with a
        /// stale enabled state does nothing.
        /// </summary>
        private void RoughGeometry()
        {
            if (!CanSmoothRoughGeometry())
            {
                return;
            }

            // The feature is named by its Type, and that Type is the parameter passed to both
            // CanExecute and Execute of ActivateFeatureCommand.
            var featureType = typeof(ConvertToPoly);

            if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
            {
                return;
            }

            PatternEditor.ActivateFeatureCommand.Execute(featureType);
        }

        /// <summary>
        /// Built on first read and stored, so every binding gets the same instance. Rough and
        /// smooth share CanSmoothRoughGeometry, so both buttons enable and disable together.
        /// </summary>
        public RelayCommand RoughGeometryCommand => _roughGeometryCommand ?? (_roughGeometryCommand = new RelayCommand(RoughGeometry, CanSmoothRoughGeometry));

        /// <summary>
        /// Works like RoughGeometry but activates ConvertToSpline. It uses the same guard, so the
        /// only difference between the two actions is the target feature.
        /// </summary>
        private void SmoothGeometry()
        {
            if (!CanSmoothRoughGeometry())
            {
                return;
            }

            var featureType = typeof(ConvertToSpline);

            if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
            {
                return;
            }

            PatternEditor.ActivateFeatureCommand.Execute(featureType);
        }

        public RelayCommand SmoothGeometryCommand =>
            _smoothGeometryCommand ?? (_smoothGeometryCommand = new RelayCommand(SmoothGeometry, CanSmoothRoughGeometry));


        /// <summary>
        /// Turns the tri-state selection result into an image resource name. Any enum value other
        /// than True, False or Mixed throws, so a new ElementSelectionResult member must get a case
        /// here.
        /// </summary>
        private static string GetSmoothingImageName(ElementSelectionResult result)
        {
            switch (result)
            {
                case ElementSelectionResult.True:
                    return "SmoothingOn";

                case ElementSelectionResult.False:
                    return "SmoothingOff";

                case ElementSelectionResult.Mixed:
                    return "MixedSmoothing";

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// One icon serves both the smooth and rough buttons, and it reflects ConvertToPoly's view
        /// of the current selection. The image is fetched at 24 by 24 with this instance as
        /// context; if the result is not an ImageSource, the as-cast yields null.
        /// </summary>
        public ImageSource SmoothRoughGeometryImageSource => BindImageExtension.Get(GetSmoothingImageName(PatternEditor.GetFeature<ConvertToPoly>().GetElementSelectionResult()), 24, 24, this) as ImageSource;

        #endregion

        #region GroupUngroupEntities / Grouping Methods

        /// <summary>
        /// Needs at least two selected interactive entities: with one selected, Count() is 1 and
        /// the result is false even when the editor is idle.
        /// </summary>
        public bool IsGroupUngroupEntitiesEnabled => IsPatternEditorIdle && PatternEditor.EntityVisuals.SelectedInteractive.Count() > 1;

        /// <summary>
        /// Toggle action. If the GroupEntities feature reports that the selection is already
        /// grouped, it activates UngroupEntities; otherwise it activates GroupEntities. For
        /// example, selecting two parts of one group picks ungroup.
        /// </summary>
        private void GroupUngroupEntities()
        {
            if (!CanGroupUngroupEntities())
            {
                return;
            }

            // typeof resolves through the using aliases at the top to the Features types, so the
            // method names GroupEntities and UngroupEntities in this class are not what typeof
            // refers to.
            var featureType = PatternEditor.GetFeature<GroupEntities>().IsSelectedEntitiesGrouped ? typeof(UngroupEntities) : typeof(GroupEntities);

            if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
            {
                return;
            }

            PatternEditor.ActivateFeatureCommand.Execute(featureType);
        }

        /// <summary>
        /// The same predicate guards the toggle, group and ungroup commands, so all three have the
        /// same enabled state.
        /// </summary>
        private bool CanGroupUngroupEntities()
        {
            return IsGroupUngroupEntitiesEnabled;
        }

        public RelayCommand GroupUngroupEntitiesCommand => _groupUngroupEntitiesCommand ?? (_groupUngroupEntitiesCommand = new RelayCommand(GroupUngroupEntities, CanGroupUngroupEntities));

        /// <summary>
        /// Unlike the toggle, this always asks for grouping, whatever the current grouping state of
        /// the selection.
        /// </summary>
        private void GroupEntities()
        {
            if (!CanGroupUngroupEntities())
            {
                return;
            }

            var featureType = typeof(GroupEntities);

            if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
            {
                return;
            }

            PatternEditor.ActivateFeatureCommand.Execute(featureType);
        }

        public RelayCommand GroupEntitiesCommand => _groupEntitiesCommand ?? (_groupEntitiesCommand = new RelayCommand(GroupEntities, CanGroupUngroupEntities));

        /// <summary>
        /// Always asks for ungrouping, even when the selection is not grouped; whether that runs is
        /// left to ActivateFeatureCommand.CanExecute.
        /// </summary>
        private void UngroupEntities()
        {
            if (!CanGroupUngroupEntities())
            {
                return;
            }

            var featureType = typeof(UngroupEntities);

            if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
            {
                return;
            }

            PatternEditor.ActivateFeatureCommand.Execute(featureType);
        }

        public RelayCommand UngroupEntitiesCommand => _ungroupEntitiesCommand ?? (_ungroupEntitiesCommand = new RelayCommand(UngroupEntities, CanGroupUngroupEntities));

        /// <summary>
        /// Maps the selection result to a grouping icon name. Note that False maps to "Ungroup",
        /// not to a "...Off" style name, and values outside the three cases throw.
        /// </summary>
        private static string GetGroupingImageName(ElementSelectionResult result)
        {
            switch (result)
            {
                case ElementSelectionResult.True:
                    return "Grouped";

                case ElementSelectionResult.False:
                    return "Ungroup";

                case ElementSelectionResult.Mixed:
                    return "MixedGrouped";

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The icon follows the GroupEntities feature's selection result, so a partly grouped
        /// selection shows the mixed image.
        /// </summary>
        public ImageSource GroupUngroupEntitiesImageSource => BindImageExtension.Get(GetGroupingImageName(PatternEditor.GetFeature<GroupEntities>().GetElementSelectionResult()), 24, 24, this) as ImageSource;

        #endregion

        #region IPrimaryAlignmentCommand / ISecondaryAlignmentCommand Members

        /// <summary>
        ///     Is allowed to use the command and is there at least one part with primary alignment in the current pattern
        /// </summary>
        public bool IsPrimaryAlignmentEnabled => IsPatternEditorIdle && PatternEditor.EntityVisuals.Interactive.Any(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(0)));

        /// <summary>
        ///     Is allowed to use the command and is there at least one part with secondary alignment in the current pattern
        /// </summary>
        public bool IsSecondaryAlignmentEnabled => IsPatternEditorIdle && PatternEditor.EntityVisuals.Interactive.Any(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(1)));

        /// <summary>
        /// Here order 0 is primary and 1 is secondary, as the callers below pass. With nothing
        /// selected, the result is true if any interactive entity carries that alignment layer.
        /// With a selection, it is true only when exactly one entity is selected and that entity
        /// carries the layer; two selected entities always give false.
        /// </summary>
        private bool GetIsAlignmentRemovable(int order)
        {
            if (!PatternEditor.EntityVisuals.SelectedInteractive.Any())
            {
                return PatternEditor.EntityVisuals.Interactive.Any(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(order)));
            }
            return PatternEditor.EntityVisuals.SelectedInteractive.Count() == 1 && PatternEditor.EntityVisuals.SelectedInteractive.First().HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(order));
        }

        /// <summary>
        ///     Is allowed to use the command, there at least one part with primary alignment in the current pattern and the part is selected or if not selected also in the pattern
        /// </summary>
        public bool IsPrimaryAlignmentRemovable => IsPatternEditorIdle && GetIsAlignmentRemovable(0);

        /// <summary>
        ///     Is allowed to use the command, there at least one part with secondary alignment in the current pattern and the part is selected or if not selected also in the pattern
        /// </summary>
        public bool IsSecondaryAlignmentRemovable => IsPatternEditorIdle && GetIsAlignmentRemovable(1);

        /// <summary>
        /// The parameter must be a boxed int, because the cast throws for anything else, including
        /// null. It finds the first interactive entity with the default alignment layer at that
        /// position and shows its interactive points as a hover preview.
        /// </summary>
        private void AlignmentMouseEnter(object parameter)
        {
            var position = (int) parameter;
            var alignmentEntity = PatternEditor.EntityVisuals.Interactive.FirstOrDefault(e2 => e2.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(position)));
            if (alignmentEntity == null)
            {
                return;
            }

            // Selected entities are skipped, so hovering never changes the point display of a
            // selection. That keeps the matching leave handler from hiding points on a selected
            // entity.
            if (PatternEditor.EntityVisuals[alignmentEntity].IsSelected)
            {
                return;
            }

            // Rendering happens only after the point state changes; if no canvas is attached, the
            // change is made without a redraw.
            PatternEditor.EntityVisuals[alignmentEntity].ShowInteractivePoints(true);
            PatternEditor.Canvas?.Render();
        }

        public RelayCommand<object> AlignmentMouseEnterCommand => _alignmentMouseEnterCommand ?? (_alignmentMouseEnterCommand = new RelayCommand<object>(AlignmentMouseEnter));

        /// <summary>
        /// Mirror of AlignmentMouseEnter. It uses the same lookup and the same selected-entity
        /// skip, but hides the interactive points.
        /// </summary>
        private void AlignmentMouseLeave(object parameter)
        {
            var position = (int) parameter;
            var alignmentEntity = PatternEditor.EntityVisuals.Interactive.FirstOrDefault(e2 => e2.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(position)));
            if (alignmentEntity == null)
            {
                return;
            }

            if (PatternEditor.EntityVisuals[alignmentEntity].IsSelected)
            {
                return;
            }

            PatternEditor.EntityVisuals[alignmentEntity].ShowInteractivePoints(false);
            PatternEditor.Canvas?.Render();
        }

        public RelayCommand<object> AlignmentMouseLeaveCommand => _alignmentMouseLeaveCommand ?? (_alignmentMouseLeaveCommand = new RelayCommand<object>(AlignmentMouseLeave));

        /// <summary>
        /// Selects the first interactive entity with the alignment layer for this order. The
        /// ContainsKey check ensures the entity has a visual before selection. The same one-element
        /// list feeds both the report and the selection call.
        /// </summary>
        private void SelectAlignmentEntity(int order)
        {
            var part = PatternEditor.EntityVisuals.Interactive.FirstOrDefault(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(order)));

            if (part == null || !PatternEditor.EntityVisuals.ContainsKey(part))
            {
                return;
            }

            var toSelect = new[] {part}.ToList();

            var report = new SelectEntitiesReport(toSelect);

            PatternEditor.SelectEntities(toSelect, report);
            // The panel is refreshed after selection so it shows the newly selected part. The view
            // is then focused so keyboard input goes to the editor.
            PatternEditor.RefreshPanelContent();             

            PatternEditor.View?.Focus();
        }

        public RelayCommand SelectPrimaryAlignmentEntityCommand => _selectPrimaryAlignmentEntityCommand ?? (_selectPrimaryAlignmentEntityCommand = new RelayCommand(SelectPrimaryAlignmentEntity, CanSelectPrimaryAlignmentEntity));

        private void SelectPrimaryAlignmentEntity()
        {
            if (!CanSelectPrimaryAlignmentEntity())
            {
                return;
            }

            SelectAlignmentEntity(0);
        }

        /// <summary>
        /// Besides needing a primary alignment part and an idle editor, the current editing tool
        /// must allow entity selection.
        /// </summary>
        private bool CanSelectPrimaryAlignmentEntity()
        {
            return IsPrimaryAlignmentEnabled && EditingTool.IsAllowingEntitySelection;
        }

        public RelayCommand SelectSecondaryAlignmentEntityCommand => _selectSecondaryAlignmentEntityCommand ?? (_selectSecondaryAlignmentEntityCommand = new RelayCommand(SelectSecondaryAlignmentEntity, CanSelectSecondaryAlignmentEntity));

        private void SelectSecondaryAlignmentEntity()
        {
            if (!CanSelectSecondaryAlignmentEntity())
            {
                return;
            }

            SelectAlignmentEntity(1);
        }

        /// <summary>
        /// Secondary counterpart of CanSelectPrimaryAlignmentEntity: it checks order 1 in the same
        /// way.
        /// </summary>
        private bool CanSelectSecondaryAlignmentEntity()
        {
            return IsSecondaryAlignmentEnabled && EditingTool.IsAllowingEntitySelection;
        }

        #endregion Alignment

        #region IFiducialCommand / IMasterFiducialCommand

        /// <summary>
        ///     Is allowed to use the command and is there at least one Fiducial part in the pattern
        /// </summary>
        public bool IsFiducialOptionsEnabled => IsPatternEditorIdle && FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).Any();


        /// <summary>
        ///     Is allowed to use the command and is there a MasterFiducial part in the pattern
        /// </summary>
        public bool IsMasterFiducialOptionsEnabled => IsPatternEditorIdle && FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).Any(FiducialLayer.EntityIsMasterFiducial);

        /// <summary>
        ///     Return the right image for the SetFiducial button  
        /// </summary>
        public ImageSource SetFiducialIcon
        {
            get
            {
                // The Any() check is required because All() on an empty selection returns true.
                // Without it, an empty selection would show the clear icon.
                if (PatternEditor.EntityVisuals.SelectedInteractive.Any() && PatternEditor.EntityVisuals.SelectedInteractive.All(e => FiducialLayer.EntityIsFiducial(e, out _)))
                {
                    return BindImageExtension.Get("FiducialClear", 24, 24, this) as ImageSource;
                }

                return BindImageExtension.Get("Fiducial", 24, 24, this) as ImageSource;
            }
        }

        /// <summary>
        ///     Returns the resource key for the Tooltip depending on whether the selected entites are fiducials or not
        /// </summary>
        public ResourceKey SetFiducialToolTipKey
        {
            get
            {
                // Uses the same test as SetFiducialIcon, so the icon and the tooltip always agree
                // on set versus clear.
                if (PatternEditor.EntityVisuals.SelectedInteractive.Any() && PatternEditor.EntityVisuals.SelectedInteractive.All(e => FiducialLayer.EntityIsFiducial(e, out _)))
                {
                    return Quaneren.PatternSmith.Help.Tips.ClearEntityAsFiducial;
                }

                return Quaneren.PatternSmith.Help.Tips.SetEntityAsFiducial;
            }
        }

        /// <summary>
        ///     True if nothing is selected and a MasterFiducial exists,
        ///     the single selected entity is the MasterFiducial,
        ///     or more than one entity is selected and a MasterFiducial exists
        /// </summary>
        public bool IsMasterFiducialRemovable
        {
            // Works from three inputs. Cases: 0 selected with a master fiducial present gives
            // true; 1 selected gives true only when it is a fiducial whose circle is the master;
            // otherwise the result is true only when more than one entity is selected and a master
            // exists. For example, 3 selected non-master entities with a master in the pattern
            // give true, while 1 selected non-master gives false.
            get
            {
                if (!IsPatternEditorIdle)
                {
                    return false;
                }

                var selCount = PatternEditor.EntityVisuals.SelectedInteractive.Count();
                var selEntity = PatternEditor.EntityVisuals.SelectedInteractive.FirstOrDefault();
                var hasMasterFiducial = FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).Any(FiducialLayer.EntityIsMasterFiducial);

                switch (selCount)
                {
                    case 0 when hasMasterFiducial:
                    // EntityIsFiducial outputs the fiducial circle, and that circle, not the
                    // entity, is what EntityIsMasterFiducial tests.
                    case 1 when FiducialLayer.EntityIsFiducial(selEntity, out var circle) && FiducialLayer.EntityIsMasterFiducial(circle):
                        return true;
                }

                // Both operands are plain bools that are already computed, so the
                // non-short-circuit & gives the same result as &&.
                return selCount > 1 & hasMasterFiducial;
            }
        }

        /// <summary>
        ///     Returns the resource key for the SetAsMasterFiducial Tooltip
        /// </summary>
        public ResourceKey SetAsMasterFiducialToolTipKey => IsMasterFiducialRemovable ? Quaneren.PatternSmith.Help.Tips.SetEntityAsFiducial : Quaneren.PatternSmith.Help.Tips.SetEntityAsMasterFiducial;

        /// <summary>
        /// The parameter is ignored; the hover target is the first master fiducial among the
        /// interactive entities. Selected entities are skipped, as in the alignment hover handlers.
        /// </summary>
        private void MasterFiducialMouseEnter(object parameter)
        {
            var masterEntity = FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).FirstOrDefault(FiducialLayer.EntityIsMasterFiducial);

            if (masterEntity == null)
            {
                return;
            }

            if (PatternEditor.EntityVisuals[masterEntity].IsSelected)
            {
                return;
            }

            PatternEditor.EntityVisuals[masterEntity].ShowInteractivePoints(true);
            PatternEditor.Canvas?.Render();
        }

        public RelayCommand<object> MasterFiducialMouseEnterCommand => _masterFiducialMouseEnterCommand ?? (_masterFiducialMouseEnterCommand = new RelayCommand<object>(MasterFiducialMouseEnter));

        /// <summary>
        /// Hides the master fiducial's interactive points on leave, unless it is selected, and
        /// re-renders if a canvas exists.
        /// </summary>
        private void MasterFiducialMouseLeave(object parameter)
        {
            var masterEntity = FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).FirstOrDefault(FiducialLayer.EntityIsMasterFiducial);

            if (masterEntity == null)
            {
                return;
            }

            if (PatternEditor.EntityVisuals[masterEntity].IsSelected)
            {
                return;
            }

            PatternEditor.EntityVisuals[masterEntity].ShowInteractivePoints(false);
            PatternEditor.Canvas?.Render();
        }

        public RelayCommand<object> MasterFiducialMouseLeaveCommand => _masterFiducialMouseLeaveCommand ?? (_masterFiducialMouseLeaveCommand = new RelayCommand<object>(MasterFiducialMouseLeave));

        /// <summary>
        /// Gathers every fiducial entity once into a list, and that list feeds both the report and
        /// the selection. The empty check returns early if no fiducials remain by the time the
        /// action runs.
        /// </summary>
        private void SelectAllFiducials()
        {
            if (!CanSelectAllFiducials())
            {
                return;
            }

            var toSelect = FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).ToList();

            if (!toSelect.Any())
            {
                return;
            }

            var report = new SelectEntitiesReport(toSelect);

            PatternEditor.SelectEntities(toSelect, report);
            PatternEditor.RefreshPanelContent();             

            PatternEditor.View?.Focus();
        }

        /// <summary>
        /// Needs at least one fiducial and a tool that allows entity selection; unlike the
        /// alignment checks, it does not test IsPatternEditorIdle.
        /// </summary>
        private bool CanSelectAllFiducials()
        {
            return FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).Any() && EditingTool.IsAllowingEntitySelection;
        }

        public RelayCommand SelectAllFiducialsCommand => _selectAllFiducialsCommand ?? (_selectAllFiducialsCommand = new RelayCommand(SelectAllFiducials, CanSelectAllFiducials));

        private void RemoveAllFiducials()
        {
            if (!CanRemoveAllFiducials())
            {
                return;
            }

            // Executes the ClearEntityAsFiducial feature directly instead of activating it through
            // ActivateFeatureCommand.
            PatternEditor.GetFeature<ClearEntityAsFiducial>().Execute();
        }

        /// <summary>
        /// Only checks that some fiducial exists; neither the editor's idle state nor the editing
        /// tool is considered.
        /// </summary>
        private bool CanRemoveAllFiducials()
        {
            return FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).Any();
        }

        public RelayCommand RemoveAllFiducialsCommand => _removeAllFiducialsCommand ?? (_removeAllFiducialsCommand = new RelayCommand(RemoveAllFiducials, CanRemoveAllFiducials));
                
        /// <summary>
        /// Selects only the master fiducial, using the same lookup as the hover handlers. The
        /// ContainsKey check makes sure the entity has a visual before it is selected.
        /// </summary>
        private void SelectMasterFiducialEntity()
        {
            if (!CanSelectMasterFiducialEntity())
            {
                return;
            }

            var masterFiducialEntity = FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).FirstOrDefault(FiducialLayer.EntityIsMasterFiducial);

            if (masterFiducialEntity == null || !PatternEditor.EntityVisuals.ContainsKey(masterFiducialEntity))
            {
                return;
            }

            var toSelect = new[] { masterFiducialEntity }.ToList();

            var report = new SelectEntitiesReport(toSelect);

            PatternEditor.SelectEntities(toSelect, report);
            PatternEditor.RefreshPanelContent();             

            PatternEditor.View?.Focus();
        }

        /// <summary>
        /// Enabled whenever a master fiducial exists among the interactive entities; no tool or
        /// idle check is made.
        /// </summary>
        private bool CanSelectMasterFiducialEntity()
        {
            return FiducialLayer.GetFiducialEntities(PatternEditor.EntityVisuals.Interactive).Any(FiducialLayer.EntityIsMasterFiducial);
        }

        public RelayCommand SelectMasterFiducialEntityCommand => _selectMasterFiducialEntityCommand ?? (_selectMasterFiducialEntityCommand = new RelayCommand(SelectMasterFiducialEntity, CanSelectMasterFiducialEntity));

        #endregion IFiducialCommand / IMasterFiducialCommand


        #region Seam Presets

        /// <summary>
        ///     Set the active preset and ensure that no other preset has IsActive = true state.
        /// </summary>
        public SeamPreset ActiveSeamPreset
        {
            get { return _activeSeamPreset; }
            // A null assignment is ignored, so the previous preset stays active. Every checked
            // preset is unchecked before the new value is stored and checked, so the value ends up
            // checked even if it was one of those just cleared.
            set
            {
                if (value == null)
                {
                    return;
                }

                SeamPresets.Where(p => p.IsChecked).ForEach(p => p.IsChecked = false);
                // The Set helper stores the value in the field and raises change notification for
                // ActiveSeamPreset.
                Set(() => ActiveSeamPreset, ref _activeSeamPreset, value);
                value.IsChecked = true;
            }
        }

        /// <summary>
        /// These five properties index SeamPresets at fixed positions 0 to 4. Reading any of them
        /// throws if the collection holds fewer items.
        /// </summary>
        public SeamPreset SeamPreset1 => SeamPresets[0];
        public SeamPreset SeamPreset2 => SeamPresets[1];
        public SeamPreset SeamPreset3 => SeamPresets[2];
        public SeamPreset SeamPreset4 => SeamPresets[3];
        public SeamPreset SeamPreset5 => SeamPresets[4];

        /// <summary>
        /// Whenever a settings save is requested, the seam presets are saved too.
        /// </summary>
        private void SettingsManager_PatternSmithSettingsSaveRequested(object sender, EventArgs e)
        {
            SaveSeamPresets();
        }

        #endregion Seam Presets


    }
}
