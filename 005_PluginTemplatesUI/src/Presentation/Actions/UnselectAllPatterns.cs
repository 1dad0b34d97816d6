namespace Plugin.Templates.UI.Presentation.Actions
{
	using Actions.Reports;
	using Quaneren.Presentation.Core.Editors.States;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
	using System.Linq;
	using TemplateEditing;

	/// <summary>
	/// Deselects all selected patterns within the editor.
	/// </summary>
	public class UnselectAllPatterns : Action
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="UnselectAllPatterns"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public UnselectAllPatterns(IEditor editor) : base(editor) { }

		#endregion

		/// <summary>
		/// Gets an identifier that uniquely identifies the action.
		/// </summary>
		/// <value>An identifier that uniquely identifies the action.</value>
		public override string Id => "UnselectAll";

		/// <summary>
		/// One-shot handler: unsubscribes itself first, then retries the deselect once.
		/// </summary>
		private void UndoRedoManager_ExecutionSourcesChanged(object sender, System.EventArgs e)
		{
			UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;

			Execute(null);
		}

		#region Execute.

		/// <summary>
		/// Executes the action using the specified data.
		/// </summary>
		/// <param name="data">The input data.</param>
		public override void Execute(ProfileData data)
		{
			// Only deselects from the idle state, so drags and other modes are not interrupted.
			if (Canvas is null || CurrentState is not None)
			{
				return;
			}

			// While the editor still has a pending undo or redo execution, deselecting is put off
			// until the sources change.
			if (UndoRedoManager.HasExecutionSource(Editor))
			{
				// Each blocked call adds a subscription; the handler removes only one per event.
				UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
				return;
			}

			// A click on a pattern, or an empty selection, leaves the selection as it is.
			if (HitTester.HitTestedPatterns.Any() || Patterns.Selected.Count == 0)
			{
				return;
			}

			Status = Properties.Resources.Ready;

			// The report is built from the same selection so the deselect can be undone.
			TogglePatternSelectionState(Patterns.Selected, new DeselectAllPatternsReport(Patterns.Selected));
		}
		#endregion
	}
}
