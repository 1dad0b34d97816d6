namespace Plugin.Templates.UI.Presentation.Actions
{
	using System.Collections.Generic;
	using System.Windows.Input;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
	using TemplateEditing;

	/// <summary>
	/// Reactivates the last active <see cref="Tool"/>.
	/// </summary>
	/// <seealso cref="Action" />
	public class ReactivateLastTool : Action
	{

		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="ReactivateLastTool"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public ReactivateLastTool(IEditor editor)
			: base(editor) { }

		#endregion

		/// <summary>
		/// Gets an identifier that uniquely identifies the action.
		/// </summary>
		/// <value>An identifier that uniquely identifies the action.</value>
		public override string Id => "ReactivateLastTool";


		#region GetProfiles.

		/// <summary>
		/// Gets a set of <see cref="Profile" /> instances that this action provides default mappings for.
		/// </summary>
		/// <returns>A set of <see cref="Profile" /> instances that this action provides default mappings for.</returns>
		public override IEnumerable<Profile> GetProfiles()
		{
			yield return new KeyProfile(Id, Key.Return, KeyState.Down, false);
		}

		#endregion


		#region Execute.

		/// <summary>
		/// Executes the action using the specified data.
		/// </summary>
		/// <param name="data">The input data.</param>
		public override void Execute(ProfileData data)
		{
			// No tool group manager means no tool to reactivate.
			if (ToolGroupManager is null) 
				return;

			// Execution depends on the command's own CanExecute, so Return does nothing when no
			// last tool is available.
			if (ToolGroupManager.ActivateLastCommand.CanExecute(null))
			{
				ToolGroupManager.ActivateLastCommand.Execute(null);
			}
		}

		#endregion
	}
}
