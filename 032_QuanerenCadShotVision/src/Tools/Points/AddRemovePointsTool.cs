/*
 * Perimeter-point tool. As the cursor moves, it either previews a new point on the closest pattern
 * entity or, over an existing corner or interior perimeter point, swaps that point's drawing for a
 * removal highlight. It keeps the last tracked view point so the same hit test can rerun when the
 * editor raises PerimeterChanged. A press accepts through PreviewTool. Cleanup unsubscribes and
 * gives any highlighted point its own drawing back.
 */
using System;
using System.Linq;
using System.Windows;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.Perimeter.Points;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.CadShotVision.Properties;
using Point = System.Windows.Point;

namespace Quaneren.CadShotVision.Tools.Points
{
    public sealed class AddRemovePointsTool : PreviewTool
    {
        /// <summary>
        /// Descriptions of the removal highlight now on the canvas in place of ExistingElement's
        /// own; null when none are shown.
        /// </summary>
        private RenderDescriptions _existingPointRemoveDescriptions;
        /// <summary>
        /// View-space point from the last mouse move, reused when the perimeter changes without the
        /// mouse moving.
        /// </summary>
        private Point _lastTrackedPoint;

        public AddRemovePointsTool(ICadShotEditor editor, Branch branch)
            : base(editor, branch)
        {
            SetStatusText(Resources.AddRemovePointsStatus);
            editor.PerimeterChanged += Editor_PerimeterChanged;
        }

        private void Editor_PerimeterChanged(object sender, EventArgs e)
        {
            HitTestElement();
        }

        public PerimeterPointElement NewElement { get; private set; }

        public PerimeterPointElement ExistingElement { get; private set; }

        protected override CadShotVisual CreateVisual(Point point, RenderDescriptionLoadOption loadOption)
        {
            var pattern = Pattern.Pattern;
            // The notch is found from the incoming view-space point and gives the new point's
            // location on ClosestEntity.
            var notch = NotchUtilities.GetNotchFromPoint(Editor, point, pattern, ClosestEntity);

            NewElement = new PerimeterPointElement(
                pattern.PersistentId,
                ClosestEntity.PersistentId,
                ClosestEntity.GetPosition(notch).Location,
                false,
                false
                );

            // Drawn offset by the pattern's location, the same translation the removal highlight
            // uses.
            return new PerimeterPointVisual(NewElement, Editor, SharpDX.Matrix3x2.Translation(pattern.Location.ToVector2()), true, loadOption);
        }

        protected override void HandleMouseMove(ProfileData data)
        {
            _lastTrackedPoint = Editor.InputEventManager.TrackedPoint;

            HitTestElement();
        }

        private void HitTestElement()
        {
            var point = Canvas.GetCanvasPoint(_lastTrackedPoint);

            // With no entity nearby, both previews are dropped and any highlighted point gets its
            // normal drawing back.
            if (!GetClosestEntity(point, out var closestEntity, out var entityPattern))
            {
                ClosestEntity = null;
                Pattern = null;
                CleanupVisual();
                TryRestoreExistingElementVisuals();
                return;
            }

            ClosestEntity = closestEntity;
            Pattern = entityPattern;

            // The visual hit test uses the view point, while the closest-element query below uses
            // the canvas point.
            Editor.HitTester.TestForVisuals(_lastTrackedPoint);

            var element = Editor.HitTester.GetClosestElement(point.ToPoint(), e =>
            {
                var cadEntity = e as CadShotElement;

                return cadEntity != null &&
                       (cadEntity.ElementType == ElementType.CornerPerimeterPoint || cadEntity.ElementType == ElementType.InteriorPerimeterPoint);
            });

            // When the cursor is not over an existing point, any highlight is dropped and the add
            // preview is shown instead.
            if (element == null)
            {
                TryRestoreExistingElementVisuals();
                UpdateVisual(_lastTrackedPoint);

                return;
            }

            // When the cursor is over an existing point, the add preview is removed before the
            // removal highlight is drawn.
            CleanupVisual();

            TryRestoreExistingElementVisuals();

            ExistingElement = (PerimeterPointElement)element;

            CleanupRemovalVisual();

            // First throws if no pattern key has the element's parent id.
            var pattern = Editor.Patterns.First(p => p.Key.Id == ExistingElement.ParentPatternId);

            _existingPointRemoveDescriptions = new RenderDescriptions(PerimeterPointVisual.BuildRenderDescriptions(ExistingElement, Editor.Brushes, SharpDX.Matrix3x2.Translation(pattern.Key.Pattern.Location.ToVector2()), true));

            // Swaps the element's normal descriptions for the highlight;
            // TryRestoreExistingElementVisuals performs the reverse swap.
            Canvas.ReplaceRenderDescriptions(Editor.Elements[element].RenderDescriptions, _existingPointRemoveDescriptions, false);
        }

        private void TryRestoreExistingElementVisuals()
        {
            if (ExistingElement != null)
            {
                // A perimeter change may have removed the element, in which case nothing is
                // swapped back. ExistingElement is cleared either way.
                if (Editor.Elements.ContainsKey(ExistingElement))
                {
                    Canvas.ReplaceRenderDescriptions(_existingPointRemoveDescriptions, Editor.Elements[ExistingElement].RenderDescriptions, true);
                }

                ExistingElement = null;
            }
        }

        private void CleanupRemovalVisual()
        {
            if (_existingPointRemoveDescriptions != null)
            {
                Canvas.RemoveRenderDescriptions(_existingPointRemoveDescriptions, true);
                _existingPointRemoveDescriptions = null;
            }
        }

        protected override void Accept()
        {
            base.Accept();

            // ExistingElement is cleared before any restore can run, so the accepted point's
            // normal drawing is not put back; only the highlight is removed.
            ExistingElement = null;
            CleanupRemovalVisual();
        }

        public override void Cleanup()
        {
            // Unsubscribing first stops a late PerimeterChanged from redrawing previews during
            // teardown.
            Editor.PerimeterChanged -= Editor_PerimeterChanged;
            TryRestoreExistingElementVisuals();
            CleanupRemovalVisual();
            base.Cleanup();
        }
    }
}
