/*
 * Clears the host's selection on right mouse-up and then runs an optional callback supplied at
 * construction. Execute is the registered action for DeselectId and can also be called directly.
 * Ids it does not know are passed to the Executable base.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.VisualModel;

    public class DeselectAll : Executable
    {
        public static readonly string DeselectId = "Deselect";

        private readonly Action _onDeselect;

        public DeselectAll(IToolHost host)
            : base(host)
        {
        }
        /// <summary>
        /// A null onDeselect behaves like the one-argument constructor.
        /// </summary>
        public DeselectAll(IToolHost host, Action onDeselect)
            : this(host)
        {
            this._onDeselect = onDeselect;
        }

        public override void Execute(ProfileData data)
        {
            // The callback runs only after the host call returns.
            this.Host.DeselectAll();

            if (this._onDeselect != null)
                this._onDeselect();
        }

        #region Implementation of IInputController

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return DeselectId;
            }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == DeselectId)
            {
                return this.Execute;
            }

            // Unknown ids defer to the base rather than returning null.
            return base.GetAction(id);
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == DeselectId)
            {
                yield return new MouseProfile(DeselectId, MouseEvent.MouseUp, MouseButton.Right);
            }
        }

        #endregion
    }
}
