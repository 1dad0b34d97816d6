/*
 * Manages the pattern editor's grid color presets and the flow that accepts, validates and saves
 * the edited pattern. Preset selection pushes colors into the grid color pickers, and label picker
 * edits are written back into the selected preset unless it locks its colors. Presets created here
 * get three event handlers, and every removal path unsubscribes those same three before dropping
 * the preset. Done and Save both go through AcceptChanges, which runs the perimeter and text
 * checks, then CorrectEditablePatternIssues, then raises FinalizeEditRequested. EditablePattern is
 * shared state that these steps may replace with a modified copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.PatternSmith.Properties;
using Quaneren.Plotting;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Visuals;
using Quaneren.Presentation.Plotting;
using Quaneren.Vision;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class EditorWindowContext : ObservableObject, IPatternEditingSource, IToolInputSource,
        IPlottingToolCollectionSource, IUniformPatternImageDataSource, IFocusableContentHost, IScrollIntoViewDataContext,
        IServiceProvider
    {
        /// <summary>
        /// Writes both label picker colors into the selected preset, then refreshes the label brush
        /// and the grid.
        /// </summary>
        void GridLabelColorPicker_ColorsChanged(object sender, EventArgs e)
        {
            // A preset that locks its color selections keeps its stored colors, so picker changes
            // are ignored for it.
            if (SelectedGridColorPreset == null || SelectedGridColorPreset.IsLockingAllColorSelections)
            {
                return;
            }
            SelectedGridColorPreset.LabelColor = GridLabelColorPicker.Properties.SelectedColor;
            SelectedGridColorPreset.AlternateLabelColor = GridLabelColorPicker.AlternateProperties.SelectedColor;
            // GridLabelBrush is computed from the pickers, so raising the change makes bindings
            // rebuild it.
            RaisePropertyChanged(() => GridLabelBrush);
            RefreshGridProperties();
        }

        /// <summary>
        /// Builds a hard-edged two-color brush. Both colors have stops at 0.5, so there is no
        /// blend: color1 fills the half toward (0,0) and color2 the half toward (1,1) along the
        /// top-left to bottom-right diagonal.
        /// </summary>
        static Brush GetLinearGradientBrush(Color color1, Color color2)
        {
            return new LinearGradientBrush(
                new GradientStopCollection(
                    new List<GradientStop>
                    {
                        new GradientStop(color1, 0),
                        new GradientStop(color1, 0.5),
                        new GradientStop(color2, 0.5),
                        new GradientStop(color2, 1)
                    }),
                new Point(0, 0),
                new Point(1, 1));
        }

        /// <summary>
        /// Creates a new brush on every read rather than caching one.
        /// </summary>
        public Brush GridLabelBrush => GetLinearGradientBrush(
            GridLabelColorPicker.Properties.SelectedColor,
            GridLabelColorPicker.AlternateProperties.SelectedColor);

        /// <summary>
        /// When no preset has been chosen, the getter falls back to the first entry of
        /// GridColorPresets.
        /// </summary>
        public GridColorPreset SelectedGridColorPreset
        {
            get => _selectedGridColorPreset ?? GridColorPresets.First();
            set
            {
                // The backing field is stored and change-notified before the pickers are updated.
                Set(() => SelectedGridColorPreset, ref _selectedGridColorPreset, value);
                // A null value is stored but leaves the pickers untouched; reads then return the
                // first preset.
                if (value == null)
                {
                    return;
                }
                GridLineColorPicker.Properties.SelectedColor = value.LineColor;
                GridOriginColorPicker.Properties.SelectedColor = value.OriginColor;
                GridLabelColorPicker.Properties.ChangeSelectedColor(value.LabelColor);
                GridLabelColorPicker.AlternateProperties.ChangeSelectedColor(value.AlternateLabelColor);
                RaisePropertyChanged(() => IsGridColorPickersEnabled);
                RaisePropertyChanged(() => GridLabelBrush);
                RefreshGridProperties();
                // Gives keyboard focus back to the editor view after a preset is picked; the view
                // may be null.
                PatternEditor.View?.Focus();
            }
        }

        /// <summary>
        /// Also re-raised by the preset lock-changed handler, so toggling a lock updates picker
        /// enablement immediately.
        /// </summary>
        public bool IsGridColorPickersEnabled =>
            SelectedGridColorPreset != null && !SelectedGridColorPreset.IsLockingAllColorSelections;

        public bool IsGridColorPresetDropDownOpen
        {
            get => _isGridColorPresetDropDownOpen;
            set => Set(() => IsGridColorPresetDropDownOpen, ref _isGridColorPresetDropDownOpen, value);
        }

        /// <summary>
        /// Turning on name editing, or setting this at all, first closes the preset drop-down if it
        /// is open.
        /// </summary>
        public bool IsGridPresetNameEditable
        {
            get => _isGridPresetNameEditable;
            set
            {
                if (IsGridColorPresetDropDownOpen)
                {
                    IsGridColorPresetDropDownOpen = false;
                }
                Set(() => IsGridPresetNameEditable, ref _isGridPresetNameEditable, value);
            }
        }

        void GridColorPreset_IsLockingAllColorSelectionsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsGridColorPickersEnabled);
        }

        void GridColorPreset_RenameRequested(object sender, EventArgs e)
        {
            IsGridPresetNameEditable = true;
        }

        /// <summary>
        /// Asks for confirmation and removes the preset only on Yes or OK. It first detaches the
        /// handlers added in NewGridColorPreset, then moves the selection away if this preset is
        /// selected, and only then removes it from GridColorPresets.
        /// </summary>
        void RemoveGridColorPreset(GridColorPreset preset)
        {
            MessageBoxResult result = UniformMessageBox.ShowConfirmation(
                EditorWindow,
                string.Format(Resources.RemoveGridColorPresetConfirmation, preset.Name),
                MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    preset.IsLockingAllColorSelectionsChanged -= GridColorPreset_IsLockingAllColorSelectionsChanged;
                    preset.RenameRequested -= GridColorPreset_RenameRequested;
                    preset.RemoveRequested -= GridColorPreset_RemoveRequested;
                    if (SelectedGridColorPreset.References(preset))
                    {
                        // The index is taken while the preset is still in the collection, so the
                        // neighbours can be found.
                        int index = GridColorPresets.IndexOf(preset);
                        // Prefers the next preset, then the previous one. With presets [A,B,C],
                        // removing B selects C, and removing C selects B. ElementAtOrDefault
                        // returns null for index -1, so removing A selects B. A lone preset falls
                        // through to First(), which is itself.
                        SelectedGridColorPreset = GridColorPresets.ElementAtOrDefault(index + 1) ??
                                                  GridColorPresets.ElementAtOrDefault(index - 1) ??
                                                  GridColorPresets.First();
                    }
                    GridColorPresets.Remove(preset);
                    break;
                case MessageBoxResult.None:
                case MessageBoxResult.Cancel:
                case MessageBoxResult.No:
                    break;
                // Any result other than the handled ones throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        void GridColorPreset_RemoveRequested(object sender, EventArgs e)
        {
            // The preset raises this event about itself; a sender that is not a GridColorPreset
            // makes the cast throw.
            RemoveGridColorPreset((GridColorPreset) sender);
        }

        /// <summary>
        /// Closes the drop-down and creates a preset named from Resources.NewPreset, copying all
        /// four colors of the current selection with default flags. It then adds and selects the
        /// preset and opens its name for editing.
        /// </summary>
        void NewGridColorPreset()
        {
            if (IsGridColorPresetDropDownOpen)
            {
                IsGridColorPresetDropDownOpen = false;
            }
            GridColorPreset preset = new GridColorPreset(
                Resources.NewPreset,
                SelectedGridColorPreset.LineColor,
                SelectedGridColorPreset.OriginColor,
                SelectedGridColorPreset.LabelColor,
                SelectedGridColorPreset.AlternateLabelColor,
                GridColorPresetFlags.Default);
            // These three subscriptions are paired with the unsubscriptions in both removal
            // methods.
            preset.IsLockingAllColorSelectionsChanged += GridColorPreset_IsLockingAllColorSelectionsChanged;
            preset.RenameRequested += GridColorPreset_RenameRequested;
            preset.RemoveRequested += GridColorPreset_RemoveRequested;
            GridColorPresets.Add(preset);
            SelectedGridColorPreset = preset;
            IsGridPresetNameEditable = true;
        }

        /// <summary>
        /// Created on first access and cached in the field, so bindings always get the same command
        /// instance.
        /// </summary>
        public RelayCommand NewGridColorPresetCommand => _newGridColorPresetCommand ??
                                                         (_newGridColorPresetCommand =
                                                             new RelayCommand(NewGridColorPreset));

        void RenameGridColorPreset()
        {
            if (!CanRenameGridColorPreset())
            {
                return;
            }
            IsGridPresetNameEditable = true;
        }

        /// <summary>
        /// Only presets with AllowChanges can be renamed or removed. A null selection gives false
        /// through the ?. == true comparison.
        /// </summary>
        bool CanRenameGridColorPreset()
        {
            return SelectedGridColorPreset?.AllowChanges == true;
        }

        public RelayCommand RenameGridColorPresetCommand => _renameGridColorPresetCommand ??
                                                            (_renameGridColorPresetCommand =
                                                                new RelayCommand(
                                                                    RenameGridColorPreset,
                                                                    CanRenameGridColorPreset));

        void RemoveGridColorPreset()
        {
            RemoveGridColorPreset(SelectedGridColorPreset);
        }

        bool CanRemoveGridColorPreset()
        {
            return SelectedGridColorPreset?.AllowChanges == true;
        }

        public RelayCommand RemoveGridColorPresetCommand => _removeGridColorPresetCommand ??
                                                            (_removeGridColorPresetCommand =
                                                                new RelayCommand(
                                                                    RemoveGridColorPreset,
                                                                    CanRemoveGridColorPreset));

        /// <summary>
        /// Removes every changeable preset after one confirmation. The selection is moved first to
        /// the first preset with AllowChanges false. First throws if no such preset exists, so at
        /// least one fixed preset must be present.
        /// </summary>
        void RemoveAllGridColorPresets()
        {
            MessageBoxResult result = UniformMessageBox.ShowConfirmation(
                EditorWindow,
                Resources.RemoveAllGridColorPresets,
                MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    SelectedGridColorPreset = GridColorPresets.First(p => !p.AllowChanges);
                    // ToList snapshots the matches so the loop can remove from GridColorPresets
                    // without modifying the collection it is enumerating.
                    foreach (GridColorPreset preset in GridColorPresets.Where(p => p.AllowChanges).ToList())
                    {
                        preset.IsLockingAllColorSelectionsChanged -= GridColorPreset_IsLockingAllColorSelectionsChanged;
                        preset.RenameRequested -= GridColorPreset_RenameRequested;
                        preset.RemoveRequested -= GridColorPreset_RemoveRequested;
                        GridColorPresets.Remove(preset);
                    }
                    break;
                case MessageBoxResult.None:
                case MessageBoxResult.Cancel:
                case MessageBoxResult.No:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        bool CanRemoveAllGridColorPresets()
        {
            // Enabled when more than one preset exists, without checking whether any of them can
            // be changed.
            return GridColorPresets.Count > 1;
        }

        public RelayCommand RemoveAllGridColorPresetsCommand => _removeAllGridColorPresetsCommand ??
                                                                (_removeAllGridColorPresetsCommand =
                                                                    new RelayCommand(
                                                                        RemoveAllGridColorPresets,
                                                                        CanRemoveAllGridColorPresets));

        void GridPresetEditingEnding()
        {
            // Ends name editing; bound as the command for when the name editor finishes.
            IsGridPresetNameEditable = false;
        }

        public RelayCommand GridPresetEditingEndingCommand => _gridPresetEditingEndingCommand ??
                                                              (_gridPresetEditingEndingCommand =
                                                                  new RelayCommand(GridPresetEditingEnding));

        /// <summary>
        /// Stored in the pattern editor settings, and pushed to PatternEditor only once it exists.
        /// </summary>
        public bool IsSnappingToGrid
        {
            get => SettingsSource.PatternEditorSettings.IsSnappingToGrid;
            set
            {
                SettingsSource.PatternEditorSettings.IsSnappingToGrid = value;
                RaisePropertyChanged(() => IsSnappingToGrid);
                if (PatternEditor == null)
                {
                    return;
                }
                PatternEditor.IsSnappingToGrid = value;
                PatternEditor.View?.Focus();
            }
        }

        /// <summary>
        /// Raised by AcceptChanges with the requested option. In the empty-pattern path the
        /// handler's FinalPattern is read back afterwards.
        /// </summary>
        public event EventHandler<FinalizeEditRequestedEventArgs> FinalizeEditRequested;

        /// <summary>
        /// Returns true at once when the derived perimeter is valid. Otherwise the user must
        /// confirm either an open perimeter or internals outside a closed one; declining returns
        /// false. Accepting, or having no perimeter entities at all, switches the pattern to the
        /// derived perimeter type without a prompt.
        /// </summary>
        bool ValidatePerimeterType()
        {
            if (!EditablePattern.HasInvalidDerivedPerimeter(out EntityGroupResult results))
            {
                return true;
            }
            // If there is any way to compute a perimeter, we at least need the perimeter to
            // be closed...
            if (results.Perimeter.Count > 0)
            {
                if (!results.PerimeterIsClosed)
                {
                    if (UniformMessageBox.ShowConfirmation(EditorWindow,
                            Resources.InvalidPerimeterNotClosedMessage, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }
                else
                {
                    // ... and there cannot be any internals outside of the perimeter
                    IList<Entity> results2 = EditablePattern.GetInternalEntitiesOutsideDerivedPerimeter();
                    // Selects the offending internals so the user can see them while answering the
                    // prompt.
                    if (results2.Any())
                    {
                        SelectEntitiesOutsidePerimeter(results2);
                    }
                    // This prompt appears for any closed but invalid perimeter, even when no
                    // outside internals were found.
                    if (UniformMessageBox.ShowConfirmation(EditorWindow,
                            Resources.InvalidPerimeterOutsideInternalsMessage,
                            MessageBoxButton.YesNo,
                            null
                        ) != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }
            }
            // Reached after the user accepts a warning, or when the results contain no perimeter.
            EditablePattern = EditablePattern.With(perimeterType: PerimeterType.Derived);
            return true;
        }

        /// <summary>
        /// Treats text or barcode shorter than 0.125 as too small, unless it will be printed.
        /// Because &amp;&amp; binds tighter than ||, the early false covers a null ToolMap or a
        /// layer mapped to a Print tool. A layer missing from the map still gets the height check,
        /// so height 0.1 there gives true, while exactly 0.125 gives false.
        /// </summary>
        bool IsTextEntityTooSmall(DiscreteEntity entity)
        {
            if (ToolMap == null || ToolMap.TryGetValue(entity.Layer, out Tool tool) &&
                tool.ProcessType == ProcessType.Print)
            {
                return false;
            }
            switch (entity)
            {
                case TextEntity textEntity:
                    return textEntity.Height < 0.125;
                case BarcodeEntity barcodeEntity:
                    return barcodeEntity.Height < 0.125;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true when nothing is too small. Otherwise, if the user agrees, every too-small
        /// text or barcode is replaced by a copy with height 0.125; declining returns false.
        /// </summary>
        bool ValidateTextEntities()
        {
            if (!EditablePattern.Entities.OfType<DiscreteEntity>().Any(IsTextEntityTooSmall))
            {
                return true;
            }
            if (UniformMessageBox.ShowConfirmation(EditorWindow, Resources.TooSmallTextMessage, MessageBoxButton.YesNo) !=
                MessageBoxResult.Yes)
            {
                return false;
            }
            // Replacements are gathered first and applied after the loop, so Entities is not
            // changed while it is being enumerated.
            Dictionary<Entity, Entity> replacements = new Dictionary<Entity, Entity>();
            foreach (DiscreteEntity entity in EditablePattern.Entities.OfType<DiscreteEntity>())
            {
                if (IsTextEntityTooSmall(entity))
                {
                    switch (entity)
                    {
                        case TextEntity textEntity:
                            replacements.Add(entity, textEntity.With(height: 0.125));
                            break;
                        case BarcodeEntity barcodeEntity:
                            replacements.Add(entity, barcodeEntity.With(height: 0.125));
                            break;
                    }
                }
            }
            // Originals are removed by key and their resized copies added, so each entity is
            // swapped exactly once.
            EditablePattern.Entities.RemoveRange(replacements.Keys);
            EditablePattern.Entities.AddRange(replacements.Values);
            return true;
        }

        /// <summary>
        /// Flags poly, spline or Bezier group entities with more than 500 points or control points;
        /// 500 itself passes. Count() enumerates each sequence.
        /// </summary>
        static bool HasTooManyPoints(Entity entity)
        {
            switch (entity)
            {
                case PolyEntity polyEntity when polyEntity.Points.Count() > 500:
                case SplineEntity splineEntity when splineEntity.ControlPoints.Count() > 500:
                case BezierGroupEntity bezierGroupEntity when bezierGroupEntity.ControlPoints.Count() > 500:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs after validation. The point-count warning only informs and never stops the accept.
        /// The remaining steps rewrite EditablePattern in place or through With copies.
        /// </summary>
        void CorrectEditablePatternIssues()
        {
            // Warn the user for any Polygon/PolyLine elements with a crazy number of points
            if (EditablePattern.Entities.Any(HasTooManyPoints))
            {
                UniformMessageBox.ShowWarning(this.EditorWindow, Resources.TooManyPointsInElementsWarning,
                    MessageBoxButton.OK);
            }

            // Force all cycle endpoints to be exactly equal
            EditablePattern.MakeCycleEndpointsCoincident();

            // Ensure that the default fill direction of closed cycles is the same
            EditablePattern.EnforceCounterClockwisePerimeter();

            // This happens for example when a supergate is offset in x and y by some value,
            // adds a background photo to the supergate, saves to a supergate package and
            // then subsequently imports it. The positions of the photo and all elements
            // are copied. This means we simply need to move the entities back by the background
            // photo location
            EditablePattern.UndoBackgroundPhotoPositionOnEntities();

            (bool anyChanges, EntityCollection entityCollection) =
                EditablePattern.Entities.Replace2PointPolyWithLine();
            // EditablePattern is replaced only when the conversion reported a change.
            if (anyChanges)
            {
                EditablePattern = EditablePattern.With(entities: entityCollection);
            }

            // Remove entities that don't make sense and repair entities that
            // almost do make sense
            (anyChanges, entityCollection) = EditablePattern.Entities.RemoveOrRepairInvalidEntities();
            if (anyChanges)
            {
                EditablePattern = EditablePattern.With(entities: entityCollection);
            }

            // Bakes the photo editor's pending move and rotation into the pattern's background
            // photo. For example, a stored location of (10,5) with a displacement of (2,-1)
            // becomes (12,4).
            if (PatternEditor.BackgroundPhotoEditor.HasImage)
            {
                Quaneren.Core.Imaging.BackgroundPhoto photo = EditablePattern.BackgroundPhoto.With(
                    location: EditablePattern.BackgroundPhoto.Location + PatternEditor.BackgroundPhotoEditor.ImageDisplacement,
                    imageRotation: PatternEditor.BackgroundPhotoEditor.Rotation
                );

                EditablePattern = EditablePattern.With(backgroundPhoto: photo);
            }
        }

        /// <summary>
        /// Runs only when the editor is in the None or SnapCursor state and a pattern exists;
        /// otherwise returns false. It ensures the pattern has a collection item, handles an empty
        /// pattern separately, and otherwise validates, corrects and raises FinalizeEditRequested,
        /// returning true.
        /// </summary>
        public bool AcceptChanges(FinalizeEditOption option)
        {
            if ((PatternEditor.CurrentState is None ||
                 PatternEditor.CurrentState is SnapCursor) && EditablePattern != null)
            {
                PatternCollectionItem item = PatternCollectionManager.GetItem(EditablePattern);
                if (item == null)
                {
                    // Registering the item here lets later GetItem calls, including the one in
                    // CanSave, find it.
                    item = new PatternCollectionItem(
                        PatternCollectionManager,
                        this,
                        EditablePattern,
                        false,
                        PatternCollectionManager.NextSelectedItem == null);
                    PatternCollectionManager.AddItem(item);
                }
                if (EditablePattern.Entities.Count == 0)
                {
                    // A new pattern left empty has nothing to remove; the window is hidden only
                    // for AcceptChangesAndHideWindow.
                    if (item.IsNewPattern)
                    {
                        if (option == FinalizeEditOption.AcceptChangesAndHideWindow)
                        {
                            FinalizeEditRequested?.Invoke(this, new FinalizeEditRequestedEventArgs(option));
                        }
                        return true;
                    }
                    // Emptying an existing pattern means removing it, which the permission
                    // settings can forbid.
                    if (!AppSettings.Default.PermissionSettings.AllowRemovingPatterns)
                    {
                        UniformMessageBox.ShowWarning(EditorWindow, Resources.EmptyPatternDisallowedMessaged,
                            MessageBoxButton.OK);
                        return false;
                    }
                    if (UniformMessageBox.ShowConfirmation(this.EditorWindow, Resources.EmptyPatternMessage,
                            MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                    FinalizeEditRequestedEventArgs args = new FinalizeEditRequestedEventArgs(option);
                    FinalizeEditRequested?.Invoke(this, args);
                    // If a handler left the final pattern referring to the original, the removal
                    // is abandoned and false is returned; otherwise the item is removed.
                    if (args.FinalPattern.References(OriginalPattern))
                    {
                        return false;
                    }
                    PatternCollectionManager.RemoveItem(item);
                    return true;
                }
                // Short-circuits, so the text check and its prompt run only after the perimeter
                // check passes.
                if (!ValidatePerimeterType() ||
                    !ValidateTextEntities())
                {
                    return false;
                }
                // Runs after validation because both checks may replace EditablePattern or its
                // entities.
                CorrectEditablePatternIssues();

                FinalizeEditRequested?.Invoke(this, new FinalizeEditRequestedEventArgs(option));
                return true;
            }
            return false;
        }

        /// <summary>
        /// One-shot handler: it unsubscribes before accepting, so later focus changes do not accept
        /// again.
        /// </summary>
        void OnPatternEditorViewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            PatternEditor.View.GotKeyboardFocus -= OnPatternEditorViewGotKeyboardFocus;
            AcceptChanges(FinalizeEditOption.AcceptChangesAndHideWindow);
        }

        /// <summary>
        /// Accepts and hides the window, but first makes sure the editor view has keyboard focus.
        /// If it lacks focus, the accept is deferred to the GotKeyboardFocus handler.
        /// </summary>
        public void Done()
        {
            if (!CanDone())
            {
                return;
            }
            // Without this weird little hack, moving a pattern in the window...
            // ... will leave a painted copy of it on the screen after the window
            // has been closed
            if (!PatternEditor.View.IsKeyboardFocused)
            {
                // Subscribe before calling Focus, so the focus event raised by that call is not
                // missed.
                PatternEditor.View.GotKeyboardFocus += OnPatternEditorViewGotKeyboardFocus;
                PatternEditor.View?.Focus();
            }
            else
            {
                AcceptChanges(FinalizeEditOption.AcceptChangesAndHideWindow);
            }
        }

        /// <summary>
        /// Matches the state condition AcceptChanges checks, so Done is offered only when accepting
        /// can proceed.
        /// </summary>
        bool CanDone()
        {
            if (PatternEditor.CurrentState is SnapCursor)
            {
                return true;
            }
            if (PatternEditor.CurrentState is None)
            {
                return true;
            }
            return false;
        }

        public RelayCommand DoneCommand => _doneCommand ?? (_doneCommand = new RelayCommand(Done, CanDone));

        /// <summary>
        /// Accepts without hiding the window and ignores the result. It then re-queries CanSave,
        /// since the item's HasChanges may have changed.
        /// </summary>
        public void Save()
        {
            if (!CanSave())
            {
                return;
            }
            AcceptChanges(FinalizeEditOption.AcceptChanges);
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Requires the plain None state, not SnapCursor as Done allows, plus an existing
        /// collection item with unsaved changes.
        /// </summary>
        bool CanSave()
        {
            PatternCollectionItem item = PatternCollectionManager.GetItem(EditablePattern);
            return PatternEditor.CurrentState is None && item != null && item.HasChanges;
        }

        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(Save, CanSave));
    }
}
