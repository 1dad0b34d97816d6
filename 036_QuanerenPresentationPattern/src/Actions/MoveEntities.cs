/*
 * Moves the selected interactive entities by arrow key in the subclass's Direction, or all
 * interactive entities when none is selected, using one grid cell per step. A single press builds
 * translated copies and commits them through ReplaceEntities with a CommitDraggedEntitiesReport.
 * When the key auto-repeats, the first repeat renders the entities into a bitmap, and each later
 * repeat only shifts that bitmap while adding a cell to _distance. The next non-repeating key
 * event commits the accumulated distance in one step, and the ChangesCompleted handler then tears
 * the repeat mode down.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using System;
    using Action = Quaneren.Presentation.Pattern.Action;
    using System.Linq;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Rendering;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Quaneren.Presentation.Core.Rendering.Extensions;
    using GalaSoft.MvvmLight.Ioc;

    /// <summary>
    /// Provides an action, which moves all selected or all entities in a direction.
    /// </summary>
    public abstract class MoveEntities : Action
    {
        /// <summary>
        /// True from bitmap setup until ChangesCompleted fires after the commit; it switches
        /// GetDisplacementFromDirection to the accumulated distance.
        /// </summary>
        private bool _isRepeating;
        /// <summary>
        /// Grows by Delta on each repeat after the bitmap exists. For example, a press with three
        /// repeats commits one cell on key down; the first repeat only sets up the bitmap, and the
        /// next two add 2 cells to commit on release.
        /// </summary>
        private double _distance;
        /// <summary>
        /// Delivered later through OnBitmapSetupComplete, so repeats that arrive while it is still
        /// null add no distance.
        /// </summary>
        private BitmapDescription _bitmapDescription;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MoveEntities" />
        /// class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        protected MoveEntities(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// Callback from BeginBitmapRendering; repeats start accumulating distance only once this
        /// has run.
        /// </summary>
        private void OnBitmapSetupComplete(BitmapDescription bitmapDescription)
        {
            _bitmapDescription = bitmapDescription;
        }

        /// <summary>
        /// Gets the direction in which the pointer is to be moved.
        /// </summary>
        public abstract MoveDirection Direction { get; }

        /// <summary>
        /// Gets the delta, which represents the distance the pointer moves on a single
        /// keypress.
        /// </summary>
        public double Delta => Canvas?.GridProperties?.CellSize ?? 1;

        /// <summary>
        /// Returns the accumulated distance while repeating, unless forceDeltaReturn asks for a
        /// single Delta step. Positive Y is up: with a Delta of 10, Up gives (0, 10) and Down gives
        /// (0, -10).
        /// </summary>
        private Point2d GetDisplacementFromDirection(bool forceDeltaReturn = false)
        {
            if (_isRepeating && !forceDeltaReturn)
            {
                switch (Direction)
                {
                    case MoveDirection.Left:
                        return new Point2d(-_distance, 0);
                    case MoveDirection.Right:
                        return new Point2d(_distance, 0);
                    case MoveDirection.Up:
                        return new Point2d(0, _distance);
                    case MoveDirection.Down:
                        return new Point2d(0, -_distance);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            switch (Direction)
            {
                case MoveDirection.Left:
                    return new Point2d(-Delta, 0);
                case MoveDirection.Right:
                    return new Point2d(Delta, 0);
                case MoveDirection.Up:
                    return new Point2d(0, Delta);
                case MoveDirection.Down:
                    return new Point2d(0, -Delta);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Uses the same selection-or-all rule as the commit, so the bitmap shows exactly the
        /// entities that will be moved.
        /// </summary>
        private void SetupRepeating()
        {
            var entities = EntityVisuals.SelectedInteractive.Any() ? EntityVisuals.SelectedInteractive.ToReadOnly() : EntityVisuals.Interactive.ToReadOnly();

            Canvas.EnableContinuousRendering(true);
            Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground,
                                        entities.SelectMany(e => EntityVisuals[e]
                                                                .GetRenderDescriptionsWithAdditional()),
                                        BitmapGridConfiguration.Foreground3,
                                        OnBitmapSetupComplete);
            _isRepeating = true;
        }

        /// <summary>
        /// Unsubscribes itself first, so each commit's subscription fires once. After a plain
        /// press, with no repeat mode active, it does nothing more.
        /// </summary>
        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            ChangesCompleted -= Editor_ChangesCompleted;

            if (!_isRepeating)
            {
                return;
            }

            _isRepeating = false;
            // Disposes the bitmap and clears the distance so the next repeat sequence starts again
            // from zero.
            _bitmapDescription?.Dispose();
            _bitmapDescription = null;
            _distance = 0;
            Canvas.EnableContinuousRendering(false);
        }

        /// <summary>
        /// Executes this action.
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Nothing moves while the editor is busy or when there are no interactive entities.
            if (IsBusy || !EntityVisuals.Interactive.Any())
            {
                return;
            }

            if (data.EventArgs is System.Windows.Input.KeyEventArgs keyEventArgs && keyEventArgs.IsRepeat)
            {
                if (!_isRepeating)
                {
                    SetupRepeating();
                }
                else if (_bitmapDescription != null)
                {
                    _distance += Delta;
                    // The transform is absolute rather than incremental, so it takes the whole
                    // accumulated distance, converted to a view vector.
                    _bitmapDescription.Transform =
                        SharpDX.Matrix3x2.Translation(Canvas.Viewer.GetViewVector(GetDisplacementFromDirection()
                                                                                      .ToVector2()));

                    if (BackgroundPhotoEditor.HasImage)
                    {
                        // The background image is shifted one Delta per repeat as it happens, not
                        // by the accumulated distance.
                        BackgroundPhotoEditor.DisplaceImage(GetDisplacementFromDirection(true));
                    }
                }
            }
            else
            {
                // While repeating this is the accumulated distance; otherwise it is one Delta
                // step.
                var displacement = GetDisplacementFromDirection();

                var entities =
                    (EntityVisuals.SelectedInteractive.Any() ? EntityVisuals.SelectedInteractive.ToReadOnly() : EntityVisuals.Interactive.ToReadOnly())
                    .Select(e => CommitDraggedEntities.TranslateEntity(e, displacement))
                    .ToReadOnly();
                // The first callback moves the background image back by the displacement. The
                // forward callback is left out after repeats, because those repeats already moved
                // the image step by step.
                var report = new CommitDraggedEntitiesReport(entities,
                                                             displacement,
                                                             BackgroundPhotoEditor.HasImage
                                                                 ? new System.Action(() =>
                                                                 {
                                                                     BackgroundPhotoEditor.DisplaceImage(-displacement);
                                                                 })
                                                                 : null,
                                                             BackgroundPhotoEditor.HasImage && !_isRepeating
                                                                 ? new System.Action(() =>
                                                                 {
                                                                     BackgroundPhotoEditor
                                                                         .DisplaceImage(displacement);
                                                                 })
                                                                 : null);
                // The handler ends repeat mode once the replacement is complete.
                ChangesCompleted += Editor_ChangesCompleted;
                // The originals are chosen again by the same selection-or-all rule, so they match
                // the entities translated above.
                ReplaceEntities(EntityVisuals.SelectedInteractive.Any() ? EntityVisuals.SelectedInteractive.ToReadOnly() : EntityVisuals.Interactive.ToReadOnly(), entities, report, checkDuplicateIds: false, selectionState: true);
            }
        }
    }
}
