/*
 * Moves the selected entities as one rendered bitmap while the mouse is dragged. A press records
 * the entity under the pointer. Once the pointer has moved far enough, the entities' own parts are
 * hidden and the canvas is asked to render them into a bitmap, with the state held at
 * PreparingToDragEntities. When that bitmap is ready, the callback switches to the DragEntities
 * state, and each later move only translates the bitmap and the selection center. A cancel that
 * arrives before the bitmap is ready restores the hidden parts instead.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.States;

using SharpDX;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;
using System.Windows.Input;

using Action = Quaneren.Presentation.Pattern.Action;
using State = Quaneren.Presentation.Core.Editors.State;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Actions
{
	public sealed class DragEntities : Action
	{
		public DragEntities(IEditor editor) : base(editor)
		{
			// Subscribed for the life of the action so a replaced bitmap keeps the current drag
			// offset; Cleanup detaches it.
			Canvas.BitmapDescriptionReferencesUpdated += Canvas_BitmapDescriptionReferencesUpdated;
		}

		#region Action Overrides

		/// <inheritdoc />
		public override void Cleanup()
		{
			// Detached before the base cleanup so the canvas stops calling back into this action.
			Canvas.BitmapDescriptionReferencesUpdated -= Canvas_BitmapDescriptionReferencesUpdated;

			base.Cleanup();
		}

		/// <inheritdoc />
		public override string Id => nameof(DragEntities);

		/// <inheritdoc />
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// The mouse-down under SetupId only records the pressed entity; dragging starts on
				// a later move, once the distance threshold is met.
				yield return new MouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);


				yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
				// These move variants carry Ctrl, Alt and Shift combinations, and three modifiers,
				// so the drag keeps updating while modifier keys are held.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftAlt, Key.RightCtrl, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftAlt, Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.LeftShift, Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);


				// Shift releases route to Execute too; in the along-axis state they drop the axis
				// guides and return to free dragging.
				yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
			}
		}

		#endregion

		#region Private Helpers

		/// <summary>
		/// Validates whether it's possible to transition to a draggable state.
		/// </summary>
		/// <param name="data">Input state data.</param>
		/// <returns>True to proceed with drawing, false otherwise.</returns>
		private bool HasValidSetupConditions(ProfileData data)
		{
			// The closest entity is captured only on the press and only if nothing is held yet, so
			// later moves keep the entity that was first pressed even if the pointer crosses
			// another.
			if (data.Profile.ID == SetupId && SelectionAssistant.IsOverEntity && InteractiveObjectClicked == null)
			{
				InteractiveObjectClicked = SelectionAssistant.ClosestEntity;
			}

			// A tracked length of 3 returns false and the press stays a click; at 4 or more the
			// drag begins. A clicked object that is not an Entity never qualifies.
			return InteractiveObjectClicked is Entity && InputEventManager.TrackedLength >= 4d;
		}

		private void CancelSetup(States.CancelDraggingEntities state)
		{
			// Parts hidden at setup are shown again and bitmap rendering is ended before going
			// idle, because no DragEntities state was entered on this path.
			ChangeVisibilityOfEntityParts(state.Entities, EntityParts.All, true);
			Canvas.EndBitmapRendering();
			Idle();
		}

		private void CancelOperation()
		{
			// Handed to the DragEntities state; it runs the cancel action first, then finalizes
			// the operation.
			Run<CancelDraggingEntities>();
			Run<FinalizeOperation>();
		}

		private void OnBitmapSetupCompleted(BitmapDescription bitmapDescription)
		{
			// Runs when the requested bitmap is ready; the current state tells whether the drag
			// was cancelled in the meantime.
			switch (CurrentState)
			{
				case States.CancelDraggingEntities state:
					CancelSetup(state);
					break;
				case PreparingToDragEntities preparingToDragEntities:
					CurrentState = new States.DragEntities(preparingToDragEntities.InteractivePoint, preparingToDragEntities.ClickPoint, preparingToDragEntities.Entities, bitmapDescription, CancelOperation);
					// Executing with no profile data applies the current pointer displacement at
					// once, so the bitmap appears under the pointer straight away.
					Execute(null);
					break;
			}

			// Cleared in every case so the next press can capture a new entity.
			InteractiveObjectClicked = null;
		}

		private void SetupDraggingEntities(IInteractivePoint interactivePoint = null, Point? startPointOverride = null)
		{
			var entities = EntityVisuals.GetRealOrVirtualSelectedInteractive().AsReadOnly();

			// The click point is the press position unless a bypass supplies its own point.
			CurrentState = new PreparingToDragEntities(interactivePoint, startPointOverride ?? InputEventManager.ClickPoint, entities);
			ChangeVisibilityOfEntityParts(entities, EntityParts.All, false);
			// The entities' descriptions are rendered into a bitmap with background and
			// foreground, and completion arrives through OnBitmapSetupCompleted.
			Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, entities.SelectMany(e => EntityVisuals[e].GetRenderDescriptionsWithAdditional()), BitmapGridConfiguration.Foreground3, OnBitmapSetupCompleted);
		}
		#endregion

		#region Action Overrides

		/// <inheritdoc />
		public override void Execute(ProfileData data)
		{
			switch (CurrentState)
			{
				case Core.Editors.States.None state:
					if (HasValidSetupConditions(data))
					{
						SetupDraggingEntities();
						if (data != null)
							data.IsHandled = true;
					}
					break;
				case SelectingElement state:
					if (HasValidSetupConditions(data))
					{
						SetupDraggingEntities();
						if (data != null)
							data.IsHandled = true;
					}
					break;
				case BypassSetupConditions state:
					// A bypass meant for another action is ignored; otherwise setup starts from
					// the supplied point and skips the distance check.
					if (state.Type != typeof(DragEntities))
						break;

					SetupDraggingEntities(state.InteractivePoints.First(), state.Point);
					if (data != null)
						data.IsHandled = true;
					break;
				case Quaneren.Presentation.Pattern.States.DragEntities state:
					// During the drag only the bitmap transform and the selection center move;
					// entity data is not touched here.
					var displacement = state.GetDisplacement(InputEventManager.TrackedPoint);
					state.BitmapDescription.Transform = Matrix3x2.Translation(displacement);
					SelectionCenterPoint.Transform(displacement);
					break;
				case States.DragEntitiesAlongAxis state:
					// Leaving along-axis mode removes its guides, restores the state it wrapped
					// and reapplies the free displacement, so the bitmap jumps back under the
					// pointer.
					Canvas.RemoveRenderDescriptions(state.GuideRenderDescriptions);
					CurrentState = state.PreviousState;

					if (CurrentState is Quaneren.Presentation.Pattern.States.DragEntities dragEntities)
					{
						var lastDisplacement = dragEntities.GetDisplacement(InputEventManager.TrackedPoint);
						dragEntities.BitmapDescription.Transform = Matrix3x2.Translation(lastDisplacement);
						SelectionCenterPoint.Transform(lastDisplacement);
					}
					break;
			}
		}

		#endregion

		#region Event Handlers

		private void Canvas_BitmapDescriptionReferencesUpdated(object sender, ReadOnlyCollection<BitmapDescription> e)
		{
			if (CurrentState is Quaneren.Presentation.Pattern.States.DragEntities dragEntities)
			{
				var displacement = dragEntities.GetDisplacement(InputEventManager.TrackedPoint);
				// The last description in the updated list becomes the drag bitmap and gets the
				// same offset, so the replacement is shown at the current drag position.
				dragEntities.BitmapDescription = e.Last();
				dragEntities.BitmapDescription.Transform = Matrix3x2.Translation(displacement);
				SelectionCenterPoint.Transform(displacement);
			}
		}

		#endregion
	}
}
