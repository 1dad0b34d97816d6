/*
 * Duplicates the selected continuous entities at a fixed distance to one side, with the side taken
 * from where the pointer sits relative to the hovered entity. Mouse moves run DetermineSign, which
 * stores that side in _sign and rebuilds the preview. A press over a hovered entity enters the
 * ButtonPressed state, and the matching release runs Accept, which builds the same offset entities
 * as the preview and adds them with a report. The offset, presets, extend/trim choice and preview
 * flags are read from the tool settings in the constructor and written back in Cleanup. When the
 * selected entities form a perimeter or cycles, only the loop holding the hovered entity is
 * offset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Graphs;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Pattern.States;
using QuanerenResources = Quaneren.Presentation.Core.Properties.Resources;
using PatternResources = Quaneren.Presentation.Pattern.Properties.Resources;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [Obfuscation(Exclude = true)]
    public sealed class DuplicateOffsetTool : EditingTool
    {
        /// <summary>
        /// Side of the hovered entity the pointer is on, as returned by EntityHelpers.GetSign. It
        /// is 0 while nothing usable is hovered, which makes GetOffset return 0, so the preview and
        /// Accept produce nothing.
        /// </summary>
        private int _sign;

        private DuplicateOffsetPreset _selectedOffsetPreset;

        /// <summary>
        /// Lower bound applied in the Offset setter. It is also the threshold below which the
        /// signed value from GetOffset counts as no offset in GetOffsetEntities and CanAccept.
        /// </summary>
        public const double MinimumOffset = 0.02;

        private double _offset;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _editPresetsCommand;

        private bool _extendTrim;

        public DuplicateOffsetTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-offset",
                  EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes,
                  int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<DuplicateOffsetToolSettings>();
            // Each profile list maps mouse events to a handler: a move updates the side, a press
            // arms the ButtonPressed state and a release accepts.
            ProfileManager.AddProfiles(DetermineSignProfiles, DetermineSign);
            ProfileManager.AddProfiles(DuplicatePressedProfiles, DuplicatePressed);
            ProfileManager.AddProfiles(DuplicateReleasedProfiles, DuplicateReleased);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            // A change of hovered entity resets the side and recomputes it, so moving onto another
            // entity refreshes the preview.
            SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            OffsetPresets = new(Settings.Offsets);
            // Picks the preset within 0.005 of the saved offset and falls back to the first one.
            // For example, a saved 0.503 matches a 0.5 preset. The field is set directly, so
            // _offset keeps the exact saved value either way.
            _selectedOffsetPreset = OffsetPresets.FirstOrDefault(p => Math.Abs(p.Offset - Settings.OffsetValue) < 0.005) ?? OffsetPresets.First();
            _offset = Settings.OffsetValue;
            _extendTrim = Settings.ExtendTrim;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            RebuildVisualPreview();
        }

        public override void Cleanup()
        {
            SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

            // The collection expression builds a new list, so Settings does not keep the live
            // ObservableCollection.
            Settings.Offsets = [.. OffsetPresets];
            Settings.OffsetValue = _offset;
            Settings.ExtendTrim = _extendTrim;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        public override string Name => QuanerenResources.DuplicateOffsetTool;

        public override string Description => QuanerenResources.DuplicateOffsetToolDescription;

        public override string ImageName => "DuplicateOffset";

        public DuplicateOffsetToolSettings Settings { get; }

        public ObservableCollection<DuplicateOffsetPreset> OffsetPresets { get; }

        public DuplicateOffsetPreset SelectedOffsetPreset
        {
            get => _selectedOffsetPreset;

            set
            {
                Set(() => SelectedOffsetPreset, ref _selectedOffsetPreset, value);
                // The chosen preset's distance becomes the offset. The list sends null while the
                // presets are replaced, which leaves the offset as it is.
                if (value != null)
                {
                    Offset = value.Offset;
                }
                // Rebuilds even for null; for any other value, the Offset setter has already
                // rebuilt once.
                RebuildVisualPreview();
                View?.Focus();
            }
        }

        public double Offset
        {
            get => _offset;

            set
            {
                // Clamps to MinimumOffset, so entering 0 or a negative value stores 0.02. The
                // direction comes from _sign, never from this value.
                Set(() => Offset, ref _offset, Math.Max(MinimumOffset, value));
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Shows the preset dialog and, on confirmation, replaces the presets in place while
        /// keeping the selection by index. With the third preset selected and three presets
        /// returned, the new third one is selected; if only two come back, the first is selected.
        /// </summary>
        private void EditOffsets()
        {
            var result = DuplicateOffsetPresetsDialog.ShowDialog(OffsetPresets, EditingSource.SettingsSource, EditingSource.EditorWindow);

            if (!result.DialogResult)
            {
                return;
            }

            var selectedIndex = OffsetPresets.IndexOf(_selectedOffsetPreset);

            OffsetPresets.Clear();

            foreach (var e in result.Presets)
            {
                OffsetPresets.Add(e);
            }

            // Assigned through the field, so Offset is not changed to the newly selected preset's
            // distance. The change notification is raised by hand on the next step.
            _selectedOffsetPreset = selectedIndex >= 0 && selectedIndex < OffsetPresets.Count ? OffsetPresets.ElementAt(selectedIndex) : OffsetPresets.First();

            RaisePropertyChanged(() => SelectedOffsetPreset);

            RebuildVisualPreview();
        }

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand EditPresetsCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _editPresetsCommand ??= new(EditOffsets, false);
            }
        }

        public bool ExtendTrim
        {
            get => _extendTrim;

            set
            {
                Set(() => ExtendTrim, ref _extendTrim, value);
                RebuildVisualPreview();
            }
        }

        protected override bool IsEntityTypeUsable(Entity entity)
        {
            // Only continuous entities are usable; the hover filter in
            // GetSelectionAssistantConfiguration uses the same test.
            return entity is ContinuousEntity;
        }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Hover detection only, without interactive points, limited to usable entities within
            // the selector tool's detection range.
            return new()
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                DetectInteractivePoints = false
            };
        }

        /// <summary>
        /// Resets the side to 0 and removes the preview. Callers then run DetermineSign, which
        /// rebuilds the preview if a selected entity is hovered.
        /// </summary>
        private void ClearHoveringStates()
        {
            _sign = 0;
            Canvas.RequestChanges(new DestroyVisualPreviewParameter());
        }

        private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            ClearHoveringStates();
            DetermineSign();
        }

        protected override void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            base.SettingsSource_LengthUnitsChanged(sender, e);

            RaisePropertyChanged();

            // Lets each preset update itself for the new length units.
            OffsetPresets.ForEach(i => i.OnLengthUnitsChanged());
        }

        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            // The pointer may be over a different entity after the view changes, so hover
            // detection runs again.
            SelectionAssistant.Detect();
        }

        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            if (e.PreviousState is States.Pan)
            {
                // Hover detection runs again once a pan ends.
                SelectionAssistant.Detect();
            }
        }

        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            ClearHoveringStates();

            // The preview is cleared on every selection change, but the side is only recomputed
            // when Ctrl is not held.
            if (!CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl))
            {
                DetermineSign();
            }
        }

        /// <summary>
        /// Works out which side of the hovered entity the pointer is on. A hovered entity that is
        /// not continuous or not selected clears the side and the preview instead.
        /// </summary>
        private void DetermineSign(ProfileData data = null)
        {
            if (SelectionAssistant.ClosestEntity is not ContinuousEntity entity || !GetSelectedEntities<Entity>().Contains(entity))
            {
                ClearHoveringStates();
                return;
            }

            var sign = EntityHelpers.GetSign(entity, InputEventManager.TrackedCanvasPoint.ToPoint2d());

            // Returning here avoids rebuilding the preview on every mouse move while the side
            // stays the same.
            if (sign == _sign)
            {
                return;
            }

            _sign = sign;

            RebuildVisualPreview();
        }

        public IEnumerable<Profile> DetermineSignProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(DetermineSign), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            }
        }

        private void DuplicatePressed(ProfileData data)
        {
            // Without the ButtonPressed state set below, DuplicateReleased ignores the release.
            if (IsBusy || SelectionAssistant.ClosestEntity == null || !InputEventManager.HadKeyboardFocusOnMouseDown)
            {
                return;
            }

            CurrentState = new ButtonPressed(true);
        }

        public IEnumerable<Profile> DuplicatePressedProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(DuplicatePressed), MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        private void DuplicateReleased(ProfileData data)
        {
            if (CurrentState is not ButtonPressed)
            {
                return;
            }

            // The tool goes idle first because CanAccept requires IsIdle.
            Idle();

            if (!CanAccept())
            {
                return;
            }

            Accept();
        }

        public IEnumerable<Profile> DuplicateReleasedProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(DuplicateReleased), MouseEvent.MouseUp, MouseButton.Left);
                // These three modifier profiles let a left release finish the press with modifier
                // keys held, not only the plain release above.
                yield return new ModifierMouseProfile(nameof(DuplicateReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(nameof(DuplicateReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(nameof(DuplicateReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        private double GetOffset()
        {
            // Signed distance: an offset of 0.5 with _sign -1 gives -0.5, and any offset with
            // _sign 0 gives 0.
            return _offset * _sign;
        }

        /// <summary>
        /// Offsets one loop of entities. The loop's copy of the hovered entity is found by
        /// PersistentId, and the offset is negated when closestEntity.References(e) is false and
        /// the copy's start and end are swapped relative to the hovered entity.
        /// </summary>
        private IEnumerable<ContinuousEntity> GetOffsetEntitiesFromClosest(IReadOnlyList<ContinuousEntity> entities, ContinuousEntity closestEntity, double offset)
        {
            // First requires an entity with the hovered entity's id; both callers check this with
            // Any before calling.
            var e = entities.First(e => e.PersistentId == closestEntity.PersistentId);

            if (!closestEntity.References(e) && closestEntity.Start.IsWithinCircle(e.End) && closestEntity.End.IsWithinCircle(e.Start))
            {
                offset = -offset;
            }

            // With extend/trim, the whole loop is passed to GetExtendedOrTrimmedEntityOffsets
            // together. Otherwise each entity is copied and offset on its own. In both cases, null
            // results are dropped.
            if (_extendTrim)
            {
                foreach (var entity in entities.GetExtendedOrTrimmedEntityOffsets(offset).WhereNotNull())
                {
                    // Each result gets a new Guid through the last argument of With.
                    yield return entity.With(null, null, null, null, null, Guid.NewGuid());
                }

                yield break;
            }

            foreach (var entity in entities.Select(e => (ContinuousEntity)e.Copy()).Select(e => e.GetOffsetEntity(offset)).WhereNotNull())
            {
                yield return entity.With(null, null, null, null, null, Guid.NewGuid());
            }
        }

        /// <summary>
        /// Returns nothing below the minimum and offsets a lone entity directly. It offsets each
        /// entity separately when the perimeter has fewer than two entities, and otherwise offsets
        /// the perimeter or the first cycle that contains the hovered entity. If the hovered entity
        /// is in neither, nothing is returned.
        /// </summary>
        private IEnumerable<ContinuousEntity> GetOffsetEntities(IEnumerable<ContinuousEntity> entities)
        {
            var offset = GetOffset();

            if (Math.Abs(offset) < MinimumOffset)
            {
                yield break;
            }

            // Materialised once so that Count and indexing do not enumerate the source again.
            var localEntities = entities as IList<ContinuousEntity> ?? entities.ToList();

            if (localEntities.Count == 1)
            {
                var entity = localEntities[0].GetOffsetEntity(offset);

                if (entity != null)
                {
                    yield return entity.With(null, null, null, null, null, Guid.NewGuid());
                }

                yield break;
            }

            var entityGroup = new EntityCollection(localEntities).GetGroupedEntities(PerimeterOptions.OnlyContinuous, DirectionConstraint.None, CycleGroups.All);

            if (entityGroup.Perimeter.Count < 2)
            {
                foreach (var localEntity in localEntities)
                {
                    var entity = localEntity.GetOffsetEntity(offset);

                    if (entity != null)
                    {
                        yield return entity.With(null, null, null, null, null, Guid.NewGuid());
                    }
                }

                yield break;
            }

            // Reached only with a nonzero _sign, which DetermineSign sets only for a hovered,
            // selected ContinuousEntity and which is reset when the hovered entity changes.
            var closestEntity = (ContinuousEntity)SelectionAssistant.ClosestEntity;

            // If the closest entity is part of the perimeter, the whole perimeter is offset
            if (entityGroup.Perimeter.Any(e => e.PersistentId == closestEntity.PersistentId))
            {
                var perimeterEntities = GetOffsetEntitiesFromClosest(entityGroup.Perimeter, closestEntity, offset).ToList();

                foreach (var perimeterEntity in perimeterEntities)
                {
                    yield return perimeterEntity;
                }

                yield break;
            }

            // Only the first cycle that contains the hovered entity is offset; the others are left
            // out.
            foreach (var cycleEntities in entityGroup.PathsResult)
            {
                if (!cycleEntities.Any(e => e.PersistentId == closestEntity.PersistentId))
                {
                    continue;
                }

                var cycleEntityOffsets = GetOffsetEntitiesFromClosest(cycleEntities, closestEntity, offset).ToList();

                foreach (var cycleEntity in cycleEntityOffsets)
                {
                    yield return cycleEntity;
                }

                yield break;
            }
        }

        /// <summary>
        /// Previews the offset of the selected entities when the preview is on and at least one
        /// entity is selected. Otherwise the preview is removed, and before initialization nothing
        /// is done.
        /// </summary>
        protected override void RebuildVisualPreview()
        {
            if (!IsInitialized)
            {
                return;
            }

            if (IsShowingPreview)
            {
                if (EntitySelectionStates.Any(p => p.Value))
                {
                    var selectedEntities = GetSelectedEntities<ContinuousEntity>();
                    var offsetEntities = GetOffsetEntities(selectedEntities).ToList();

                    Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), offsetEntities, PreviewBuildOptions));
                    return;
                }
            }

            Canvas.RequestChanges(new DestroyVisualPreviewParameter());
        }

        protected override bool CheckHidingVisualPreviewGeometryPoints => true;

        protected override bool ShouldVisualPreviewGeometryPointBeHidden(Entity entity, GeometryPoint geometryPoint)
        {
            // Hides the center points of arcs, circles, ellipses and rectangles in the preview;
            // every other point stays visible.
            return entity switch
            {
                ArcEntity or CircleEntity or EllipseEntity or RectangleEntity => geometryPoint.PointType == GeometryPointType.Center,
                _ => false
            };
        }

        protected override bool CanAccept()
        {
            // Requires an idle tool, a hovered entity that is also selected, and a signed offset
            // of at least MinimumOffset, which rules out _sign 0.
            return IsIdle && SelectionAssistant.ClosestEntity != null && GetSelectedEntities<Entity>().Contains(SelectionAssistant.ClosestEntity) && Math.Abs(GetOffset()) >= MinimumOffset;
        }

        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            var selectedEntities = GetSelectedEntities<ContinuousEntity>().ToList();
            // Enumerated once into a read-only list. Each enumeration of GetOffsetEntities makes
            // new Guids, so this lets the report and AddEntities share the same entities.
            var entities = GetOffsetEntities(selectedEntities).ToReadOnly();

            // An empty result adds nothing, for example when the hovered entity lies in no cycle.
            if (!entities.Any())
            {
                return;
            }

            var report = new DuplicateOffsetToolReport(selectedEntities, entities, InputEventManager.TrackedCanvasPoint.ToPoint2d(), GetOffset(), _extendTrim);

            DeselectAllEntities();
            AddEntities(entities, report);
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("Tab", PatternResources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", PatternResources.ActivateSelectorHelpText);
        }
    }
}
