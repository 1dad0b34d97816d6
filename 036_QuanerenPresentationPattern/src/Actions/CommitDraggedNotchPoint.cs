using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Action = Quaneren.Presentation.Pattern.Action;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Commits the dragged notch point.
	/// </summary>
	/// <seealso cref="Quaneren.Presentation.Core.Action" />
	public sealed class CommitDraggedNotchPoint : Action
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedNotchPoint"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public CommitDraggedNotchPoint(IEditor editor)
			: base(editor, false)
		{ }

		/// <summary>
		/// Gets the action identifier.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		public override string Id =>
			"CommitDraggedNotchPoint";

		/// <summary>
		/// Gets the profiles that this <see cref="Action" /> should execute for.
		/// </summary>
		/// <value>
		/// The profiles.
		/// </value>
		public override IEnumerable<Profile> Profiles
		{
			// Four bindings cover the plain release and every combination of Ctrl, Shift and Alt
			// being down, up or either, so a notch drag always commits on release whatever
			// modifiers are held.
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseUp,
					MouseButton.Left);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
						new[]
						{
							Key.LeftCtrl,
							Key.LeftShift,
							Key.LeftAlt,
							Key.RightCtrl,
							Key.RightShift,
							Key.RightAlt
						}, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
						new[]
						{
							Key.LeftCtrl,
							Key.LeftShift,
							Key.LeftAlt,
							Key.RightCtrl,
							Key.RightShift,
							Key.RightAlt
						}, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
						new[]
						{
							Key.LeftCtrl,
							Key.LeftShift,
							Key.LeftAlt,
							Key.RightCtrl,
							Key.RightShift,
							Key.RightAlt
						}, ModifierKeyState.Three);
			}
		}

		/// <summary>
		/// Executes for the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		public override void Execute(ProfileData data)
		{
			// Only acts when a notch point is being dragged.
			if (!(CurrentState is States.DragNotchPoint dragState))
				return;

			// The release point is converted from screen to canvas coordinates before it is used
			// to move the notch.
			var position = Canvas.Viewer.GetCanvasPoint(
				InputEventManager.ReleasePoint.ToVector2())
				.ToPoint2d();
			var entity = dragState.NotchPoint.ParentVisual.Entity;

			// Get the mutated entity that will replace the source.
			var mutatedEntity = dragState.NotchPoint.GetMutatedEntity(position, out Notch notchOnOutput);
			// The cast assumes the mutated entity is a ContinuousEntity; any other type throws
			// here. The notch location on the new entity is what the report records, not the raw
			// release position.
			var notchPosition = ((ContinuousEntity)mutatedEntity).GetPosition(notchOnOutput).Location;

			var report = new CommitDraggedNotchPointReport(entity, mutatedEntity, dragState.NotchPoint, notchPosition);
			// One entity is swapped for its mutated copy as a single undoable change.
			ReplaceEntity(entity, mutatedEntity, report, true);

			if (data != null)
				data.IsHandled = true;
		}
	}

	/// <summary>
	/// Commits the dragged geometry points.
	/// </summary>
	/// <seealso cref="Quaneren.Presentation.Core.Action" />
	public sealed class CommitDraggedGeometryPoints : Action
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedGeometryPoints"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public CommitDraggedGeometryPoints(IEditor editor)
			: base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action identifier.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		public override string Id =>
			"CommitDraggedGeometryPoints";

		/// <summary>
		/// Gets the profiles that this <see cref="Action"/> should execute for.
		/// </summary>
		/// <value>
		/// The profiles.
		/// </value>
		public override IEnumerable<Profile> Profiles
		{
			// Releases with Shift or Alt held also commit, so the drag is not left open when a
			// modifier is down at release.
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseUp,
					MouseButton.Left);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					new[]
					{
						Key.LeftShift,
						Key.RightShift
					}, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					new[]
					{
						Key.LeftAlt,
						Key.RightAlt
					}, ModifierKeyState.One);
			}
		}

		/// <summary>
		/// Executes for the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is States.DragGeometryPoints dragGeometryPointsState))
				return;

			var position = Canvas.Viewer.GetCanvasPoint(
				InputEventManager.ReleasePoint.ToVector2())
				.ToPoint2d();
			// Unlike the scaling variant there is no Distinct, so an entity appears once per
			// dragged point that belongs to it.
			var oldEntities = dragGeometryPointsState.GeometryPoints
				.Select(p => p.ParentVisual.Entity)
				.ToReadOnly();
			var newEntities = dragGeometryPointsState.GetEntities(position)
				.ToReadOnly();
			var report = new CommitDraggedGeometryPointsReport(
				oldEntities, newEntities, dragGeometryPointsState.GeometryPoints, position);
			ReplaceEntities(oldEntities, newEntities, report, false, true);
			// Here data is dereferenced without a null check, so this action relies on being
			// invoked from an input profile.
			data.IsHandled = true;
		}
	}
}
