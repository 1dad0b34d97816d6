/*
 * On Ctrl+mouse-down it first runs the given Select behavior to pick the visual or handle under
 * the pointer, then tries to switch the snapping manager into entity snapping. The search cursor
 * is set only when Enable reports success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SnapEntity : CommitableHandleDisplacement
    {
        private readonly Select _select;

        public SnapEntity(IToolHost host, SnappingManager manager, HandleInstance handleInstance, Select select)
            : base(host, null, manager, handleInstance)
        {
            // Mutate calls _select on every press, so a missing Select is rejected at construction
            // rather than on first use.
            if (select == null)
                throw new NullReferenceException("A required dependency was null.");

            _select = select;
        }

        public override void Mutate(ProfileData data)
        {
            _select.Execute(data);

            if (!SnappingManager.Enable(SnappingScheme.Entity))
                return;
            
            // Not reached when Enable returns false; the cursor then stays as it was.
            Host.SetViewCursor("Resources/Cursors/SnapSearch.cur");
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == MutateId)
                yield return new ModifierMouseProfile(MutateId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        }
    }
}
