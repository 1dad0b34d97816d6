namespace Plugin.Templates.UI.Presentation.Actions
{
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
	using System.Collections.Generic;
	using System.Windows.Input;
	using TemplateEditing;

	/// <summary>
	/// Moves keyboard focus to the content of the panel tool.
	/// </summary>
	public class FocusPanelContent : Action
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="FocusPanelContent"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public FocusPanelContent(IEditor editor)
			: base(editor) { }

		#endregion

		/// <summary>
		/// Gets an identifier that uniquely identifies the action.
		/// </summary>
		/// <value>An identifier that uniquely identifies the action.</value>
		public override string Id => "FocusPanelContent";


		#region GetProfiles.

		/// <summary>
		/// Gets a set of <see cref="Profile" /> instances that this action provides default mappings for.
		/// </summary>
		/// <returns>A set of <see cref="Profile" /> instances that this action provides default mappings for.</returns>
		public override IEnumerable<Profile> GetProfiles()
		{
			// Tab is taken over to move focus into the panel instead of normal focus travel.
			yield return new KeyProfile(Id, Key.Tab, KeyState.Down, false);
		}

		#endregion


		#region Execute.

		/// <summary>
		/// Executes the action using the specified data.
		/// </summary>
		/// <param name="data">The input data.</param>
		public override void Execute(ProfileData data)
		{
			// With no panel tool, Tab is not marked handled and keeps its normal behaviour.
			if (PanelTool is null)
			{
				return;
			}

			((KeyEventArgs)data.EventArgs).Handled = true;
			// The event is marked handled first so Tab does not move focus again after Focus.
			PanelTool.Focus();
		}

		#endregion

	}
}
