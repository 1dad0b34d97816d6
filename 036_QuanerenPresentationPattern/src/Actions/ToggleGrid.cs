using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Toggles grid. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Alt + G</item>
	///		</list>
	/// </remarks>
	public sealed class ToggleGrid : Action
	{
		public ToggleGrid(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(ToggleGrid);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			// Either Alt key toggles the grid; Alt with G never collides with Ctrl + G grouping
			// because those need Ctrl.
			get { yield return new ModifierKeyProfile(Id, Key.G, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One); }
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Ignored while busy; otherwise grid visibility is inverted.
			if (IsBusy)
				return;

			EditingSource.IsShowingGrid = !EditingSource.IsShowingGrid;
		}
	}
}
