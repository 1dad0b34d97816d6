/*
 * Concrete whole-element move, triggered by a mouse move with a pressed/released button pair. It
 * runs only when the visual can be mutated and no handle is picked, leaving handle drags to
 * FreeHandleMove. Drag and commit logic come from FreeMoveCommit.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
    [Obfuscation(Exclude = true)]
    public class FreeMove : FreeMoveCommit
    {
        public FreeMove(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance, PreviewManager previewManager)
            : base(host, visualInstance, handleInstance, previewManager)
        {
        }

        public override void Mutate(ProfileData data)
        {
            // A picked handle means a handle drag is in progress, so this behavior steps aside.
            if (!VisualInstance.CanMutate || HandleInstance.Handle != null)
                return;

            base.Mutate(data);
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == FreeMoveMutateId)
                yield return new MouseProfile(FreeMoveMutateId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
        }
    }
}
