/*
 * Binds Ctrl+J to the Join action. Each key press builds a fresh Join, asks whether it can run
 * against the host, and executes it only then. The behavior keeps no state, and every decision is
 * left to Join's CanExecute and Execute.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Input;

    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.PatternEditing.DataSources;
    using Quaneren.Presentation.Core.PatternEditing.Tools.Actions;
    using Quaneren.Presentation.Core.VisualModel;

    [Obfuscation(Exclude = true)]
    public class JoinEntities : Behavior
    {
        #region Constructor(s)

        public JoinEntities(IToolHost host)
            : base(host)
        {
        }

        #endregion

        #region Implementation of IInputController

        public override IEnumerable<string> ActionIds
        {
            get { yield return JoinId; }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == JoinId)
            {
                // Uses the same modifier set as the break hotkey: either Ctrl key.
                yield return new ModifierKeyProfile(JoinId, Key.J, KeyState.Down, false, new []{Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One);
            }
        }

        private void Join(ProfileData data)
        {
            // A new Join per press means nothing carries over between presses.
            var join = new Join();

            // When the join cannot run, the key press is ignored without feedback.
            if (!join.CanExecute(Host))
            {
                return;
            }

            join.Execute(Host);
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == JoinId)
            {
                return this.Join;
            }

            // Ids other than JoinId have no action.
            return null;
        }

        #endregion

        #region Implementation of IProfileCollection

        public override IEnumerable<Profile> GetProfiles()
        {
            return this.GetProfiles(JoinId);
        }

        #endregion

        #region Fields

        public static readonly string JoinId = "Join";

        #endregion
    }
}
