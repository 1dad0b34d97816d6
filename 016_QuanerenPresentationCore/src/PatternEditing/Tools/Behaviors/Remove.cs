/*
 * Deletes the selected visuals when the Delete key goes down, as one undoable step. Recording
 * starts before the removal and stops after it under the removed-elements header, so the whole
 * deletion is undone together. Making the perimeter counter-clockwise is queued on the dispatcher,
 * so it runs after the current input handling and after recording has stopped.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class Remove : Executable
    {
        public static readonly string RemoveSelectedId = "RemoveSelected";

        public Remove(IToolHost host) : base(host)
        {
        }

        public override void Execute(ProfileData data)
        {
            Host.UndoRedo.Record();
            Host.RemoveSelectedVisuals();
            Host.UndoRedo.Stop(Resources.RemovedElementsUndoHeader);
            Host.Dispatcher.BeginInvoke(new System.Action(Host.MakePerimeterCounterClockwise));
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return RemoveSelectedId;
            }
        }

        public override System.Action<ProfileData> GetAction(string id)
        {
            // RemoveSelectedId maps to Execute, and every other id is resolved by Executable. Only
            // RemoveSelectedId gets a profile here.
            if (id == RemoveSelectedId)
            {
                return Execute;
            }
            return base.GetAction(id);
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == RemoveSelectedId)
            {
                yield return new KeyProfile(RemoveSelectedId, Key.Delete, KeyState.Down, false);
            }
        }
    }
}
