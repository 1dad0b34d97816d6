/*
 * Binds two shortcuts that convert between spline and polyline form by passing the host to
 * ConvertToPoly and ConvertToSpline. Both use the S key on key down and differ only in their
 * listed modifiers: Ctrl+Alt for spline to poly and Ctrl+Shift for poly to spline. The profile's
 * modifier matching is therefore what tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.PatternEditing.Tools.Smoothing;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class SplinePolyConversion : Behavior
    {

        /// <summary>
        /// These ids double as profile names and are compared with == in GetProfiles(id) and
        /// GetAction(id).
        /// </summary>
        public static readonly string SplineToPolyId = "SplineToPoly";
        public static readonly string PolyToSplineId = "PolyToSpline";

        public SplinePolyConversion(IToolHost host) : base(host)
        {
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return SplineToPolyId;
                yield return PolyToSplineId;
            }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == SplineToPolyId)
            {
                yield return new ModifierKeyProfile(SplineToPolyId, Key.S, KeyState.Down, false, new[]
                {
                    Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt
                }, ModifierKeyState.Two);
                yield break;
            }
            if (id == PolyToSplineId)
            {
                yield return new ModifierKeyProfile(PolyToSplineId, Key.S, KeyState.Down, false, new[]
                {
                    Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift
                }, ModifierKeyState.Two);
            }
        }

        private void SplineToPoly(ProfileData data)
        {
            ConvertToPoly.SplineToPoly(Host);
        }

        private void PolyToSpline(ProfileData data)
        {
            ConvertToSpline.PolyToSpline(Host);
        }

        /// <summary>
        /// Returns null for unknown ids; the handlers ignore their profile data.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == SplineToPolyId)
            {
                return SplineToPoly;
            }
            if (id == PolyToSplineId)
            {
                return PolyToSpline;
            }
            return null;
        }

        /// <summary>
        /// Builds a list with one profile per id, in ActionIds order.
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
