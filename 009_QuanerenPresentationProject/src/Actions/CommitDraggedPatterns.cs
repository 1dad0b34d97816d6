/*
 * Finishes a drag of the selected patterns on left-button release, with or without modifiers. It
 * moves every selected pattern by the drag distance in canvas units through ReplacePatterns. Both
 * this editor and NestEditor stay in CommittingChanges until each raises ChangesCompleted. Two
 * handlers, each removing itself, then restore None, end bitmap rendering and refresh the pattern
 * info tip.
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
	public sealed class CommitDraggedPatterns : Action
	{
		public CommitDraggedPatterns(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(CommitDraggedPatterns);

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
			// Unsubscribing first makes the handler run once per commit, so a later
			// ChangesCompleted from another action does not reset state or rerun the info tip.
			ChangesCompleted -= Editor_ChangesCompleted;

			Canvas.EndBitmapRendering();
			CurrentState = new Core.Editors.States.None();

			this.Run<RenewPatternInfoTip>();
		}

		private void NestEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			// Completions that arrive while NestEditor is not in CommittingChanges are ignored,
			// and the handler stays attached until one arrives in that state.
			if (!(NestEditor.CurrentState is CommittingChanges)) return;
			NestEditor.ChangesCompleted -= NestEditor_ChangesCompleted;

			NestEditor.CurrentState = new Core.Editors.States.None();
		}

		public override void Execute(ProfileData data)
		{
			// The button went up while the transform was still being prepared, so the setup is
			// cancelled and no pattern moves.
			if (CurrentState is PreparingToTransformPatterns)
			{
				CurrentState = new CancelSetup();
				return;
			}
			if (!(CurrentState is States.DragPatterns state)) return;

			// When locations may not change, the drag preview is dropped, mouse capture is
			// released and the patterns keep their positions.
			if (!CanChangePatternLocation)
			{
				Canvas.EndBitmapRendering();
				CurrentState = new Core.Editors.States.None();
				ReleaseMouseCapture(string.Empty);

				return;
			}

			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			ReleaseMouseCapture(string.Empty);

			// Screen delta from click to release, mapped into canvas units. For example, a drag
			// from (100,50) to (130,70) gives (30,20) before GetCanvasVector converts it, and the
			// result is added to each selected pattern's Location.
			var displacement = Canvas.Viewer.GetCanvasVector((InputEventManager.ReleasePoint - state.ClickPoint).ToVector2()).ToPoint2d();

			var oldPatterns = Patterns.Selected.ToReadOnly();
			var newPatterns = Patterns.Selected.Select(p => p.With(location: p.Location + displacement)).ToReadOnly();

			var report = new CommitDraggedPatternsReport(oldPatterns, displacement);

			// Handlers are attached before ReplacePatterns is called, so a completion it raises is
			// not missed.
			ChangesCompleted += Editor_ChangesCompleted;
			NestEditor.ChangesCompleted += NestEditor_ChangesCompleted;

			ReplacePatterns(oldPatterns, newPatterns, report, Core.Rendering.GeometryResourceGeneration.New);
		}
	}
}
