using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;
using Profile = Quaneren.Presentation.Core.Inputs.Profile;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Opens geometry. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Ctrl + Shift + O</item>
	///			<item>Right Ctrl + Right Shift + O</item>
	///		</list>
	/// </remarks>
	public sealed class OpenGeometry : Action
	{
		public OpenGeometry(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(OpenGeometry);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// Both modifiers must come from the same side of the keyboard.
				yield return new ModifierKeyProfile(Id, Key.O, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftShift }, ModifierKeyState.Two);
				yield return new ModifierKeyProfile(Id, Key.O, KeyState.Down, false, new[] { Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two);
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Nothing happens while busy or when the feature reports the geometry cannot be
			// opened.
			if (IsBusy)
				return;

			var feature = GetFeature<Features.OpenGeometry>();

			if (!feature.CanExecute())
				return;

			feature.Execute();
		}
	}
}
