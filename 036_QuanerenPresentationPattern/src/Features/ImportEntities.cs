/*
 * Starts a drag-import of entities. It moves them so their combined bounds are centred on the
 * origin, builds render descriptions, and adjusts the zoom. It then renders them to a bitmap, and
 * only in that render callback does it switch to the dragging state and run the drag action. The
 * state goes from BeginImportingEntities to DragEntitiesImporting, which gets CancelOperation so
 * it can run CancelImportingEntities. The command interface itself does nothing: CanExecute always
 * returns true and Execute returns null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Features
{
	public class ImportEntities : Feature
    {
        public ImportEntities(IEditor editor)
            : base(editor)
        {
        }

        public override bool CanExecute()
        {
            // Unlike the fiducial features, this raises CanExecuteChanged on every call, not only
            // on a change.
            CanExecuteChanged?.Invoke(this, System.EventArgs.Empty);
            return true;
        }

        public override object Execute()
        {
			return null;
        }

        public override event System.EventHandler CanExecuteChanged;

		private static IEnumerable<Entity> CenterEntities(IReadOnlyCollection<Entity> entities)
		{
			var rb = new RectangularBounds(entities);
			// If the centre of the bounds is already the origin, the entities come back untouched.
			// Otherwise all are translated by minus the centre: a centre of (10, 5) moves
			// everything by (-10, -5).
			if (rb.Center.Abs() <= 0d)
				return entities;

			var tm = new Transform2d();
			tm.Translate(-rb.Center);

			// SelectMany allows one input entity to yield several transformed entities.
			return entities.SelectMany(e => e.GetTransformedEntities(tm));
		}

		private void ChangeZoomLevel(ReadOnlyCollection<Entity> entities)
		{
			// With no visuals on the canvas, the view is fitted to the imported bounds alone, and
			// Zoom is called with 0.5 at their centre.
			if (!EntityVisuals.Any())
			{
				var entitiesBound = new RectangularBounds(entities.Select(e => e.GetBounds()));
				Canvas.Bounds = entitiesBound.ToRectangleF();
				Canvas.ZoomAll();
				Canvas.Zoom(Canvas.Viewer.GetViewPoint(entitiesBound.Center.ToVector2()), 0.5f);
				return;
			}
			var importingEntitiesBound = new RectangularBounds(entities.Select(e => e.GetBounds()));
			var patternPaperBound = EditingSource.EditablePattern.GetBounds();
			var rect = Canvas.Bounds;

			// Areas are compared. When the import is larger, the paper bounds are inflated by the
			// ratio of diagonals: import 300x400 (diagonal 500) over paper 30x40 (diagonal 50)
			// passes 10 to InflateByFraction.
			if (importingEntitiesBound.Width*importingEntitiesBound.Height >
			    patternPaperBound.Width*patternPaperBound.Height)
			{
				// inflate patternPaper
				var importHypotenuse = System.Math.Sqrt(importingEntitiesBound.Width*importingEntitiesBound.Width + importingEntitiesBound.Height*importingEntitiesBound.Height);
				var hypotenuse = System.Math.Sqrt(patternPaperBound.Width*patternPaperBound.Width + patternPaperBound.Height*patternPaperBound.Height);
				var fraction = importHypotenuse / hypotenuse;
				Canvas.Bounds = patternPaperBound.InflateByFraction(fraction).ToRectangleF();
			}
			
			Canvas.ZoomAll();
			Canvas.Zoom(Canvas.Viewer.GetViewPoint(patternPaperBound.Center.ToVector2()), 0.5f);
			// Restoring the saved bounds means the temporary inflation affects only the zoom
			// calculation.
			Canvas.Bounds = rect;
		}

		private void CancelOperation()
		{
			this.Run<CancelImportingEntities>(null);
		}

		public void ImportWithDragging(string fileName, ReadOnlyCollection<Entity> entities)
        {
            // Returning while busy keeps a second import from replacing the state of one in
            // progress.
            if(IsBusy)
                return;

            CurrentState = new BeginImportingEntities();

            DeselectAllEntities();

            // Materialised once, so the render descriptions, the zoom and the dragging state all
            // use the same entity list.
            var centeredEntities = CenterEntities(entities).ToList().AsReadOnly();
            var renderDescriptions =
				VisualBuilder.BuildRenderDescriptions(EditingSource.ToolMap, Brushes.Tools, centeredEntities, SharpDX.Matrix3x2.Identity).ToList().AsReadOnly();
            
            ChangeZoomLevel(centeredEntities);

            Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, renderDescriptions, new BitmapGridConfiguration(0, 0, 3, 3, true), bitmapDescription =>
            {
                // This runs in the render callback, so dragging begins only once the bitmap
                // description exists.
                CurrentState = new States.DragEntitiesImporting(fileName, centeredEntities, bitmapDescription, CancelOperation);
				this.Run<Actions.DragEntitiesImporting>(null);
            });
        }
    }
}
