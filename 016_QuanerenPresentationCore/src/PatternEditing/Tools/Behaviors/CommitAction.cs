/*
 * Turns a caller-supplied delegate into a behavior. The "Commit" action id maps to Commit, which
 * forwards the profile data to that delegate. The only profile is a mouse-down with the button
 * states Pressed and Released. The behavior holds no state of its own beyond the delegate.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Input;

    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.VisualModel;

    [Obfuscation(Exclude = true)]
    public class CommitAction : Behavior
    {
        #region Constructor(s)

        public CommitAction(IToolHost host, Action<ProfileData> action)
            : base(host)
        {
            // Rejecting null here lets Commit call the delegate without a check.
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            this._commitAction = action;
        }

        #endregion

        #region Utility

        private void Commit(ProfileData data)
        {
            this._commitAction(data);
        }

        #endregion

        #region Implementation of IInputController

        /// <summary>
        /// Any id other than CommitId yields null.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == CommitId)
            {
                return this.Commit;
            }

            return null;
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == CommitId)
            {
                yield return new MouseProfile(CommitId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        #endregion

        #region Implementation of IProfileCollection

        /// <summary>
        /// The parameterless overload lists exactly the profiles of CommitId.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles()
        {
            return this.GetProfiles(CommitId);
        }

        public override IEnumerable<string> ActionIds
        {
            get { yield return CommitId; }
        }

        #endregion

        #region Fields

        public static readonly string CommitId = "Commit";

        /// <summary>
        /// Set once in the constructor and non-null from then on.
        /// </summary>
        private readonly Action<ProfileData> _commitAction;

        #endregion
    }
}
