/*
 * Selects every interactable visual on Ctrl+A, leaving out those an optional predicate rejects.
 * Without a predicate the host's plain SelectAll is used. With one, the rejected visuals are
 * gathered first and handed to SelectAllExcept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class SelectAll : Executable
    {
        public static readonly string SelectAllId = "SelectAll";
        private readonly Func<EntityVisual, bool> _cannotSelectVisual;

        /// <summary>
        /// cannotSelectVisual returns true for visuals that must stay out of the selection.
        /// </summary>
        public SelectAll(IToolHost host, Func<EntityVisual, bool> cannotSelectVisual = null) : base(host)
        {
            _cannotSelectVisual = cannotSelectVisual;
        }

        public override void Execute(ProfileData data)
        {
            if (_cannotSelectVisual == null)
            {
                Host.SelectAll();
                return;
            }

            // The predicate runs once per interactable visual, and ToList fixes the excluded set
            // before the host changes any selection.
            List<EntityVisual> excluded = Host.Visuals.Interactable.Where(visual => _cannotSelectVisual(visual)).ToList();
            Host.SelectAllExcept(excluded, null);
        }

        /// <summary>
        /// Only SelectAllId is listed; the base ids are not included.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return SelectAllId;
            }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == SelectAllId)
                return Execute;
            return base.GetAction(id);
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == SelectAllId)
                yield return new ModifierKeyProfile(SelectAllId, Key.A, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        }
    }
}
