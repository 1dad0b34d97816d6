/*
 * Draws a marker for a fiducial error at the error's location, chosen by its error type. Each
 * constructor first adds the render descriptions from BuildRenderDescriptions. The second
 * constructor then copies selection, visual state and visibility from an existing visual without
 * rendering. An unmapped-design error becomes a filled circle plus a dashed outline sized from the
 * editor's fiducial diameter. An unmapped-editor error becomes a small fixed circle, and mismapped
 * or unknown types throw. Hit testing is switched off, and the hit-test bounds are empty.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Vision.ImageProcessing;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.PrintedGraphics.Editor.Visuals
{
    public sealed class ErrorVisual : ElementVisual
    {
        #region Constructors

        /// <summary>
        /// Builds the descriptions before anything else so the visual has its geometry and bounds
        /// from the start.
        /// </summary>
        public ErrorVisual(ErrorElement element, IPrintedGraphicsEditor editor) : 
            base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildRenderDescriptions(editor, element.Location, element.Error));
            // Set after the descriptions are added; together with the empty bounds below, the
            // marker never takes hover or clicks.
            IsHitTestable = false;
        }

        public ErrorVisual(ErrorElement element, ElementVisual visual, IPrintedGraphicsEditor editor) : 
            base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildRenderDescriptions(editor, element.Location, element.Error));

            // It's OK to do this here because the new AddRenderDescriptions doesn't trigger an
            // editor.Canvas.Render() call
            IsSelected = visual.IsSelected;
            // DoNotRender keeps the state copy from redrawing the canvas while the visual is still
            // being set up.
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
            SetVisibility(visual.IsVisible);

            IsHitTestable = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Because this is an iterator, nothing is built and no exception is thrown until
        /// AddRenderDescriptions enumerates the sequence. Every geometry is made around the origin
        /// and moved by the same translation.
        /// </summary>
        private static IEnumerable<RenderDescription> BuildRenderDescriptions(IPrintedGraphicsEditor editor, 
            Point2d location, FiducialError error)
        {
            // The circles are centred on Point2d.Zero, so this translation puts their centre
            // exactly at the error location.
            var transform = Matrix3x2.Translation(location.ToVector2());

            switch (error.ErrorType)
            {
                case FiducialErrorType.UnMappedDesign:
                    // 8 × 0.5 makes the radius four fiducial diameters. For example, a diameter of
                    // 1.5 gives a radius of 6.
                    var bestGuessRadius = (float)(editor.Helper.FiducialDiameter * 8f * 0.5f);

                    yield return new RenderDescription(
                        new GeometryElement(
                            new TransformedGeometry(ResourceManager.Direct2DFactory,
                                CircleBuilder.Make(Point2d.Zero.ToVector2(), bestGuessRadius), transform),
                            editor.Brushes.Common[GraphicsBrush.MissedFiducialErrorBackground], 
                            BasicElementFlags.None,
                            GeometryDrawMethod.Filled)
                        )
                    {
                        ZOrder = GraphicsRenderingZOrders.Errors
                    };

                    // Same circle and radius as the fill above, drawn as a 2-unit dashed outline
                    // so the edge shows over the translucent-or-solid background brush.
                    yield return new RenderDescription(new GeometryElement(
                        new TransformedGeometry(ResourceManager.Direct2DFactory,
                            CircleBuilder.Make(Point2d.Zero.ToVector2(), bestGuessRadius), transform),
                        editor.Brushes.Common[GraphicsBrush.MissedFiducialError], BasicElementFlags.None,
                        GeometryDrawMethod.Stroked,
                        2f, GeometryStrokeWidthOptions.UseStrokeWidthFromElement,
                        new StrokeStyle(ResourceManager.Direct2DFactory,
                            new StrokeStyleProperties() { DashStyle = DashStyle.Dash })))
                    {
                        ZOrder = GraphicsRenderingZOrders.Errors
                    };
                    break;
                case FiducialErrorType.UnMappedEditor:
                    // Uses a fixed radius of 10 that does not depend on fiducial size, drawn
                    // filled and stroked with a 1-unit line.
                    yield return new RenderDescription(
                        new GeometryElement(
                            new TransformedGeometry(ResourceManager.Direct2DFactory,
                                CircleBuilder.Make(Point2d.Zero.ToVector2(), 10f), transform),
                            editor.Brushes.Common[GraphicsBrush.FalsePositiveError],
                            BasicElementFlags.None, 
                            GeometryDrawMethod.FilledAndStroked, 1f, 
                            GeometryStrokeWidthOptions.UseStrokeWidthFromElement))
                    {
                        ZOrder = GraphicsRenderingZOrders.Errors
                    };
                    break;
                case FiducialErrorType.MisMapped:
                    // A mismapped error has no marker here, so it is rejected rather than drawn.
                    throw new ArgumentOutOfRangeException(nameof(error), "Error type cannot be mismapped.");
                default:
                    throw new ArgumentOutOfRangeException(nameof(error), $"Error type not recognized: {error.ErrorType}.");
            }
        }

        #endregion

        #region Overrides

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;


        /// <summary>

        /// Brushes are taken from the editor's brush table by name, so no element has an index of its own.

        /// </summary>

        public override int GetBrushIndex<T>(T element) => -1;
        /// <summary>
        /// Empty bounds, so nothing hit-tests even if IsHitTestable were turned back on.
        /// </summary>
        public override RectangularBounds GetHitTestableBounds() => new RectangularBounds();

        #endregion
    }
}
