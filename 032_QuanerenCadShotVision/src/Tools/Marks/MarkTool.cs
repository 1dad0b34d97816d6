/*
 * Places a single mark of a fixed MarkType. A press inside the transformed image bounds draws a
 * preview of the mark's render descriptions on the canvas. Dragging with the button held rebuilds
 * that preview at the new point, and the release accepts the tool, after which GetMark returns a
 * Mark at the last tracked canvas point. Every handler first converts the input manager's tracked
 * point to canvas coordinates and ignores points outside the image. Escape or the other BackId
 * mouse profile cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Marking;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using MouseButtonState = System.Windows.Input.MouseButtonState;

namespace Quaneren.CadShotVision.Tools.Marks
{
	/// <summary>
	/// The tool used to add <see cref="Mark"/>s to the editor
	/// </summary>
	public sealed class MarkTool : ProfileTool
	{
		private Point2d TrackedPoint { get; set; }
		/// <summary>
		/// Holds the preview descriptions currently added to the canvas; it is null until the first
		/// valid press.
		/// </summary>
		private IList<RenderDescription> _visual;
		/// <summary>
		/// Set by a valid press and cleared by a valid release, so a release without an earlier
		/// press inside the image does not accept.
		/// </summary>
		private bool _fromLeftMouseButtonDown;

		public MarkTool(ICadShotEditor editor, Branch branch, Presentation.Marking.MarkType type)
			: base(editor, branch)
		{
			Type = type;
			SetViewCursor(System.Windows.Input.Cursors.Cross);
			SetInitialStatus();
		}

		public Presentation.Marking.MarkType Type { get; }

		internal Presentation.Marking.Mark GetMark()
		{
			return new Presentation.Marking.Mark(TrackedPoint, Type);
		}

		private void SetInitialStatus()
		{
			switch (Type)
			{
				case Presentation.Marking.MarkType.Pattern:
					SetStatusText(Properties.Resources.MarkPatternsStatus);
					break;
				case Presentation.Marking.MarkType.Hole:
					SetStatusText(Properties.Resources.MarkHolesStatus);
					break;
				case Presentation.Marking.MarkType.Table:
					SetStatusText(Properties.Resources.MarkBackgroundStatus);
					break;
				default:
					// Any MarkType other than the three handled here makes construction fail.
					throw new ArgumentOutOfRangeException();
			}
		}

		protected override IEnumerable<Profile> GetProfiles()
		{
			yield return new MouseProfile(MouseDownId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
			yield return new MouseProfile(MouseUpId, MouseEvent.MouseUp, MouseButtonState.Released, MouseButtonState.Released);
			yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
			yield return new MouseProfile(MouseDownMoveId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
			yield return new KeyProfile(BackId, System.Windows.Input.Key.Escape, KeyState.Down);
			yield return new MouseProfile(BackId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
		}

		protected override Action<ProfileData> GetAction(string id)
		{
			switch (id)
			{
				case MouseDownId:
					return HandleMouseDown;
				case MouseMoveId:
					return HandleMouseMove;
				case BackId:
					return HandleBack;
				case MouseUpId:
					return HandleMouseUp;
				case MouseDownMoveId:
					return HandleMouseDownMove;
			}
			throw new InvalidOperationException("No action for input id: " + id);
		}

		private bool UpdateAndValidateTrackedPoint(ProfileData data)
		{
			// Converts the tracked point into canvas coordinates.
			TrackedPoint = GetCanvasPoint(Editor.InputEventManager.TrackedPoint.ToVector2());

			// Returns if the point is within the image bounds.
			return Editor.GetTransformedImageBounds().Contains(TrackedPoint);
		}

		private void HandleMouseUp(ProfileData data)
		{
			// A release outside the image returns early and leaves the flag set, so a later
			// release inside the image still accepts.
			if (!_fromLeftMouseButtonDown || !UpdateAndValidateTrackedPoint(data))
				return;

			_fromLeftMouseButtonDown = false;
			Accept();
		}

		private void HandleMouseDown(ProfileData data)
		{
			if (!UpdateAndValidateTrackedPoint(data))
				return;

			_fromLeftMouseButtonDown = true;
			// Removes any preview left from an earlier press before the new one is added.
			CleanupVisual();
			_visual = Presentation.Marking.MarkVisual.BuildMarkDescriptions(Editor, TrackedPoint, Type).ToList();
			Editor.Canvas.AddRenderDescriptions(_visual);
		}

		private void HandleMouseDownMove(ProfileData data)
		{
			if (_visual == null || !UpdateAndValidateTrackedPoint(data))
				return;

			var list = Presentation.Marking.MarkVisual.BuildMarkDescriptions(Editor, TrackedPoint, Type).ToList();
			// Replacing the old list with the new one keeps only one preview on the canvas while
			// dragging.
			Editor.Canvas.ReplaceRenderDescriptions(_visual, list);
			_visual = list;
		}

		private void HandleMouseMove(ProfileData data)
		{
			if (!UpdateAndValidateTrackedPoint(data))
			{
				// Outside the image the view cursor is cleared. It is restored to the cross only
				// when the pointer returns and the cursor is still null.
				SetViewCursor(null);
				return;
			}

			if (GetViewCursor() == null)
				SetViewCursor(System.Windows.Input.Cursors.Cross);
		}

		private void HandleBack(ProfileData data)
		{
			Cancel();
		}

		protected override void Accept()
		{
			// The preview is removed after the base acceptance has run.
			base.Accept();
			CleanupVisual();
		}

		private void CleanupVisual()
		{
			if (_visual == null)
				return;

			Canvas.RemoveRenderDescriptions(_visual, true);
		}

		public override void Cleanup()
		{
			CleanupVisual();
			base.Cleanup();
		}
	}
}
