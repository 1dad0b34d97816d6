using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs;
using System.Collections.Generic;
using System.Windows.Input;
using Profile = Quaneren.Presentation.Core.Inputs.Profile;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Toggles grid snapping. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Alt + S</item>
	///		</list>
	/// </remarks>
	public sealed class ToggleGridSnapping : Action
	{
		public ToggleGridSnapping(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(ToggleGridSnapping);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			// Either Alt key flips grid snapping; the key alone does not.
			get { yield return new ModifierKeyProfile(Id, Key.S, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One); }
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Each press inverts the current flag, so two presses restore the original setting.
			if (IsBusy)
				return;

			EditingSource.IsSnappingToGrid = !EditingSource.IsSnappingToGrid;
		}
	}
}
