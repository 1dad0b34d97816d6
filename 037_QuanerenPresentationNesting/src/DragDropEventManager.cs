/*
 * Handles drag and drop of patterns onto the nesting canvas, turning dropped patterns into copies
 * in the current nest. On drag enter it screens each dragged pattern for nestability, quota and
 * material, and builds a bitmap preview of those that pass. On drag over it moves that preview
 * under the cursor, and on drop it places copies for the accepted patterns. The handlers share the
 * preview, the list of rejected patterns and the copies waiting to be selected. Handlers run only
 * after RegisterEvents(true), and CleanupDragDrop runs at the end of every drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Exceptions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting.Actions;
using Quaneren.Presentation.Nesting.Properties;
using SharpDX;
using SharpDX.Direct2D1;
using DND = Quaneren.Presentation.Core.Editors.PatternDragAndDropData;

namespace Quaneren.Presentation.Nesting
{
    /// <summary>
    /// DragDrop event manager.
    /// </summary>
    /// <seealso cref="Quaneren.Presentation.Core.Editors.InterfaceWrapper" />
    public class DragDropEventManager : InterfaceWrapper
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DragDropEventManager"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public DragDropEventManager(IEditor editor) : base(editor)
        {
        }

        #endregion Constructor

        #region Static Methods

        /// <summary>
        /// Gets the drag drop data.
        /// </summary>
        /// <param name="obj">The <see cref="IDataObject"/> instance.</param>
        /// <returns>
        /// The <see cref="DND"/> instance;
        /// otherwise <see langword="null" />.
        /// </returns>
        private static DND GetDragDropData(IDataObject obj)
            => obj.GetData(typeof(DND)) as DND;

        #endregion Static Methods

        #region Private Methods

        /// <summary>
        /// Cleanups the preview bitmap.
        /// </summary>
        private void CleanupPreview()
        {
            // The preview exists only after the BeginBitmapRendering callback has assigned it.
            // Only transformed geometries and text elements held by its descriptions are disposed
            // here; other element kinds are left alone.
            if (_bitmapDescription != null)
            {
                foreach (var d in _bitmapDescription.RenderDescriptions)
                {
                    switch (d.Element)
                    {
                        case GeometryElement geometry when geometry.Geometry is TransformedGeometry g:
                            g.Dispose();

                            break;

                        case TextElement textElement:
                            textElement.Dispose();

                            break;
                    }
                }

                // Clearing the field makes the next DragEnter build a new preview instead of
                // showing this disposed one.
                _bitmapDescription = null;
            }

            // Bitmap rendering is ended even when no preview was ever assigned.
            Canvas.EndBitmapRendering();
        }

        /// <summary>
        /// Cleanups the drag drop.
        /// </summary>
        private void CleanupDragDrop()
        {
            // Resets everything a drag builds up so the next drag starts empty. DragEnter hands
            // this method to the drag data as its CleanupAction.
            _rejectedPatterns.Clear();
            CleanupPreview();
        }

        /// <summary>
        /// Determines whether [is pattern allowed on nest] [the specified pattern].
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="project">The project.</param>
        /// <returns>
        /// <see langword="true" /> if [is pattern allowed on nest] [the specified pattern];
        /// otherwise <see langword="false" />.
        /// </returns>
        private bool IsPatternAllowedOnNest(Pattern pattern,
            PresentationProject project)
        {
            // A pattern passes when its quota is not enforced, or when its cut and nested copy
            // count, counted under the nest settings' restriction condition, is still below the
            // total quota. For example, a quota of 5 with 5 copies fails because 5 > 5 is false,
            // while 4 copies pass.
            var quotaConstraint = pattern.Constraints.Quota;
            var copyCount = project.GetCutAndNestedCopyCount(pattern,
                PresentationSettingsSource.ProjectSettings.GetChildSettings<INestSettings>().CutCopyRestrictionCondition);
            var quota = quotaConstraint.TotalQuota;

            return !quotaConstraint.Enforce || quota > copyCount;
        }

        /// <summary>
        /// Determines whether [is pattern allowed on material] [the specified pattern].
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="materialId">The material identifier.</param>
        /// <returns>
        /// <see langword="true" /> if [is pattern allowed on material] [the specified pattern];
        /// otherwise <see langword="false" />.
        /// </returns>
        private static bool IsPatternAllowedOnMaterial(Pattern pattern, string materialId)
        {
            var materialConstraint = pattern.Constraints.MaterialId;

            // A Loose constraint accepts any material. Otherwise the pattern's material id must
            // equal the current template's id exactly.
            return materialConstraint.ConstraintType == MaterialConstraintType.Loose
                || materialConstraint.MaterialId == materialId;
        }

        /// <summary>
        /// Determines whether [is pattern allowed on nest and material] [the specified pattern].
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <returns>
        /// <see langword="true" /> if [is pattern allowed on nest and material] [the specified pattern];
        /// otherwise <see langword="false" />.
        /// </returns>
        private bool IsPatternAllowedOnNestAndMaterial(Pattern pattern)
        {
            // With nesting disabled every pattern fails, so DragEnter rejects the whole drag and
            // builds no preview.
            if (!CanNestPatterns)
            {
                return false;
            }

            var project = ProjectDefinition.Project;

            // The checks short-circuit, so quota counting is skipped for patterns that are not
            // nestable.
            return pattern.IsNestable
                && IsPatternAllowedOnNest(pattern, project)
                && IsPatternAllowedOnMaterial(pattern, project.CurrentMaterialTemplate.MaterialId);
        }

        /// <summary>
        /// Gets the alignment rotation.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="alignmentLayer">The alignment layer.</param>
        /// <param name="alignmentDirection">The alignment direction.</param>
        /// <returns>The alignment angle in radians.</returns>
        private static double GetAlignmentRotation(Pattern pattern, AlignmentLayer alignmentLayer,
            AlignmentDirection alignmentDirection)
        {
            // The first alignment entity on the layer decides the angle. A pattern with none falls
            // back to its initial copy rotation.
            var alignmentEntity = pattern.GetAlignmentEntities(alignmentLayer).FirstOrDefault();

            return alignmentEntity != null
                ? AlignmentManager.GetAlignmentRotation(alignmentEntity, alignmentDirection)
                : InitialCopyRotation.GetInitialCopyRotation(pattern);
        }

        /// <summary>
        /// Gets the render descriptions.
        /// </summary>
        /// <param name="patterns">The patterns.</param>
        /// <param name="alignmentLayer">The alignment layer.</param>
        /// <param name="alignmentDirection">The alignment direction.</param>
        /// <returns>
        /// Collection of <see cref="RenderDescription"/> instances.
        /// </returns>
        private IEnumerable<RenderDescription> GetRenderDescriptions(Pattern[] patterns,
            AlignmentLayer alignmentLayer, AlignmentDirection alignmentDirection)
        {
            // The first dragged pattern is the reference point even if it is itself rejected,
            // which matches the drop offsets in Canvas_Drop. The caller must pass at least one
            // pattern.
            var referenceLocation = patterns[0].Location.ToVector2();

            foreach (var pattern in patterns)
            {
                // Rejections are recorded as a side effect of this lazy enumeration, so the list
                // fills only when the caller enumerates the result.
                if (!IsPatternAllowedOnNestAndMaterial(pattern))
                {
                    _rejectedPatterns.Add(pattern);

                    continue;
                }

                // A pattern without a visual resource is neither rejected nor previewed.
                var resource = ProjectEditor.GetVisualResource(pattern);

                if (resource != null)
                {
                    var rotation = (float) GetAlignmentRotation(pattern, alignmentLayer, alignmentDirection);
                    // The matrix rotates about the pattern's own origin, then shifts it by its
                    // offset from the reference. For example, a pattern at (10,5) with the
                    // reference at (2,1) is rotated and then translated by (8,4).
                    var transform = Matrix3x2.Rotation(rotation) * Matrix3x2
                        .Translation(pattern.Location.ToVector2() - referenceLocation);
                    // Only shareable descriptions are wrapped with the transform for the preview.
                    var items = resource.RenderDescriptions
                        .Where(d => d.IsShareable)
                        .Select(d => new RenderDescription(d, transform));

                    foreach (var item in items)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the preview grid size from the zoom. Below 1 it returns 1. Otherwise it floors
        /// the scale, makes the value odd, and clamps it to 3..25. For example, 1.5 gives 1 and
        /// then 3, 8.7 gives 8 and then 7, and 40 gives 39 and then 25.
        /// </summary>
        private int CalculateGridSize()
        {
            const int minimumGridSize = 3;
            const int maximumGridSize = 25;

            if (Canvas.Viewer.ScaleFactor < 1.0f)
            {
                return 1;
            }

            var size = (int) Math.Floor(Canvas.Viewer.ScaleFactor);

            // An even value is reduced by one, so the result is odd before clamping.
            if (Math.Abs(size % 2) <= double.Epsilon)
            {
                size--;
            }

            if (size < minimumGridSize)
            {
                size = minimumGridSize;
            }

            if (size > maximumGridSize)
            {
                size = maximumGridSize;
            }
            
            return size;
        }

        #region Canvas Event Handlers

        private void Canvas_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;

            // Re-entering after DragLeave reuses the hidden preview instead of rebuilding it.
            if (_bitmapDescription != null)
            {
                _bitmapDescription.IsVisible = true;
                Canvas.EnableContinuousRendering(true);

                return;
            }

            // When the data is missing or empty, the handler returns with Copy effects still set
            // and builds no preview.
            if (!(GetDragDropData(e.Data) is DND data) || data.Patterns.Length == 0)
            {
                return;
            }

            // The drag data can now run this manager's cleanup and knows the cursor is over the
            // view.
            data.CleanupAction = CleanupDragDrop;
            data.IsOverView = true;
            // Rejections from an earlier drag are dropped. GetRenderDescriptions refills the list
            // for this one.
            _rejectedPatterns.Clear();

            // If no pattern passes, every dragged pattern counts as rejected and the drop effect
            // becomes None.
            if (data.Patterns.FirstOrDefault(IsPatternAllowedOnNestAndMaterial) == null)
            {
                _rejectedPatterns.AddRange(data.Patterns);
                e.Effects = DragDropEffects.None;

                return;
            }

            // ToList forces the lazy enumeration, so _rejectedPatterns is complete before
            // rendering begins and before any drop reads it.
            var descriptions = GetRenderDescriptions(data.Patterns, Editor.AlignmentManager.CurrentAlignmentLayer,
                Editor.AlignmentManager.AlignmentDirection).ToList();
            var size = CalculateGridSize();

            Canvas.EnableContinuousRendering(true);
            // The preview field is set only when the callback runs. Until then, DragOver returns
            // early.
            Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, descriptions,
                new BitmapGridConfiguration(0, 0, size, size, false), d => _bitmapDescription = d);
        }

        /// <summary>
        /// The preview is hidden, not disposed, so a later DragEnter can show it again.
        /// </summary>
        private void Canvas_DragLeave(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            if (GetDragDropData(e.Data) is DND data)
            {
                data.IsOverView = false;
            }

            if (_bitmapDescription != null)
            {
                _bitmapDescription.IsVisible = false;
            }

            Canvas.EnableContinuousRendering(false);
        }

        private void Canvas_DragOver(object sender, DragEventArgs e)
        {
            if (GetDragDropData(e.Data) is DND data)
            {
                data.IsOverView = true;
            }

            // Without a preview this handler leaves the effects and the Handled flag untouched.
            if (_bitmapDescription == null)
            {
                return;
            }
            
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;

            // The cursor is mapped to canvas coordinates and then back to a view vector, which
            // becomes the preview translation.
            var viewPoint = e.GetPosition(Canvas).ToVector2();
            var canvasPoint = Canvas.Viewer.GetCanvasPoint(viewPoint);
            var vector = Canvas.Viewer.GetViewVector(canvasPoint);

            // An unchanged position skips reassigning the preview transform.
            if (vector == _lastVector)
            {
                return;
            }

            _bitmapDescription.Transform = Matrix3x2.Translation(vector);
            _lastVector = vector;
        }

        private void ShowRejectedPatterns()
        {
            // With nesting disabled no warning is shown.
            if (!CanNestPatterns)
            {
                return;
            }

            // Rejected patterns that are simply not nestable are left out of the message.
            var rejectedPatterns = _rejectedPatterns
                .Where(pattern => pattern.IsNestable)
                .ToList();

            if (rejectedPatterns.Count == 0)
            {
                return;
            }

            var project = ProjectDefinition.Project;
            var stringBuilder = new StringBuilder()
                .AppendLine(Resources.PatternsCouldNotBeNested)
                .AppendLine();

            // Each entry shows the quoted pattern name followed by one "- " line per failed check.
            // The reasons are checked again at drop time against the current project.
            foreach (var pattern in rejectedPatterns)
            {
                var isPatternAllowedOnNest = IsPatternAllowedOnNest(pattern, project);
                var isPatternAllowedOnMaterial = IsPatternAllowedOnMaterial(pattern, project.CurrentMaterialTemplate.MaterialId);
                var errorMessageBuilder = new StringBuilder();

                if (!isPatternAllowedOnNest)
                {
                    errorMessageBuilder.AppendLine("- " + Core.Properties.Resources.PatternQuotaEnforce);
                }

                if (!isPatternAllowedOnMaterial)
                {
                    errorMessageBuilder.AppendLine("- " + Core.Properties.Resources.PatternMaterialEnforce);
                }

                stringBuilder.Append("\"").Append(pattern.Name).AppendLine("\"");
                stringBuilder.AppendLine(errorMessageBuilder.ToString());
            }

            UniformMessageBox.ShowWarning(Application.Current.MainWindow, stringBuilder.ToString());
        }

        /// <summary>
        /// Moves the copy into location.
        /// </summary>
        /// <param name="copy">The copy.</param>
        /// <param name="location">The location.</param>
        /// <param name="materialBounds">The material bounds.</param>
        /// <returns>
        /// The new <see cref="Copy"/> instance.
        /// </returns>
        private static Copy MoveCopyIntoMaterialBounds(Copy copy, Point2d location, RectangularBounds materialBounds)
        {
            // KeepWithin returns the location moved just enough to keep the copy's bounds inside
            // the material. A move of at most 1e-6 keeps the original copy.
            var moveIdeal = materialBounds.KeepWithin(location, copy.GetBounds());

            return moveIdeal.DistanceTo(location) <= 1E-6
                ? copy
                : copy.WithLocation(moveIdeal);
        }

        /// <summary>
        /// Special placement applies only when more than one pattern is dropped and their combined
        /// bounds area fits in the material area left after the nest area. For example, material
        /// 100 and nest 30 leave 70, so an 80-unit group fails. Every pattern must also be
        /// unrotated, and at least one pattern placed at the drop point must fall outside the
        /// material.
        /// </summary>
        private bool IsSpecialPlacementCandidate(IReadOnlyCollection<Pattern> patterns, RectangularBounds patternBounds,
            RectangularBounds materialBounds, RectangularBounds nestBounds, DND dropData, Point2d pointOnCanvas)
        {
            if (patterns.Count <= 1 || patternBounds.Area > materialBounds.Area - nestBounds.Area)
            {
                return false;
            }

            var candidate = false;

            foreach (var pattern in patterns)
            {
                // The loop keeps checking every pattern's rotation after a candidate is found,
                // because any rotation beyond 1e-3 radians disqualifies the whole group.
                if (Math.Abs(GetAlignmentRotation(pattern, Editor.AlignmentManager.CurrentAlignmentLayer,
                        Editor.AlignmentManager.AlignmentDirection)) > 1E-3)
                {
                    return false;
                }

                if (!candidate)
                {
                    var location = pattern.Location - dropData.Patterns[0].Location + pointOnCanvas;
                    // This unrotated test copy exists only to measure bounds at the drop position.
                    var copyUnderTest = new Copy(pattern.MakePatternCopy(), location, 0, Axis.X);
                    var moveIdeal = materialBounds.KeepWithin(location, copyUnderTest.GetBounds());

                    if (moveIdeal.DistanceTo(location) > 1E-06)
                    {
                        candidate = true;
                    }
                }
            }

            return candidate;
        }

        /// <summary>
        /// Handles the ChangesCompleted event of the Editor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ChangesCompletedEventArgs"/> instance containing the event data.</param>
        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // The handler removes itself so it reacts only to the commit of this drop. Returning
            // to None re-enables drops, which Canvas_Drop requires.
            ChangesCompleted -= Editor_ChangesCompleted;
            CurrentState = new None();
            Canvas.EnableContinuousRendering(false);

            if (_copiesToSelect == null || _copiesToSelect.Count == 0)
            {
                return;
            }

            // The dropped copies are selected, then the list is cleared so they are not selected
            // again.
            SelectCopies(_copiesToSelect, SelectCopiesReport.SelectDroppedCopies(_copiesToSelect));
            _copiesToSelect.Clear();
        }

        private void Canvas_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;

            try
            {
                // A drop that arrives while changes are still committing is ignored. The finally
                // block still cleans up.
                if (!(CurrentState is None))
                {
                    return;
                }

                // The warning uses the rejections collected during DragEnter and appears before
                // the data checks.
                ShowRejectedPatterns();

                if (!(GetDragDropData(e.Data) is DND data) || data.Patterns.Length == 0)
                {
                    return;
                }

                // Only patterns that passed the DragEnter checks become copies.
                var patterns = data.Patterns.Except(_rejectedPatterns).ToReadOnly();

                if (patterns.Count == 0)
                {
                    return;
                }

                // The state stays CommittingChanges until Editor_ChangesCompleted sets it back to
                // None.
                CurrentState = new CommittingChanges();

                var patternBounds = new RectangularBounds(patterns.Select(p => p.GetPresentationBounds()));
                var nestBounds = CurrentNest.Copies.GetBounds();
                var viewPoint = e.GetPosition(Canvas).ToVector2();
                var canvasPoint = Canvas.Viewer.GetCanvasPoint(viewPoint).ToPoint2d();
                var materialBounds = GetNestBoundsWithEdgeSpacing();
                var copies = new List<Copy>();

                // Special placement requires the setting to be on, the nest to have no copies, no
                // hide perimeter, and a candidate group.
                if (PresentationSettingsSource.ProjectSettings.GetChildSettings<INestSettings>().EnableSpecialPlacement
                    && !CurrentNest.Copies.Any()
                    && CurrentNest.HidePerimeter == null
                    && IsSpecialPlacementCandidate(patterns, patternBounds, materialBounds, nestBounds,
                        data, canvasPoint))
                {
                    // x is the nest bounds' max X, unless that lies at or left of the material's
                    // min X, in which case the material's min X is used. y is the nest's min Y
                    // unless that lies below the material's min Y. All values are rounded to 3
                    // decimals, and the offset moves the group's lower-left corner to (x, y). For
                    // example, a material min X of 10 with nest max X 0 gives x = 10. A pattern
                    // min of (2,3) with y = 5 gives an offset of (8,2).
                    var x = nestBounds.Max.X <= materialBounds.Min.X
                        ? Math.Round(materialBounds.Min.X, 3)
                        : Math.Round(nestBounds.Max.X, 3);
                    var y = nestBounds.Min.Y >= materialBounds.Min.Y
                        ? Math.Round(nestBounds.Min.Y, 3)
                        : Math.Round(materialBounds.Min.Y, 3);
                    var offset = new Point2d(x - Math.Round(patternBounds.Min.X, 3),
                        y - Math.Round(patternBounds.Min.Y, 3));

                    foreach (var pattern in patterns)
                    {
                        var patternLocation = pattern.Location + offset;
                        // Special placement copies carry no rotation, which matches the
                        // requirement that the group be unrotated.
                        var nextCopy = new Copy(pattern, patternLocation);

                        copies.Add(MoveCopyIntoMaterialBounds(nextCopy, patternLocation, materialBounds));
                    }
                }
                else
                {
                    foreach (var pattern in patterns)
                    {
                        // Positions are relative to the first dragged pattern, the same reference
                        // the preview used.
                        var patternLocation = pattern.Location - data.Patterns[0].Location + canvasPoint;
                        var rotation = GetAlignmentRotation(pattern, Editor.AlignmentManager.CurrentAlignmentLayer,
                            Editor.AlignmentManager.AlignmentDirection);
                        var nextCopy = new Copy(pattern, patternLocation, rotation, Axis.X);

                        // If any perimeter point of a copy lies outside the hide perimeter, the
                        // copy is moved to that polygon's centroid. Material clamping is not
                        // applied in this branch.
                        if (CurrentNest.HidePerimeter != null)
                        {
                            if (nextCopy.GetNestingPerimeter().Points
                                .Any(p => !CurrentNest.HidePerimeter.InPolygon(p, 0, 0, false)))
                            {
                                copies.Add(nextCopy.WithLocation(CurrentNest.HidePerimeter.GetCentroid()));
                            }
                            else
                            {
                                copies.Add(nextCopy);
                            }
                        }
                        else
                        {
                            copies.Add(MoveCopyIntoMaterialBounds(nextCopy, patternLocation, materialBounds));
                        }
                    }
                }

                // A separate list is kept for selection once the commit finishes.
                _copiesToSelect = copies.ToList();
                // The handler is subscribed before AddCopies so the completion of this change is
                // caught.
                ChangesCompleted += Editor_ChangesCompleted;
                AddCopies(copies.AsReadOnly(), new DropCopiesReport(copies));
                SetFocusState(true);
            }
            finally
            {
                // Cleanup runs on every path, including early returns, so rejections and the
                // preview never carry over to the next drag.
                CleanupDragDrop();
            }
        }

        #endregion Canvas Event Handlers

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Registers the events.
        /// </summary>
        /// <param name="register">if set to <c>true</c> [register].</param>
        public void RegisterEvents(bool register)
        {
            // The _isRegistered guard makes repeated calls harmless. Without it, handlers would be
            // attached twice and run twice per event.
            if (register)
            {
                if (_isRegistered)
                {
                    return;
                }

                Canvas.DragEnter += Canvas_DragEnter;
                Canvas.DragLeave += Canvas_DragLeave;
                Canvas.DragOver += Canvas_DragOver;
                Canvas.Drop += Canvas_Drop;
                _isRegistered = true;
            }
            else
            {
                if (!_isRegistered)
                {
                    return;
                }

                Canvas.DragEnter -= Canvas_DragEnter;
                Canvas.DragLeave -= Canvas_DragLeave;
                Canvas.DragOver -= Canvas_DragOver;
                Canvas.Drop -= Canvas_Drop;
                _isRegistered = false;
            }
        }

        #endregion Public Methods

        #region Data Members

        private bool _isRegistered;
        /// <summary>
        /// Filled while DragEnter builds the preview, and read at drop for the warning and for
        /// filtering.
        /// </summary>
        private readonly List<Pattern> _rejectedPatterns = new List<Pattern>();
        /// <summary>
        /// Null until the first drop, and cleared after the dropped copies are selected.
        /// </summary>
        private List<Copy> _copiesToSelect;
        private BitmapDescription _bitmapDescription;
        private const int MinimumGridSize = 3;
        private const int MaximumGridSize = 25;
        /// <summary>
        /// Holds the last preview translation, starting at the zero vector.
        /// </summary>
        private Vector2 _lastVector;

        #endregion Data Members
    }
}
