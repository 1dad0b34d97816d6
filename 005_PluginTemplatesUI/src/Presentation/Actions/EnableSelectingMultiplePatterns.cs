namespace Plugin.Templates.UI.Presentation.Actions
{
	using System.Windows.Input;
	using Quaneren.Presentation.Core.Editors.States;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
	using TemplateEditing;

	/// <summary>
	/// Enables pattern level multiple selection.
	/// </summary>
	public class EnableSelectingMultiplePatterns : Action
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="EnableSelectingMultiplePatterns"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public EnableSelectingMultiplePatterns(IEditor editor)
			: base(editor) { }

		#endregion

		/// <summary>
		/// Gets an identifier that uniquely identifies the action.
		/// </summary>
		/// <value>An identifier that uniquely identifies the action.</value>
		public override string Id => "EnableSelectingMultiple";

		#region Execute.

		/// <summary>
		/// Executes the action using the specified data.
		/// </summary>
		/// <param name="data">The input data.</param>
		public override void Execute(ProfileData data)
		{
			// Multiple selection may only start from the idle state.
			if (CurrentState is not None)
			{
				return;
			}

			// With Ctrl or Alt held the modifier belongs to another shortcut, so the state is not
			// entered.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
			{
				return;
			}

			CurrentState = new Presentation.States.SelectMultiplePatterns();
		}

		#endregion
	}
}
