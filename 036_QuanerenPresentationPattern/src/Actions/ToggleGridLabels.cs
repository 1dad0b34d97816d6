using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Toggles grid labels. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Alt + L</item>
	///		</list>
	/// </remarks>
	public sealed class ToggleGridLabels : Action
	{
		public ToggleGridLabels(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(ToggleGridLabels);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			// Either Alt key toggles whether grid labels are shown.
			get { yield return new ModifierKeyProfile(Id, Key.L, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One); }
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Ignored while busy; otherwise the label visibility flag is inverted.
			if (IsBusy)
				return;

			EditingSource.IsShowingGridLabels = !EditingSource.IsShowingGridLabels;
		}
	}
}
