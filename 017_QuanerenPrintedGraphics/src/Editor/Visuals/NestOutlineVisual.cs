/*
 * Draws a nest outline as one rectangle centred on the outline's location, with Length along X and
 * Width along Y. BuildRenderDescriptions turns the centre and size into a top-left origin and
 * passes them to BuildAreaDescription. UpdateBoundsBrushes later swaps the border and background
 * brushes in place to mark an outline that is out of bounds. Both constructors add the
 * descriptions first; the second then copies selection state from a prior visual without
 * rendering.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Elements;
using SharpDX;

namespace Quaneren.PrintedGraphics.Editor.Visuals
{
    public sealed class NestOutlineVisual : ElementVisual
    {
        #region Constructors

        public NestOutlineVisual(NestOutline element, IPrintedGraphicsEditor editor) : 
            base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildRenderDescriptions(editor, element));
            IsHitTestable = false;
        }

        public NestOutlineVisual(NestOutline element, ElementVisual visual, IPrintedGraphicsEditor editor) : 
            base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildRenderDescriptions(editor, element));

            // It's OK to do this here because the new AddRenderDescriptions doesn't trigger an
            // editor.Canvas.Render() call
            IsSelected = visual.IsSelected;
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
            SetVisibility(visual.IsVisible);

            IsHitTestable = false;
        }

        #endregion

        #region Public Methods

        public static IReadOnlyCollection<RenderDescription> BuildRenderDescriptions(IPrintedGraphicsEditor editor, 
            NestOutline outline)
        {
            // Half of Width offsets Y and half of Length offsets X. For example, location (100,
            // 50) with Length 40 and Width 20 gives origin (80, 40) and a 40 × 20 rectangle.
            var width = outline.Width * 0.5f;
            var length = outline.Length * 0.5f;
            var originX = outline.Location.X - length;
            var originY = outline.Location.Y - width;

            return new[] {
                BuildAreaDescription(editor, (float)originX, (float)originY, (float)outline.Length, 
                    (float)outline.Width)
            };
        }

        /// <summary>
        /// The width and height parameters receive the outline's Length and Width respectively. The
        /// rectangle starts with the in-bounds brushes.
        /// </summary>
        private static RenderDescription BuildAreaDescription(IEditor editor, float originX, float originY, float width, 
            float height)
        {
            var ret = new RectangleElement(
                        new RectangleF(
                            originX,
                            originY,
                            width,
                            height
                        ),
                        Matrix3x2.Identity,
                        editor.Brushes.Common[GraphicsBrush.NestOutlineBorder],
                        editor.Brushes.Common[GraphicsBrush.NestOutlineBackground]
                        );

            return new RenderDescription(ret)
            {
                ZOrder = GraphicsRenderingZOrders.NestOutline
            };
        }

        #endregion

        #region Overrides

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;


        /// <summary>

        /// Brushes are taken from the editor's brush table by name, so no element has an index of its own.

        /// </summary>

        public override int GetBrushIndex<T>(T element) => -1;
        /// <summary>
        /// Empty bounds, which together with IsHitTestable false keep the outline out of hover and
        /// click handling.
        /// </summary>
        public override RectangularBounds GetHitTestableBounds() => new RectangularBounds();

        #endregion

        /// <summary>
        /// Only changes brushes on existing elements; it calls no Render itself, so the change
        /// appears on the next canvas redraw.
        /// </summary>
        public void UpdateBoundsBrushes(bool outOfBounds)
        {
            foreach (var renderDescription in RenderDescriptions)
            {
                // Only shape elements carry both a border and a background brush; any other
                // element is left alone.
                if (!(renderDescription.Element is ShapeElement shapeElement)) continue;

                if (outOfBounds)
                {
                    shapeElement.Brush = Editor.Brushes.Common[GraphicsBrush.NestOutlineOutOfBoundsBorder];
                    shapeElement.BackgroundBrush = Editor.Brushes.Common[GraphicsBrush.NestOutlineOutOfBoundsBackground];
                }
                else
                {
                    shapeElement.Brush = Editor.Brushes.Common[GraphicsBrush.NestOutlineBorder];
                    shapeElement.BackgroundBrush = Editor.Brushes.Common[GraphicsBrush.NestOutlineBackground];
                }
            }
        }
    }
}
