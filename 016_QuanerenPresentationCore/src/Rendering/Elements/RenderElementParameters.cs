/*
 * Collects the drawing resources handed to render elements (render target, bitmaps, brush sets and
 * view) and answers two questions for them: which alternate element to draw at the view's current
 * scale, and whether given bounds fall inside the visible area. All values are set once in the
 * constructor and exposed read-only.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    public class RenderElementParameters
    {
        public RenderTarget RenderTarget { get; }
        public RenderTargetBitmapDictionary RenderTargetBitmaps { get; }
        public List<Brush> Brushes { get; }
        public ScalableBrushes ScalableBrushes { get; }
        public ConstantBrushes ConstantBrushes { get; }
        public View View { get; }
        public AlternateElementMode AlternateElementMode { get; }
        public bool PrintFriendlyTextElements { get; }

        /// <summary>
        /// Returns null unless the mode is Enabled; otherwise the description's alternates pick an
        /// element using the view's scale factor.
        /// </summary>
        public AlternateElement GetAlternateElement(RenderDescription renderDescription)
        {
            if (AlternateElementMode != AlternateElementMode.Enabled)
            {
                return null;
            }

            return renderDescription.AlternateElements.DetermineElement(View.ScaleFactor);
        }

        /// <summary>
        /// With culling off, every bounds counts as visible.
        /// </summary>
        public bool IsInView(RectangleF bounds, ViewClip? viewClip = null)
        {
            if (!View.IsViewCulling)
            {
                return true;
            }

            // The render target size is in pixels, so dividing by the DPI scale gives
            // device-independent units, e.g. 1920 px at scale 1.5 gives 1280.
            var width = (float)(RenderTarget.Size.Width / View.DpiScale.DpiScaleX);
            var height = (float)(RenderTarget.Size.Height / View.DpiScale.DpiScaleY);

            // Left and Top move the rectangle's origin, while Right and Bottom are taken off its
            // width and height.
            var viewRectangle = viewClip != null ?
                new RectangleF(viewClip.Value.Left, viewClip.Value.Top, width - viewClip.Value.Right, height - viewClip.Value.Bottom) :
                new RectangleF(0, 0, width, height);

            // When culling is on, RectangleF.Infinite bounds are treated as out of view rather
            // than as covering everything.
            if (bounds == RectangleF.Infinite || !View.IsInView(viewRectangle, bounds))
            {
                return false;
            }

            return true;
        }

        public RenderElementParameters(RenderTarget renderTarget, RenderTargetBitmapDictionary renderTargetBitmaps, List<Brush> brushes, ScalableBrushes scalableBrushes, ConstantBrushes constantBrushes
            , View view, AlternateElementMode alternateElementMode, bool printFriendlyTextElements)
        {
            RenderTarget = renderTarget;
            RenderTargetBitmaps = renderTargetBitmaps;
            Brushes = brushes;
            ScalableBrushes = scalableBrushes;
            ConstantBrushes = constantBrushes;
            View = view;
            AlternateElementMode = alternateElementMode;
            PrintFriendlyTextElements = printFriendlyTextElements;
        }
    }
}
