/*
 * Binds Ctrl+R on key down to reversing the selected entities. Reverse wraps the entities of the
 * selected interactable visuals in an EntityCollection and keeps only its continuous entities. It
 * then passes them to the shared Reverse action, which SelectLinked also calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class ReverseEntities : Behavior
    {
        /// <summary>
        /// Used as both the action id and the profile name, and compared with == in GetProfiles(id)
        /// and GetAction.
        /// </summary>
        public static readonly string ReverseId = "Reverse";
        public ReverseEntities(IToolHost host) : base(host)
        {
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return ReverseId;
                yield break;
            }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == ReverseId)
            {
                yield return new ModifierKeyProfile(ReverseId, Key.R, KeyState.Down, false, new[]
                {
                    Key.LeftCtrl, Key.RightCtrl
                }, ModifierKeyState.One);
            }
        }

        private void Reverse(ProfileData data)
        {
            var pattern = new Quaneren.Core.Entities.EntityCollection(Host.Visuals.SelectedInteractable.Select(v => v.Entity).ToList());
            Actions.Reverse.ReverseEntities(Host, pattern.ContinuousEntities.ToList());
        }

        /// <summary>
        /// Returns null for any id other than ReverseId.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == ReverseId)
            {
                return Reverse;
            }
            return null;
        }

        /// <summary>
        /// Builds a list holding the single Ctrl+R profile.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles()
        {
            var profiles = new List<Profile>();
            foreach (var actionId in ActionIds)
            {
                profiles.AddRange(GetProfiles(actionId));
            }
            return profiles;
        }
    }
}
