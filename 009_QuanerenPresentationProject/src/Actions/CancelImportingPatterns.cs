/*
 * Cancels a pattern import that is still being dragged; it is bound to Escape key-down and to one
 * mouse-down profile. It acts only in the DragPatternsImporting state: it disposes that state's
 * render descriptions, ends bitmap rendering and returns the editor to None, so no imported
 * pattern is added.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Project.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class CancelImportingPatterns : Action
	{
		public CancelImportingPatterns(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(CancelImportingPatterns);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);

				yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed, MouseButtonState.Released);
			}
		}

		public override void Execute(ProfileData data)
		{
			// DeselectAllPatterns also binds Escape but acts only in None, so the state decides
			// which of the two responds.
			if (!(CurrentState is States.DragPatternsImporting)) return;

			((States.DragPatternsImporting)CurrentState).BitmapDescription.RenderDescriptions.ForEach(d => d.DisposeUnsafe());
			Canvas.EndBitmapRendering();
			CurrentState = new None();
		}
	}
}
