/*
 * Ends snap mode for geometry point dragging when Ctrl is released. From the SnapGeometryPoints
 * state it turns snapping off, restores the first point's cursor, places the points at the pointer
 * and shows font points hidden while snapping. It then restarts DragGeometryPoints through a
 * BypassSetupConditions state.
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
	public sealed class EndSnappingGeometryPoints : Action
	{
		public EndSnappingGeometryPoints(IEditor editor) : base(editor) { }

		#region Action Overrides

		/// <inheritdoc />
		public override string Id => nameof(EndSnappingGeometryPoints);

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
			// A Ctrl release in any other state does nothing.
			if (!(CurrentState is States.SnapGeometryPoints snapGeometryPullState))
				return;

			SnapController.Disable(isRemovingFlags: true);
			SetCursor(snapGeometryPullState.GeometryPoints.First().Cursor);

			// The tracked screen point is converted to canvas coordinates so the points land under
			// the pointer before dragging resumes.
			DragGeometryPoints.SetGeometryPointPosition(snapGeometryPullState.GeometryPoints, Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()));
			if (snapGeometryPullState.GeometryPoints.First().ParentVisual.Entity is FontEntity)
			{
				snapGeometryPullState.GeometryPoints.First().ParentVisual.GeometryPoints.ForEach(p => p.IsVisible = true);
			}
			// The bypass carries the previous state's points, so DragGeometryPoints skips its
			// press and distance checks and resumes with them.
			CurrentState = new BypassSetupConditions(null, typeof(DragGeometryPoints), snapGeometryPullState.PreviousState.GeometryPoints);
			Run<DragGeometryPoints>(data);
		}

		#endregion
	}
}
