/*
 * Ends multi-pattern selection when either Shift key is released, alone or with an Alt key held.
 * It returns SelectingMultiplePatterns to None and refreshes the pattern info tip.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Project.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class DisableSelectingMultiplePatterns : Action
	{
		public DisableSelectingMultiplePatterns(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(DisableSelectingMultiplePatterns);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);

				// These two profiles let a Shift release with Alt still down leave multi-select as
				// well.
				yield return new ModifierKeyProfile(Id, Key.LeftShift, KeyState.Up, false, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierKeyProfile(Id, Key.RightShift, KeyState.Up, false, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is SelectingMultiplePatterns)) return;

			CurrentState = new None();

			// The info tip is refreshed after the state change, so it reflects None.
			this.Run<RenewPatternInfoTip>();
		}
	}
}
