namespace Plugin.Templates.UI.Presentation.Actions
{
	using Quaneren.Presentation.Core.Editors.States;
	using Quaneren.Presentation.Core.Rendering;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
	using System.Collections.Generic;
	using System.Windows.Input;
	using Reports;
	using global::Templates.Engine.Controls;
	using TemplateEditing;
	using Presentation.Parameters;
	using States;

	/// <summary>
	/// Commits the dragged control, transforming it into a bound control.
	/// </summary>
	public class CommitDraggedControl : Action
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedControl"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public CommitDraggedControl(IEditor editor) : base(editor) { }

		#endregion

		/// <summary>
		/// Gets an identifier that uniquely identifies the action.
		/// </summary>
		/// <value>An identifier that uniquely identifies the action.</value>
		public override string Id => "CommitDraggedControl";


		#region GetProfiles.

		/// <summary>
		/// Gets a set of <see cref="Profile" /> instances that this action provides default mappings for.
		/// </summary>
		/// <returns>A set of <see cref="Profile" /> instances that this action provides default mappings for.</returns>
		public override IEnumerable<Profile> GetProfiles()
		{
			// Commits on left button release, the end of a control drag.
			yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
		}

		#endregion


		#region Execute.

		/// <summary>
		/// Executes the action using the specified data.
		/// </summary>
		/// <param name="data">The input data.</param>
		public override void Execute(ProfileData data)
		{
			if (Canvas is null)
			{
				return;
			}

			// Only drag states commit; any other state returns early and keeps mouse capture and
			// cursor.
			if (CurrentState is States.DragTwoPointControl twoPointState)
			{
				HandleTwoPointControlDrag(twoPointState);
			}
			else if (CurrentState is States.DragExpander)
			{
				HandleExpanderDrag((States.DragExpander)CurrentState);
			}
			else
			{
				return;
			}

			// Capture and cursor are released only after the replacement succeeds; an exception
			// there leaves them set.
			View.ReleaseMouseCapture();
			View.Cursor = null;
			CurrentState = new None();
		}

		private void HandleExpanderDrag(States.DragExpander state)
		{
			// The drag preview is removed without a redraw; the replacement that follows brings
			// its own.
			Canvas.RemoveRenderDescriptions(state.RenderDescriptions);

			// The new expander keeps everything but the fraction reached by the drag.
			var expander = state.Expander.With(fraction: state.Fraction);

			ReplaceControl(state.Expander, expander, ControlChangeType.Value, GeometryResourceGeneration.New);
		}

		private void HandleTwoPointControlDrag(States.DragTwoPointControl state)
		{
			Canvas.RemoveRenderDescriptions(state.RenderDescriptions);

			// Only the offset changes; the endpoints come from the original control.
			var control = state.Control.With(offset: state.Offset);

			ReplaceControl(state.Control, control, ControlChangeType.Offset, GeometryResourceGeneration.New);
		}

		#endregion

	}
}
