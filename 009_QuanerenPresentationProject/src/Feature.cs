/*
 * Abstract base for editor features that import patterns. It fits the canvas zoom to the incoming
 * patterns, renders the canvas and the patterns into a bitmap, and then switches the editor into a
 * drag-to-place state. It also holds two one-shot event handlers that send the main editor or the
 * nest editor back to the None state after a commit finishes.
 */
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Project.Actions;
using Quaneren.Presentation.Project.States;
using System;
using System.Collections.ObjectModel;
using SharpDX;
using Quaneren.Core;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Project
{
	public abstract class Feature : InterfaceWrapper
	{
		protected Feature(IEditor editor) : base(editor) { }

		/// <summary>
		/// Picks a zoom for importing: an empty project is framed around the imported patterns,
		/// while a non-empty project is framed around its own patterns.
		/// </summary>
		protected virtual void ChangeZoomLevelForImporting(ReadOnlyCollection<Pattern> patterns)
		{
			RectangularBounds rectangularBounds;

			if (Patterns.Any() == false)
			{
				// With no existing patterns, the canvas bounds come only from the presentation
				// bounds of the imported patterns, and they are left in place.
				rectangularBounds = new RectangularBounds(patterns.Select((p) => p.GetPresentationBounds()));

				Canvas.Bounds = rectangularBounds.ToRectangleF();

				Canvas.ZoomAll();

				Canvas.Zoom(Canvas.Viewer.GetViewPoint(rectangularBounds.Center.ToVector2()), 0.5f);
			}

			else
			{
				// Imported extent uses GetBounds while the project extent uses presentation
				// bounds; the two are compared by area below.
				RectangularBounds bounds = new RectangularBounds(patterns.Select((p) => p.GetBounds()));

				RectangularBounds project = new RectangularBounds(((Quaneren.Core.Project)ProjectDefinition.Project).Patterns.Select((p) => p.GetPresentationBounds()));

				RectangleF existingBounds = Canvas.Bounds;

				// Project bounds are widened only when the import covers more area; for example,
				// an import of 300x400 (diagonal 500) against a project of 60x80 (diagonal 100)
				// passes a fraction of 5.
				if ((bounds.Width * bounds.Height) > (project.Width * project.Height))
				{
					double importedDiagonal = Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height);

					double projectDiagonal = Math.Sqrt(project.Width * project.Width + project.Height * project.Height);

					double projectContainedInsideImportedFraction = (importedDiagonal / projectDiagonal);

					Canvas.Bounds = project.InflateByFraction(projectContainedInsideImportedFraction).ToRectangleF();
				}

				Canvas.ZoomAll();

				Canvas.Zoom(Canvas.Viewer.GetViewPoint(project.Center.ToVector2()), 0.5f);

				// The earlier canvas bounds are restored after zooming, so the widened rectangle
				// only affects this zoom.
				Canvas.Bounds = existingBounds;
			}
		}

		private void CancelOperation()
		{ Run<CancelImportingPatterns>(); }

		/// <summary>
		/// The zoom is set before bitmap rendering starts, so the bitmap matches the view the user
		/// will drag over.
		/// </summary>
		protected virtual void BeginPatternImporting(ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups, ToolCollection toolCollection, ReadOnlyCollection<RenderDescription> renderDescriptions, ReportGenerationMethod reportGenerationMethod)
		{
			ChangeZoomLevelForImporting(patterns);

			Canvas.BeginBitmapRendering(
				GenerateBitmapOption.BackgroundAndForeground,
				renderDescriptions,
				BitmapGridConfiguration.Foreground3,
				(bitmapDescription) =>
				{
					View.Focus();

					// The drag state is assigned before the drag action runs, and it is given
					// CancelOperation so that cancelling runs CancelImportingPatterns.
					CurrentState = new States.DragPatternsImporting(patterns, groups, toolCollection, bitmapDescription, reportGenerationMethod, CancelOperation);

					Run<Actions.DragPatternsImporting>();
				});
		}

		/// <summary>
		/// Ignores ChangesCompleted events until the editor is committing, then unsubscribes itself
		/// so the reset to None happens only once.
		/// </summary>
		protected void RestoreEditorNoneStateAfterCommittedChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			if ((CurrentState is CommittingChanges) == false)
				return;

			ChangesCompleted -= RestoreEditorNoneStateAfterCommittedChangesCompleted;

			CurrentState = new None();
		}

		/// <summary>
		/// Same one-shot reset as above, but it watches and resets the nest editor's state instead
		/// of the main editor's.
		/// </summary>
		protected void RestoreNestEditorNoneStateAfterCommittedChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			if ((NestEditor.CurrentState is CommittingChanges) == false)
				return;

			NestEditor.ChangesCompleted -= RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

			NestEditor.CurrentState = new None();
		}
	}
}
