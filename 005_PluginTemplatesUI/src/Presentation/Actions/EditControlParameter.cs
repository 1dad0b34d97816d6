namespace Plugin.Templates.UI.Presentation.Actions
{
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Input;
	using States;
	using TemplateEditing;

	/// <summary>
	/// Requests an edit of the variable bound to the selected control.
	/// </summary>
	public class EditControlParameter : Action
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="EditControlParameter"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public EditControlParameter(IEditor editor)
			: base(editor) { }

		#endregion

		/// <summary>
		/// Gets an identifier that uniquely identifies the action.
		/// </summary>
		/// <value>An identifier that uniquely identifies the action.</value>
		public override string Id => "EditControlParameter";


		#region GetProfiles.

		/// <summary>
		/// Gets a set of <see cref="Profile" /> instances that this action provides default mappings for.
		/// </summary>
		/// <returns>A set of <see cref="Profile" /> instances that this action provides default mappings for.</returns>
		public override IEnumerable<Profile> GetProfiles()
		{
			// Both button state orders are mapped so a double click triggers whichever of the two
			// button states is reported.
			yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, clickCount: 2);
			yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed, clickCount: 2);
		}

		#endregion


		#region Execute.

		/// <summary>
		/// Executes the action using the specified data.
		/// </summary>
		/// <param name="data">The input data.</param>
		public override void Execute(ProfileData data)
		{
			// Only reachable while StickyDrag is active, that is, right after a press on a
			// selected control.
			if (Canvas is null || SelectedControl is null || CurrentState is not StickyDrag)
			{
				return;
			}

			// The double click must land on a control, not merely on empty space beside the
			// selected one.
			if (!HitTester.HitTestedControls.Any())
			{
				return;
			}

			// Controls with no variable or several variables have no single variable to edit.
			if (string.IsNullOrEmpty(SelectedControl.Control.VariableName) || SelectedControl.Control is global::Templates.Engine.Controls.IMultiVariableControl)
			{
				return;
			}

			RequestVariableEdit(SelectedControl.Control.VariableName);
		}

		#endregion

	}
}
