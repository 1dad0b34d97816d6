/*
 * Base for removal actions. Its sealed GetProfiles copies the standard "Remove" input profiles
 * under the subclass's Id, so every subclass shares those bindings.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Imaging.Actions
{
    public abstract class RemoveElements : Action
    {
        protected RemoveElements(IEditor editor) : base(editor)
        {
        }

        public sealed override IEnumerable<Profile> GetProfiles()
        {
            return StandardActionInputs.GetProfilesWithNewId("Remove", Id);
        }
    }
}
