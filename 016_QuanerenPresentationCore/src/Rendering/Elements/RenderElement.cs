using System;
using System.Collections.Generic;
using System.Threading;
using SharpDX;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// Base class for all elements and render items that are drawn
    /// on the canvas.
    /// </summary>
    [PublicAPI]
    public abstract class RenderElement : IDisposable
    {
        #region Private fields
        private List<Matrix3x2> _multipleRenders;
        #endregion

        public abstract void Dispose();

        public abstract void DisposeAsReference();

        /// <summary>
        /// Bounds determines the space the element would occupy
        /// if drawn. By design, this bounds must be calculated
        /// to utilize the rendering engine. These properties
        /// must be referenced on the render thread.
        /// </summary>
        public virtual RectangleF Bounds { get; protected set; } = RectangleF.Infinite;

        protected RenderElement() { }

        protected virtual void ResetBounds()
        {
            // Only works for subclasses that do not override Bounds with their own getter.
            Bounds = RectangleF.Infinite;
        }

        private Single _opacity = 1f;

        /// <summary>
        /// Opacity of the element to render with.
        /// </summary>
        public Single Opacity
        {
            get => _opacity;
            set => Interlocked.Exchange(ref _opacity, value);
        }

        private readonly Object _multipleRendersLock = new object();

        /// <summary>
        /// The lock guards only the reference swap; the list returned is shared and not locked.
        /// </summary>
        public List<Matrix3x2> MultipleRenders
        {
            get
            {
                lock (_multipleRendersLock)
                    return _multipleRenders;
            }
            set
            {
                lock (_multipleRendersLock)
                    _multipleRenders = value;
            }
        }

        public static RenderElement CloneElement(RenderElement element, Matrix3x2 transform) =>
            element switch
            {
                null => throw new ArgumentOutOfRangeException(),
                BypassElement _ => new BypassElement(),
                GeometryElement geometryElement => new GeometryElement(geometryElement, transform),
                EllipseElement ellipseElement => new EllipseElement(ellipseElement, transform),
                RectangleElement rectangleElement => new RectangleElement(rectangleElement, transform),
                BitmapElement bitmapElement => new BitmapElement(bitmapElement, transform),
                TextElement textElement => new TextElement(textElement, transform),
                _ => throw new ArgumentOutOfRangeException()
            };
    }
}
