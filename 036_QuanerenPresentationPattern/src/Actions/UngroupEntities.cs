using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Ungroups entities. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Ctrl + Alt + G</item>
	///			<item>Right Ctrl + Right Alt + G</item>
	///		</list>
	/// </remarks>
	public sealed class UngroupEntities : Action
	{
		public UngroupEntities(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(UngroupEntities);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// ModifierKeyState.All requires both keys of the same side, so Left Ctrl with
				// Right Alt does not match either profile.
				yield return new ModifierKeyProfile(Id, Key.G, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftAlt }, ModifierKeyState.Two);
				yield return new ModifierKeyProfile(Id, Key.G, KeyState.Down, false, new[] { Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Ignored while another operation is busy; the feature decides through CanExecute
			// whether there is anything to ungroup.
			if (IsBusy)
				return;

			var feature = GetFeature<Features.UngroupEntities>();

			if (!feature.CanExecute())
				return;

			feature.Execute();
		}
	}
}
