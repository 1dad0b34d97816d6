/*
 * Delete-key action that removes patterns through the base RemovePatterns helper and passes a
 * RemovePatternsReport for the history. Explicitly selected patterns take priority; only when none
 * are selected does it fall back to patterns flagged as virtually selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Project.Properties;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Profile = Quaneren.Presentation.Core.Inputs.Profile;

namespace Quaneren.Presentation.Project.Actions {
    public sealed class RemovePatterns : Action {
        public RemovePatterns(IEditor editor) : base(editor) { }
        public override string Id => nameof(RemovePatterns);
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new KeyProfile(Id, Key.Delete, KeyState.Down, false);
            }
        }
        public override void Execute(Core.Inputs.ProfileData data) {
            // Nothing happens while the editor is busy or CanRemovePatterns is false.
            if (IsBusy || !CanRemovePatterns)
                return;
            if (!Patterns.Selected.Any()) {
                var patterns = Patterns
                    .Where(p => p.Value.IsVirtuallySelected)
                    .Select(p => p.Value.Pattern).ToList();
                // An empty fallback skips the call entirely, so no removal and no report are
                // produced when nothing is virtually selected.
                if (patterns.Any())
                    this.RemovePatterns(patterns, new RemovePatternsReport(patterns), true);
                return;
            }
            this.RemovePatterns(Patterns.Selected, new RemovePatternsReport(Patterns.Selected), true);
        }
    }
}
