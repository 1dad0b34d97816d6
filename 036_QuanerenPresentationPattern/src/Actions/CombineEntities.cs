using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Combines entities. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Ctrl + J</item>
	///		</list>
	/// </remarks>
	public sealed class CombineEntities : Action
	{
		public CombineEntities(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(CombineEntities);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			// Either Ctrl key triggers combining.
			get { yield return new ModifierKeyProfile(Id, Key.J, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One); }
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Nothing happens while busy or when the feature reports the entities cannot be
			// combined.
			if (IsBusy)
				return;

			var feature = GetFeature<Features.CombineEntities>();

			if (!feature.CanExecute())
				return;

			feature.Execute();
		}
	}
}
