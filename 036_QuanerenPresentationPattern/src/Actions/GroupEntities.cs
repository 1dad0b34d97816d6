using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Groups entities. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Ctrl + G</item>
	///		</list>
	/// </remarks>
	public sealed class GroupEntities : Action
	{
		public GroupEntities(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(GroupEntities);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			// Either Ctrl key triggers grouping; Ctrl + Alt + G is handled as ungrouping instead.
			get { yield return new ModifierKeyProfile(Id, Key.G, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One); }
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Nothing happens while busy or when the feature reports the selection cannot be
			// grouped.
			if (IsBusy)
				return;

			var feature = GetFeature<Features.GroupEntities>();

			if (!feature.CanExecute())
				return;

			feature.Execute();
		}
	}
}
