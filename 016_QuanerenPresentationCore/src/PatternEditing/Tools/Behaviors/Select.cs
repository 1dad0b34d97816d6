/*
 * Turns a click into a selection: it hit-tests the visual and geometry handles under the tracked
 * pointer, feeds them to the optional visual and handle instances, and makes the hit visual and
 * its group the whole selection. The N key arms a notch-only filter that the next click consumes.
 * Mouse-up stops both instances from mutating, and Ctrl+Shift+A inverts the selection.
 * GetProfiles, ActionIds and GetAction together bind each action id to its input gesture and
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.VisualModel;
using Layer = Quaneren.Core.Layer;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    /// <summary>
    /// Either instance may be null; every step that touches one is then skipped.
    /// </summary>
    public class Select : Executable
    {
        public static readonly string ReleaseId = "Release";
        public static readonly string EnableNotchOnlyId = "EnableNotchOnly";
        public static readonly string DisableNotchOnlyId = "DisableNotchOnly";
        public static readonly string InvertSelectionId = "InvertSelection";
        private readonly VisualInstance _visualInstance;
        private readonly HandleInstance _handleInstance;
        private readonly Func<bool> _canSelect;
        private readonly Func<EntityVisual, bool> _canSelectVisual;

        /// <summary>
        /// Set while N is down; cleared on N up or by the next SetGeometryHandles call, so it
        /// filters one click at most.
        /// </summary>
        private bool _notchMode;

        public Select(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance,
            Func<bool> canSelect = null, Func<EntityVisual, bool> canSelectVisual = null) : base(host)
        {
            _visualInstance = visualInstance;
            _handleInstance = handleInstance;
            _canSelect = canSelect;
            _canSelectVisual = canSelectVisual;
        }

        /// <summary>
        /// Returns the first secondary layer of the grouping type, or null when the entity belongs
        /// to no group.
        /// </summary>
        private static Layer GetGroupLayer(EntityVisual visual)
        {
            return visual.Entity.SecondaryLayers.FirstOrDefault(l => l is Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Grouping.Layer);
        }

        /// <summary>
        /// Lazy iterator: group members get IsSelected copied from the given visual only while the
        /// sequence is enumerated, so a caller that never enumerates it changes nothing. The given
        /// visual always comes first, even when it has no group.
        /// </summary>
        public static IEnumerable<EntityVisual> SelectGroup(IToolHost host, EntityVisual visual)
        {
            yield return visual;
            Layer layer = GetGroupLayer(visual);
            if (layer == null)
                yield break;

            // ToArray takes a snapshot of the matching members before any IsSelected flag is
            // changed.
            foreach (EntityVisual v in host.Visuals.Interactable.Except(new[] {visual})
                .Where(v => v.Entity.SecondaryLayers.Contains(layer)).ToArray())
            {
                v.IsSelected = visual.IsSelected;
                yield return v;
            }
        }

        /// <summary>
        /// Same group propagation as SelectGroup, run at once and without returning anything; the
        /// visual itself is left untouched.
        /// </summary>
        public static void SelectGroupOnly(IToolHost host, EntityVisual visual)
        {
            Layer layer = GetGroupLayer(visual);
            if (layer == null)
                return;

            foreach (EntityVisual v in host.Visuals.Interactable.Except(new[] { visual })
                .Where(v => v.Entity.SecondaryLayers.Contains(layer)).ToArray())
            {
                v.IsSelected = visual.IsSelected;
            }
        }

        private void SetVisual(EntityVisual visual)
        {
            if (_visualInstance == null)
                return;
            _visualInstance.Visual = visual;
        }

        /// <summary>
        /// In notch mode only NotchHandle instances are passed on, and the mode is then cleared.
        /// </summary>
        private void SetGeometryHandles(IEnumerable<GeometryHandle> handles)
        {
            if (_handleInstance == null)
                return;

            if (_notchMode)
            {
                handles = handles.Where(h => h is Quaneren.Presentation.Core.GeometryBuilders.Notches.NotchHandle);
                _notchMode = false;
            }

            _handleInstance.SetHandles(handles);
        }

        private void SetVisualAndHandles(EntityVisual visual, IEnumerable<GeometryHandle> handles)
        {
            SetVisual(visual);
            SetGeometryHandles(handles);

            // Clicking empty space or an already selected visual leaves the current selection as
            // it is, so a multi-selection survives a click on one of its members.
            if (visual == null || visual.IsSelected)
                return;

            // Must be set before SelectGroup runs, because group members copy this flag.
            visual.IsSelected = true;

            IEnumerable<EntityVisual> selectedVisuals = SelectGroup(Host, visual);
            // Except enumerates selectedVisuals, which runs SelectGroup and selects the group;
            // every other selected visual is then deselected, and ToList fixes the set before any
            // flag changes.
            Host.Visuals.SelectedInteractable
                .Except(selectedVisuals)
                .ToList()
                .ForEach(v => v.IsSelected = false);

            Host.OnSelectedChanged();
        }

        public override void Execute(ProfileData data)
        {
            if (_canSelect != null && !_canSelect.Invoke())
                return;

            // The same position is used for the handle hit-test below, so visual and handles come
            // from one point.
            Point clickPosition = Host.TrackedPosition;
            var graphics = new List<EntityVisual>();
            // HitTestVisual fills graphics, which then limits the handle hit-test; hitVisual may
            // be null, and the predicate receives it even then.
            EntityVisual hitVisual = Host.HitTestVisual(graphics);
            if (_canSelectVisual != null && !_canSelectVisual.Invoke(hitVisual))
                return;

            var handles = Host.HitTestGeometryHandlesWithSnapping(clickPosition, graphics).ToList();
            // A hit handle outranks the visual hit: its owning visual becomes the one selected.
            if (handles.Count > 0)
            {
                if (handles[0].Visual == null)
                    throw new InvalidProgramException("Geometry handle being hit-tested does not reference it's parent visual!");

                hitVisual = handles[0].Visual;
            }

            SetVisualAndHandles(hitVisual, handles);
            // Runs only when the click got past both predicates.
            Host.ClearLockedProfiles();
        }

        /// <summary>
        /// Bound to left mouse-up: ends the mutation the click enabled on either instance.
        /// </summary>
        private void Release(ProfileData data)
        {
            if (_visualInstance != null)
                _visualInstance.CanMutate = false;
            if (_handleInstance != null)
                _handleInstance.CanMutate = false;
        }

        private void EnableNotchMode(ProfileData data)
        {
            _notchMode = true;
        }

        private void DisableNotchMode(ProfileData data)
        {
            _notchMode = false;
        }

        private void InvertSelectionMode(ProfileData data)
        {
            Host.InvertSelection();
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == ExecuteId)
                yield return new MouseProfile(ExecuteId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            if (id == ReleaseId)
                yield return new MouseProfile(ReleaseId, MouseEvent.MouseUp, MouseButton.Left);
            if (id == EnableNotchOnlyId)
                yield return new KeyProfile(EnableNotchOnlyId, Key.N, KeyState.Down, false);
            if (id == DisableNotchOnlyId)
                yield return new KeyProfile(DisableNotchOnlyId, Key.N, KeyState.Up, false);
            if (id == InvertSelectionId)
                yield return new ModifierKeyProfile(InvertSelectionId, Key.A, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two);
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return ReleaseId;
                yield return EnableNotchOnlyId;
                yield return DisableNotchOnlyId;
                yield return InvertSelectionId;
                // The base ids are appended, so the inherited Execute action stays bound.
                foreach (string d in base.ActionIds)
                    yield return d;
            }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == ReleaseId)
                return Release;
            if (id == EnableNotchOnlyId)
                return EnableNotchMode;
            if (id == DisableNotchOnlyId)
                return DisableNotchMode;
            if (id == InvertSelectionId)
                return InvertSelectionMode;

            // Any other id, including ExecuteId, falls through to the base mapping.
            return base.GetAction(id);
        }
    }
}
