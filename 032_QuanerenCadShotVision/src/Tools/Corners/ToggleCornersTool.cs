/*
 * Lets the user hover over perimeter points and click one to accept it. Each qualifying mouse move
 * asks the selector to activate the visual under the tracked point, sets the hand or arrow cursor,
 * and records that visual's element in ActiveElement. A release ends the tool through Accept only
 * while an element is active. Escape or the other BackId mouse profile cancels. Reset clears the
 * active element and re-queries the selector so another point can be chosen.
 */
using System;
using System.Collections.Generic;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Perimeter.Points;
using Quaneren.CadShotVision.Presentation.Perimeter.Selectors;
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using MouseButtonState = System.Windows.Input.MouseButtonState;

namespace Quaneren.CadShotVision.Tools.Corners
{
	/// <summary>
	/// Changes perimeter corners to curves.
	/// <para>This is done 1 at a time.</para>
	/// </summary>
	public sealed class ToggleCornersTool : PointSelectorTool
	{
		/// <summary>
		/// Represents the stand alone element which draws the point for the perimeter point only.
		/// </summary>
		public PerimeterPointElement ActiveElement
		{
			get;
			private set;
		}

		public ToggleCornersTool(CadShotEditor editor, Branch branch)
			: base(editor, branch)
		{
			SetStatusText(Resources.TogglePerimeterPointStatus);
		}

		/// <summary>
		/// Reset's the tool so the user can select another point.
		/// </summary>
		public void Reset()
		{
			ActiveElement = null;
			Selector.RequeryVisualStates(true);
		}

		protected override IEnumerable<Profile> GetProfiles()
		{
			yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
			// The MouseDownId profile is bound to MouseUp, so acceptance happens on release rather
			// than on press, even though the id maps to HandleMouseDown.
			yield return new MouseProfile(MouseDownId, MouseEvent.MouseUp, MouseButtonState.Pressed, MouseButtonState.Released);
			yield return new KeyProfile(BackId, System.Windows.Input.Key.Escape, KeyState.Down);
			yield return new MouseProfile(BackId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
		}

		protected override Action<ProfileData> GetAction(string id)
		{
			switch (id)
			{
				case MouseMoveId:
					return HandleMouseMove;
				case BackId:
					return HandleBack;
				case MouseDownId:
					return HandleMouseDown;
			}
			// Any id not produced by GetProfiles reaches this throw.
			throw new InvalidOperationException("No action for input id: " + id);
		}

		protected override bool IsPointSelectable(PerimeterPointElement element)
		{
			// Every perimeter point is selectable for this tool.
			return true;
		}

		private void HandleMouseMove(ProfileData data)
		{
			// On success the hand cursor is shown and the selector's active element is kept. On
			// failure the arrow cursor is shown and ActiveElement becomes null, which makes the
			// following release do nothing.
			if (Selector.TryActivateVisual(Editor.InputEventManager.TrackedPoint.ToVector2(), true))
			{
				SetViewCursor(System.Windows.Input.Cursors.Hand);
				ActiveElement = Selector.ActiveVisual.ElementAs<PerimeterPointElement>();
			}
			else
			{
				SetViewCursor(System.Windows.Input.Cursors.Arrow);
				ActiveElement = null;
			}
		}

		private void HandleMouseDown(ProfileData data)
		{
			if (ActiveElement != null)
				Accept();
		}

		private void HandleBack(ProfileData data)
		{
			Cancel();
		}
	}
}
