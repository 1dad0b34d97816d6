/*
 * Releasing Escape clears the entity selection and then refreshes the panel so it shows the empty
 * selection.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using System.Linq;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

    public sealed class DeselectAllEntities : Action
    {
        public DeselectAllEntities(IEditor editor) : base(editor) { }

        public override string Id => nameof(DeselectAllEntities);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(this.Id, System.Windows.Input.Key.Escape, KeyState.Up, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            // The action skips while busy, when another handler already marked the key event
            // handled, or when nothing is selected. Event args that are not KeyEventArgs count as
            // unhandled through the null-coalescing fallback.
            if (this.IsBusy || ((data.EventArgs as System.Windows.Input.KeyEventArgs)?.Handled ?? false) || !this.EntityVisuals.GetRealOrVirtualSelectedInteractive().Any())
                return;

            this.DeselectAllEntities();
            this.RefreshPanelContent();
        }
    }
}
