using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Closes geometry. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Ctrl + Shift + X</item>
	///			<item>Right Ctrl + Right Shift + X</item>
	///		</list>
	/// </remarks>
	public sealed class CloseGeometry : Action
	{
		public CloseGeometry(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(CloseGeometry);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// Both modifiers must come from the same side, mirroring the profiles of
				// OpenGeometry.
				yield return new ModifierKeyProfile(Id, Key.X, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftShift }, ModifierKeyState.Two);
				yield return new ModifierKeyProfile(Id, Key.X, KeyState.Down, false, new[] { Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two);
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Nothing happens while busy or when the feature reports the geometry cannot be
			// closed.
			if (IsBusy)
				return;

			var feature = GetFeature<Features.CloseGeometry>();

			if (!feature.CanExecute())
				return;

			feature.Execute();
		}
	}
}
