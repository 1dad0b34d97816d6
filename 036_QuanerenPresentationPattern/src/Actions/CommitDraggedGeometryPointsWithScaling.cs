using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Geometry;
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
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using Action = Quaneren.Presentation.Pattern.Action;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Commits the dragged geometry points.
	/// </summary>
	/// <seealso cref="Quaneren.Presentation.Core.Action" />
	public sealed class CommitDraggedGeometryPointsWithScaling : Action
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedGeometryPointsWithScaling"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public CommitDraggedGeometryPointsWithScaling(IEditor editor)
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
			"CommitDraggedGeometryPointsWithScaling";

		/// <summary>
		/// Gets the profiles that this <see cref="Action"/> should execute for.
		/// </summary>
		/// <value>
		/// The profiles.
		/// </value>
		public override IEnumerable<Profile> Profiles
		{
			// Two bindings: a plain left release and a left release with Alt held, so the scaling
			// drag commits whether or not Alt is still down at release.
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseUp,
					MouseButton.Left);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					new[]
					{
						Key.LeftAlt,
						Key.RightAlt
					}, ModifierKeyState.One);
			}
		}

		/// <summary>
		/// Runs once after the replacement finishes; it unsubscribes itself first so a later,
		/// unrelated completion never re-runs it.
		/// </summary>
		private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			ChangesCompleted -= Editor_ChangesCompleted;

			// If Alt is still held after the commit, the interactive points are set up again in
			// scaling mode so the user can keep scaling without pressing Alt anew.
			if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
			{
				ScalingModeBase.SetupInteractivePoints(EntityVisuals, true);
			}
		}

		/// <summary>
		/// Executes for the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		public override void Execute(ProfileData data)
		{
			// Only acts when the editor is in the scaling drag state; any other state ignores the
			// release.
			if (!(CurrentState is States.DragGeometryPointsWithScaling dragGeometryPointsState))
				return;

			var position = Canvas.Viewer.GetCanvasPoint(
				InputEventManager.ReleasePoint.ToVector2())
				.ToPoint2d();

			// Several dragged points can belong to the same entity, so Distinct keeps each old
			// entity once in the replacement list.
			var oldEntities = dragGeometryPointsState.GeometryPoints
				.Select(p => p.ParentVisual.Entity)
				.Distinct()
				.ToReadOnly();

			// One scaled entity is produced per distinct entity, in the same order as the old
			// list, so points that share an entity yield a single replacement. Its last point is
			// used, as the drag preview shows.
			var newEntities = dragGeometryPointsState.GeometryPoints
				.GroupBy(p => p.ParentVisual.Entity)
				.Select(g => DragGeometryPointsWithScaling.GetScaledEntity(g.Last(), position))
				.ToReadOnly();

			var report = new CommitDraggedGeometryPointsWithScalingReport(
				oldEntities, newEntities, dragGeometryPointsState.GeometryPoints, position);
			// Subscribed before ReplaceEntities so the handler is in place if completion is raised
			// during that call.
			ChangesCompleted += Editor_ChangesCompleted;
			ReplaceEntities(oldEntities, newEntities, report, false, true);

			// The profile data can be null when the action is invoked directly rather than from an
			// input profile.
			if (data != null)
				data.IsHandled = true;
		}
	}

	/// <summary>
	/// Report for a CommitDraggedGeometryPointsWithScaling action.
	/// </summary>
	/// <seealso cref="Quaneren.Presentation.Core.UndoRedo.OperationReport" />
	public sealed class CommitDraggedGeometryPointsWithScalingReport : OperationReport
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedGeometryPointsWithScalingReport"/> class.
		/// </summary>
		public CommitDraggedGeometryPointsWithScalingReport(
			IEnumerable<Quaneren.Core.Entities.Entity> oldEntities, IEnumerable<Quaneren.Core.Entities.Entity> newEntities,
			IEnumerable<GeometryPoint> geometryPoints, Point position)
		{
			// The details text lists the release position to three decimals, then a blank line, a
			// heading and the text of each geometry point.
			var arbitraryData = new System.Text.StringBuilder();
			arbitraryData.AppendLine($"Position: {position:F3}");

			foreach (var geometryPoint in geometryPoints)
			{
				arbitraryData.AppendLine("");
				arbitraryData.AppendLine("Geometry Point");
				arbitraryData.AppendLine(geometryPoint.ToString());
			}

			Details =
				EntityReportHelpers.BuildEntityIdentificationList(
					arbitraryData.ToString(), oldEntities, newEntities);
		}
		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public override string Title =>
			Resources.MoveGeometryPointScalingUndoTitle;

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		public override string Description =>
			Resources.MoveGeometryPointScalingUndoDescription;

		/// <summary>
		/// Gets the name of the image.
		/// </summary>
		/// <value>
		/// The name of the image.
		/// </value>
		public override string ImageName =>
			"MoveFreely";

		/// <summary>
		/// Gets the details.
		/// </summary>
		/// <value>
		/// The details.
		/// </value>
		public override string Details { get; }
	}
}
