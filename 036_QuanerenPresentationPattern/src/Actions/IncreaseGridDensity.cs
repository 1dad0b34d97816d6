using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Increases density of the grid.
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Alt + OemPlus</item>
	///			<item>Alt + Add</item>
	///		</list>
	/// </remarks>
	public sealed class IncreaseGridDensity : Action
	{
		public IncreaseGridDensity(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(IncreaseGridDensity);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// OemPlus is the main keyboard plus key and Add is the numeric keypad plus; either
				// Alt key is enough with ModifierKeyState.Any.
				yield return new ModifierKeyProfile(Id, Key.OemPlus, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierKeyProfile(Id, Key.Add, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Ignored while busy; no upper bound is checked here, so any limit on the density
			// belongs to EditingSource.
			if (IsBusy)
				return;

			EditingSource.GridDensity++;
		}
	}
}
