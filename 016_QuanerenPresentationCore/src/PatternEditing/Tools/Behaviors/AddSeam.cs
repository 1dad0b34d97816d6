/*
 * Binds seven seam actions to Ctrl-plus-key shortcuts and runs the matching seam command on the
 * host's tool. Each action id is a plain string that serves as the key for GetProfiles(id) and
 * GetAction(id) and as the name of its keyboard profile, so these places must use the same
 * constants. Ctrl+0 clears the seam, Ctrl+E calls ToElements, and Ctrl+1 to Ctrl+5 apply the first
 * to fifth seam preset of the editing source. A digit shortcut does nothing when that preset is
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class AddSeam : Behavior
    {
        /// <summary>
        /// Action ids are compared with == in GetProfiles(id) and GetAction(id), so each value must
        /// stay distinct; otherwise the earlier branch would shadow the later one.
        /// </summary>
        public static readonly string NoSeamId = "NoSeam";
        public static readonly string Seam1Id = "Seam1";
        public static readonly string Seam2Id = "Seam2";
        public static readonly string Seam3Id = "Seam3";
        public static readonly string Seam4Id = "Seam4";
        public static readonly string Seam5Id = "Seam5";
        public static readonly string SeamToElementId = "SeamToElement";
        public AddSeam(IToolHost host) : base(host)
        {
        }

        /// <summary>
        /// The order of ids here sets the order of the profiles returned by GetProfiles().
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return NoSeamId;
                yield return Seam1Id;
                yield return Seam2Id;
                yield return Seam3Id;
                yield return Seam4Id;
                yield return Seam5Id;
                yield return SeamToElementId;
                yield break;
            }
        }

        /// <summary>
        /// Returns at most one profile for a known id and an empty sequence for any other id,
        /// including null. Each profile fires on key down of its digit or letter, with the left and
        /// right Ctrl keys listed as modifiers.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == NoSeamId)
            {
                yield return new ModifierKeyProfile(NoSeamId, Key.D0, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield break;
            }
            if (id == SeamToElementId)
            {
                yield return new ModifierKeyProfile(SeamToElementId, Key.E, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield break;
            }
            if (id == Seam1Id)
            {
                yield return new ModifierKeyProfile(Seam1Id, Key.D1, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield break;
            }
            if (id == Seam2Id)
            {
                yield return new ModifierKeyProfile(Seam2Id, Key.D2, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield break;
            }
            if (id == Seam3Id)
            {
                yield return new ModifierKeyProfile(Seam3Id, Key.D3, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield break;
            }
            if (id == Seam4Id)
            {
                yield return new ModifierKeyProfile(Seam4Id, Key.D4, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield break;
            }
            if (id == Seam5Id)
            {
                yield return new ModifierKeyProfile(Seam5Id, Key.D5, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// The signature matches Action&lt;ProfileData&gt; so GetAction can return this handler;
        /// the profile data is ignored.
        /// </summary>
        private void NoSeam(ProfileData data)
        {
            Tool.ClearSeam(Host);
        }

        private void SeamToElement(ProfileData data)
        {
            Tool.ToElements(Host);
        }

        private void Seam1(ProfileData data)
        {
            // Seam n reads index n - 1 only when Count >= n, so with an empty preset list Ctrl+1
            // does nothing instead of throwing.
            if (Host.EditingSource.SeamPresets.Count >= 1)
            {
            Tool.ApplySeamPreset(Host, Host.EditingSource.SeamPresets[0]);
            }
        }

        private void Seam2(ProfileData data)
        {
            if (Host.EditingSource.SeamPresets.Count >= 2)
            {
            Tool.ApplySeamPreset(Host, Host.EditingSource.SeamPresets[1]);
            }
        }

        private void Seam3(ProfileData data)
        {
            if (Host.EditingSource.SeamPresets.Count >= 3)
            {
            Tool.ApplySeamPreset(Host, Host.EditingSource.SeamPresets[2]);
            }
        }

        private void Seam4(ProfileData data)
        {
            // With three presets, Count 3 fails this check, so Ctrl+4 does nothing while Ctrl+1 to
            // Ctrl+3 still apply indices 0 to 2.
            if (Host.EditingSource.SeamPresets.Count >= 4)
            {
            Tool.ApplySeamPreset(Host, Host.EditingSource.SeamPresets[3]);
            }
        }

        private void Seam5(ProfileData data)
        {
            if (Host.EditingSource.SeamPresets.Count >= 5)
            {
            Tool.ApplySeamPreset(Host, Host.EditingSource.SeamPresets[4]);
            }
        }

        /// <summary>
        /// Maps an id to its private handler. It returns null for unknown ids, so callers must
        /// check the result before invoking it.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == SeamToElementId)
            {
                return SeamToElement;
            }

            if (id == NoSeamId)
            {
                return NoSeam;
            }

            if (id == Seam1Id)
            {
                return Seam1;
            }

            if (id == Seam2Id)
            {
                return Seam2;
            }

            if (id == Seam3Id)
            {
                return Seam3;
            }

            if (id == Seam4Id)
            {
                return Seam4;
            }

            if (id == Seam5Id)
            {
                return Seam5;
            }

            return null;
        }

        /// <summary>
        /// Collects the profiles for every id in ActionIds into one list, so the caller gets a
        /// finished list rather than a lazy iterator.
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
