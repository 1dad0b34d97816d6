/*
 * Deletes the selected copies when Delete is pressed. The editor enters CommittingChanges, and a
 * handler restores the None state once the removal completes.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class RemoveCopies : Action
	{
		public RemoveCopies(IEditor editor) : base(editor)
		{
		}

		public override string Id
		{
			get
			{
				return nameof(RemoveCopies);
			}
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(
						Id,
						Key.Delete,
						KeyState.Down,
						false
				);
			}
		}

		private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			// Completions that arrive outside CommittingChanges are ignored. The handler stays
			// subscribed until one arrives during the commit.
			if (!(CurrentState is CommittingChanges))
			{
				return;
			}

			ChangesCompleted -= Editor_ChangesCompleted;

			// ReSharper disable once ConvertToLambdaExpression
			CurrentState = new None();
		}

		public override void Execute(ProfileData data)
		{
			if (IsBusy)
			{
				return;
			}

			// Takes the real selection or, failing that, the virtual one. With no copies, nothing
			// changes and no state is set.
			var removed = CurrentCopies.GetRealOrVirtualSelected().AsReadOnly();

			if (!removed.Any())
			{
				return;
			}

			// The state is set and the handler attached before RemoveCopies, so the completion
			// raised by the removal is seen.
			CurrentState = new CommittingChanges();
			ChangesCompleted += Editor_ChangesCompleted;
			RemoveCopies(removed, new RemoveCopiesReport(removed));
		}
	}
}
