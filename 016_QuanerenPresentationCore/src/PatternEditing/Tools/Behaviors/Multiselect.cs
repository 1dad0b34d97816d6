/*
 * Toggles selection of the visual under the pointer on a mouse down with Left or Right Shift as
 * the modifier. The accepted visual is written into the given VisualInstance, then toggled. Every
 * other host visual that shares its grouping layer is set to the clicked visual's new state. After
 * that the host is notified and the optional callback runs. When nothing is hit, or the optional
 * predicate rejects the hit visual, the VisualInstance is set to null and nothing else happens.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ModifierKeyState = Quaneren.Presentation.Core.Inputs.Profiles.Keyboard.ModifierKeyState;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class Multiselect : Executable
    {
        /// <summary>
        /// Execute writes the last accepted visual into this, or null when the click is not
        /// accepted.
        /// </summary>
        private readonly VisualInstance _visualInstance;
        private readonly Action _onSelectedAction;
        private readonly Func<EntityVisual, bool> _canSelectVisual;

        public Multiselect(IToolHost host, VisualInstance visualInstance, Action onSelectedAction = null, Func<EntityVisual, bool> canSelectVisual = null)
            : base(host)
        {
            _visualInstance = visualInstance;
            _onSelectedAction = onSelectedAction;
            _canSelectVisual = canSelectVisual;
        }

        /// <summary>
        /// The first secondary layer of the grouping type identifies the group. The result is null
        /// when the entity belongs to no group.
        /// </summary>
        private static Layer GetGroupLayer(EntityVisual visual)
        {
            return visual.Entity.SecondaryLayers.FirstOrDefault(l => l is Attributes.Grouping.Layer);
        }

        private void SelectGroup(EntityVisual visual)
        {
            var group = GetGroupLayer(visual);
            if (group == null)
            {
                return;
            }
            // ToArray takes a snapshot before selection states change. Members copy the clicked
            // visual's state instead of toggling. Example: clicking a selected member deselects
            // it, and then every member of its group is deselected, even ones that were not
            // selected before.
            foreach (var v in Host.Visuals.Except(new[] { visual }).ToArray()
                .Where(v => v.Entity.SecondaryLayers.Contains(group)))
            {
                v.IsSelected = visual.IsSelected;
            }
        }

        /// <summary>
        /// The callback runs only after the host has been told the selection changed.
        /// </summary>
        public override void Execute(ProfileData data)
        {
            var visual = Host.HitTestVisual();
            if (visual == null)
            {
                _visualInstance.Visual = null; return;
            }
            if (_canSelectVisual != null && !_canSelectVisual(visual))
            {
                _visualInstance.Visual = null; return;
            }
            _visualInstance.Visual = visual;
            visual.ToggleSelection();
            SelectGroup(visual);
            Host.OnSelectedChanged();
            _onSelectedAction?.Invoke();
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == ExecuteId)
            {
                yield return new ModifierMouseProfile(ExecuteId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }
    }
}
