using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using Action = Quaneren.Presentation.Pattern.Action;
using Point = Quaneren.Core.Geometry.Point2d;
using Entity = Quaneren.Core.Entities.Entity;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Commits the dragged entities.
	/// </summary>
	/// <seealso cref="Quaneren.Presentation.Core.Action" />
	public sealed class CommitDraggedEntities : Action
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedEntities"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public CommitDraggedEntities(IEditor editor)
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
			"CommitDraggedEntities";

		/// <summary>
		/// Gets the profiles that this <see cref="Action" /> should execute for.
		/// </summary>
		/// <value>
		/// The profiles.
		/// </value>
		public override IEnumerable<Profile> Profiles
		{
			// Together with the catch-all binding that accepts any modifier state, these bindings
			// make every left release commit or cancel a pending entity drag.
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseUp,
					MouseButton.Left);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					new[]
					{
						Key.LeftCtrl,
						Key.LeftAlt,
						Key.RightCtrl,
						Key.RightAlt
					}, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					new[]
					{
						Key.LeftCtrl,
						Key.LeftAlt,
						Key.RightCtrl,
						Key.RightAlt
				}, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
						new[]
						{
							Key.LeftShift,
							Key.LeftAlt,
							Key.RightShift,
							Key.RightAlt
						}, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					new[]
					{
						Key.LeftShift,
						Key.LeftCtrl,
						Key.RightShift,
						Key.RightCtrl
					}, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		/// <summary>
		/// Translates an entity by the provided displacement.
		/// </summary>
		public static Entity TranslateEntity(Entity entity, Point displacement)
		{
			// The translation produces new transformed entities; only the first one is kept as the
			// replacement.
			var transform = new Transform2d();
			transform.Translate(displacement);
			return entity.GetTransformedEntities(transform).First();
		}

		/// <summary>
		/// Executes for the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		public override void Execute(ProfileData data)
		{
			switch (CurrentState)
			{
				// A release before dragging really started cancels instead of committing, so a
				// click without movement never creates an undo entry.
				case PreparingToDragEntities preparingState:
					CurrentState = new States.CancelDraggingEntities(preparingState.Entities);
					break;
				case States.DragEntities dragView:
					// The displacement is measured in screen space and converted to a canvas
					// vector, so it follows the current zoom and pan.
					var displacement = Canvas.Viewer
						.GetCanvasVector(dragView.GetDisplacement(InputEventManager.ReleasePoint))
						.ToPoint2d();

					var newEntities = dragView.Entities
						.Select(e => TranslateEntity(e, displacement))
						.ToReadOnly();

					var report =
						new CommitDraggedEntitiesReport(newEntities, displacement);
					ReplaceEntities(dragView.Entities, newEntities, report, false, true);
					// The release counts as handled only when the properties panel shows exactly
					// this one entity, matched by type and persistent id.
					data.IsHandled = PanelContent is ElementProperties context && newEntities.Count == 1 &&
						context.Entity.GetType() == newEntities[0].GetType() && context.Entity.PersistentId == newEntities[0].PersistentId;
					break;
			}
		}
	}

	/// <summary>
	/// Commits the dragged entities while also performing an import.
	/// </summary>
	/// <seealso cref="Action" />
	public sealed class CommitDraggedEntitiesImporting : Action
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedEntitiesImporting"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public CommitDraggedEntitiesImporting(IEditor editor)
			: base(editor, true)
		{
		}

		/// <summary>
		/// Gets the action identifier.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		public override string Id =>
			"CommitDraggedEntitiesImporting";

		/// <summary>
		/// Gets the profiles that this <see cref="Action" /> should execute for.
		/// </summary>
		/// <value>
		/// The profiles.
		/// </value>
		public override IEnumerable<Profile> Profiles
		{
			// Every modifier state is accepted, so the import is placed on any left release.
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseUp,
					MouseButton.Left);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
					ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		private static Entity GetTransformedEntity(Entity entity, Point displacement)
		{
			// The entity is copied first, so the dragged originals stay unchanged.
			var copy = entity.Copy();
			var transform = new Transform2d();
			transform.Translate(displacement);
			copy.Transform(transform);
			return copy;
		}

		/// <summary>
		/// Executes for the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		public override void Execute(ProfileData data)
		{
			// Nothing is committed unless the view has keyboard focus.
			if (!(CurrentState is States.DragEntitiesImporting dragState) || !View.IsKeyboardFocused)
				return;

			var bounds = new RectangularBounds(dragState.Entities);
			var displacement = Canvas.Viewer.GetCanvasPoint(
				InputEventManager.ReleasePoint.ToVector2())
				.ToPoint2d();

			// The shapes are moved so the centre of their joint bounds lands on the release point,
			// e.g. bounds centred at (10, 10) and a release at (50, 30) shift every entity by (40,
			// 20).
			var newEntities = dragState.Entities
				.Select(e => GetTransformedEntity(e, displacement - bounds.Center))
				.ToList().AsReadOnly();
			var report = new CommitDraggedEntitiesImportingReport(
				dragState.FileName, newEntities, displacement);
			// The state changes before AddEntities so that the add runs while the editor is
			// committing changes.
			CurrentState = new CommittingChanges(dragState.BitmapDescription);
			AddEntities(newEntities, report, checkDuplicateIds: false, selectionState: true);
			if (data != null)
				data.IsHandled = true;
		}
	}

	/// <summary>
	/// Report for a CommitDraggedEntitiesImporting action.
	/// </summary>
	/// <seealso cref="Quaneren.Presentation.Core.UndoRedo.OperationReport" />
	public sealed class CommitDraggedEntitiesImportingReport : OperationReport
	{
		/// <summary>
		/// The file name and displacement are kept so WithDetails can rebuild the report for a
		/// different entity set.
		/// </summary>
		private readonly string _fileName;
		private readonly Point _displacement;

		/// <summary>
		/// Initializes a new instance of the <see cref="CommitDraggedEntitiesImportingReport"/> class.
		/// </summary>
		public CommitDraggedEntitiesImportingReport(string fileName,
			IReadOnlyCollection<Entity> entities, Point displacement)
		{
			_fileName = fileName;
			_displacement = displacement;

			SetItems(entities);
			var arbitraryData = EntityReportHelpers.BuildLineSeparatedAggregate(
				$"FileName: {fileName}",
				$"Displacement: {displacement:F3}");
			Details = EntityReportHelpers.BuildEntityIdentificationList(arbitraryData, entities);
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public override string Title =>
			GetTitle(Resources.ImportElementUndoTitle, Resources.ImportElementsUndoTitle);

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		public override string Description =>
			Resources.ImportElementsUndoDescription;

		/// <summary>
		/// Gets the name of the image.
		/// </summary>
		/// <value>
		/// The name of the image.
		/// </value>
		public override string ImageName =>
			"Import";

		/// <summary>
		/// Gets the details.
		/// </summary>
		/// <value>
		/// The details.
		/// </value>
		public override string Details { get; }

		/// <summary>
		/// Creates a report with the specified details.
		/// </summary>
		/// <param name="details">The details.</param>
		/// <returns></returns>
		public override OperationReport WithDetails(object details)
		{
			// Details that are not an entity collection leave the report unchanged; otherwise a
			// new report is built with the same file name and displacement.
			if (!(details is IReadOnlyCollection<Entity> newEntities))
				return this;

			return new CommitDraggedEntitiesImportingReport(_fileName, newEntities, _displacement);
		}
	}
}
