/*
 * Handles Ctrl+X for copies. The selected copies, real or virtual, are written to the clipboard
 * and then removed through RemoveCopies with a cut report. A one-shot ChangesCompleted handler
 * returns the editor to the None state once the removal finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class CutCopies : Action
    {
        public CutCopies(IEditor editor) : base(editor)
        {
        }

        public override string Id
        {
            get { return "CutCopies"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.X, KeyState.Down, false, new List<Key>{Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One);
            }
        }

        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Completion events seen in other states are ignored; the handler unsubscribes itself
            // only when it finds the CommittingChanges state set by Execute.
            if (!(CurrentState is CommittingChanges))
                return;

            ChangesCompleted -= Editor_ChangesCompleted;
            CurrentState = new None();
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
                return;

            var copies = CurrentCopies.GetRealOrVirtualSelected().AsReadOnly();
            // With nothing selected the method returns before changing state, so the editor is not
            // left in CommittingChanges.
            if (!copies.Any())
                return;

            CurrentState = new CommittingChanges();

            CopyCopies.CopyCopiesToClipboard(copies, ProjectDefinition);

            // The handler is subscribed before RemoveCopies, so a completion raised during that
            // call is not missed.
            ChangesCompleted += Editor_ChangesCompleted;

            RemoveCopies(copies, new CutCopiesReport(copies));
        }
    }
}
