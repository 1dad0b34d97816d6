/*
 * Binds Ctrl+A to the SelectAllCopies feature; nothing happens when the editor has no such feature
 * or the feature reports that it cannot select all.
 */
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Nesting.Features;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AUMX = Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class SelectAllCopies : Action
    {
        public SelectAllCopies(IEditor editor) : base(editor)
        {
        }

        public override String Id => "SelectAllCopies";

        public override IEnumerable<AUMX.Inputs.Profile> Profiles
        {
            get
            {
                // Fires on the A key going down with the Ctrl keys in modifier state One.
                yield return new ModifierKeyProfile(Id, Key.A, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        public override void Execute(AUMX.Inputs.ProfileData data)
        {
            // The feature is looked up on every press, so a missing feature is simply a no-op.
            var feature = GetFeature<Features.SelectAllCopies>();
            if (feature is null || feature.CanSelectAll() == false)
            {
                return;
            }
            feature.SelectAll();
        }
    }
}
