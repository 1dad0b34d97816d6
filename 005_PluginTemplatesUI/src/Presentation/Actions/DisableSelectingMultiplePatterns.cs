namespace Plugin.Templates.UI.Presentation.Actions
{
	using Quaneren.Presentation.Core.Editors.States;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
	using TemplateEditing;

	/// <summary>
	/// Disables pattern level multiple selection.
	/// </summary>
	public class DisableSelectingMultiplePatterns : Action
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="DisableSelectingMultiplePatterns"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public DisableSelectingMultiplePatterns(IEditor editor) : base(editor)
		{
		}

		#endregion
		/// <summary>
		/// Gets an identifier that uniquely identifies the action.
		/// </summary>
		/// <value>An identifier that uniquely identifies the action.</value>
		public override string Id => "DisableSelectingMultiple";

		#region Execute.

		/// <summary>
		/// Executes the action using the specified data.
		/// </summary>
		/// <param name="data">The input data.</param>
		public override void Execute(ProfileData data)
		{
			// Only leaves the multiple selection state; any other state is left untouched.
			if (CurrentState is not Presentation.States.SelectMultiplePatterns)
			{
				return;
			}

			CurrentState = new None();
		}

		#endregion
	}
}
