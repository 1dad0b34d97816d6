/*
 * Drops patterns that are being imported by drag onto the canvas when the left button is released,
 * with or without modifiers, and only while the view has keyboard focus. The pointer's canvas
 * position becomes the offset added to each imported pattern. The clones are added through
 * AddPatterns with only the new ones selected. The import's bitmap description is carried in
 * CommittingChanges until ChangesCompleted disposes its render descriptions and returns the editor
 * to None.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Project.States;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class CommitDraggedPatternsImporting : Action
	{
		public CommitDraggedPatternsImporting(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(CommitDraggedPatternsImporting);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);

				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, Core.Inputs.Profiles.Mouse.ModifierMouseProfile.AllModifiers, Core.Inputs.Profiles.Keyboard.ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, Core.Inputs.Profiles.Mouse.ModifierMouseProfile.AllModifiers, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, Core.Inputs.Profiles.Mouse.ModifierMouseProfile.AllModifiers, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
			}
		}

		private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			// Completions that arrive while not committing are ignored, and the handler stays
			// attached until one arrives in CommittingChanges.
			if (!(CurrentState is CommittingChanges)) return;
			var state = (CommittingChanges)CurrentState;

			ChangesCompleted -= Editor_ChangesCompleted;

			state.BitmapDescription.RenderDescriptions.ForEach(d => d.DisposeUnsafe());

			Canvas.EndBitmapRendering();
			CurrentState = new Core.Editors.States.None();
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is States.DragPatternsImporting) || !View.IsKeyboardFocused) return;

			var state = (States.DragPatternsImporting)CurrentState;
			// The bitmap description is handed to CommittingChanges so the completion handler can
			// still dispose it after DragPatternsImporting has been replaced.
			CurrentState = new CommittingChanges(state.BitmapDescription);

			// This is an absolute canvas point, not a delta. If the release maps to (200,300), a
			// pattern at (5,10) lands at (205,310).
			var displacement = Canvas.Viewer.GetCanvasPoint(InputEventManager.ReleasePoint.ToVector2()).ToPoint2d();

			var clones = state.Patterns.Select(p => p.With(location: p.Location + displacement)).ToReadOnly();

			var report = state.ReportGenerationMethod(clones, displacement);

			// Tool placeholders are registered only when the import carries a tool collection.
			if (state.ToolCollection != null)
				((Quaneren.Core.Project)ProjectDefinition.Project).AddToolReferencePlaceHolders(state.ToolCollection);

			// For a project with no patterns yet, the canvas bounds are fitted to the presentation
			// bounds of the patterns held in the import state.
			if (Patterns.Count == 0) Canvas.Bounds = new RectangularBounds(state.Patterns.Select(p => p.GetPresentationBounds())).ToRectangleF();

			ChangesCompleted += Editor_ChangesCompleted;
			AddPatterns(clones, state.Groups, report, NewItemSelectionAction.SelectOnlyNew);
			data.IsHandled = true;
		}
	}
}
