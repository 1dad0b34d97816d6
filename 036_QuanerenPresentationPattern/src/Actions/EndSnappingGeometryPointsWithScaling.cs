/*
 * Ends snap mode for scaled geometry point dragging when Ctrl is released. From the
 * SnapGeometryPointsWithScaling state it turns snapping off, restores the first point's cursor and
 * moves the points once more to the pointer in canvas coordinates. It then returns to the state
 * that snap mode wrapped.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;

using SharpDX;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Action = Quaneren.Presentation.Pattern.Action;
using State = Quaneren.Presentation.Core.Editors.State;

namespace Quaneren.Presentation.Pattern.Actions
{
	public sealed class EndSnappingGeometryPointsWithScaling : Action
    {
		public EndSnappingGeometryPointsWithScaling(IEditor editor) : base(editor) { }

		#region Action Overrides

		/// <inheritdoc />
		public override string Id => nameof(EndSnappingGeometryPointsWithScaling);

		/// <inheritdoc />
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Up, false);
			}
		}

		/// <inheritdoc />
		public override void Execute(ProfileData data)
		{
			// A Ctrl release in any other state is ignored.
			if (!(CurrentState is States.SnapGeometryPointsWithScaling snapGeometryPullState))
				return;

			SnapController.Disable(isRemovingFlags: true);
			SetCursor(snapGeometryPullState.GeometryPoints.First().Cursor);

            DragGeometryPointsWithScaling.ContinueDraggingGeometryPoints(Canvas, EditingSource.ToolMap, snapGeometryPullState.GeometryPoints, Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()).ToPoint2d());
			// The wrapped state is restored directly rather than through a bypass setup, so the
			// drag goes on in its existing state.
			CurrentState = snapGeometryPullState.PreviousState;
		}

		#endregion
	}
}
