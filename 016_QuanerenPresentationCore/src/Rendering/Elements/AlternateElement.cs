using System;
using System.Threading;
using System.Windows;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// Represents an element that can be drawn when the normal element is either too big or too small.
    /// </summary>
    public class AlternateElement : IDisposable
    {
        private readonly object _lock = new object();

        private Matrix3x2 _transform = Matrix3x2.Identity;
        /// <summary>
        /// New instances start out marked as rendering.
        /// </summary>
        private int _isRendering = 1;

        /// <summary>
        /// Creates a new instance of the <see cref="AlternateElement"/> class.
        /// </summary>
        public AlternateElement(RenderElement element, float scaleFactorLevel, LogicComparison scaleFactorComparison = LogicComparison.LessThanOrEqual)
        {
            Element = element;
            ScaleFactorLevel = scaleFactorLevel;
            ScaleFactorComparison = scaleFactorComparison;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="AlternateElement"/> class.
        /// </summary>
        public AlternateElement(AlternateElement alternateElement, Matrix3x2 transform)
        {
            // The wrapped element is cloned with the new transform, so the copy does not share the
            // original's element.
            Element = RenderElement.CloneElement(alternateElement.Element, transform);
            ScaleFactorLevel = alternateElement.ScaleFactorLevel;
            ScaleFactorComparison = alternateElement.ScaleFactorComparison;
        }

        /// <summary>
        /// Gets the alternate element that should be rendered instead of the normal one.
        /// </summary>
        public RenderElement Element { get; }

        /// <summary>
        /// Gets the requested scale factor level at which this instance should be rendered.
        /// </summary>
        public float ScaleFactorLevel { get; }

        /// <summary>
        /// Gets the comparison type that should be used when comparing the current scale factor.
        /// </summary>
        public LogicComparison ScaleFactorComparison { get; }

        /// <summary>
        /// Checks if the provided scale factor passes the <see cref="ScaleFactorLevel"/> and the
        /// <see cref="ScaleFactorComparison"/> properties of this instance.
        /// </summary>
        /// <param name="scaleFactor">The scale factor to test.</param>
        public bool TestScaleFactor(float scaleFactor)
        {
            // ScaleFactorLevel is the threshold. For example, LessThan with level 0.5 passes at
            // 0.3 and fails at 0.5.
            switch (ScaleFactorComparison)
            {
                case LogicComparison.LessThan:
                    return scaleFactor < ScaleFactorLevel;
                case LogicComparison.LessThanOrEqual:
                    return scaleFactor <= ScaleFactorLevel;
                case LogicComparison.GreaterThan:
                    return scaleFactor > ScaleFactorLevel;
                case LogicComparison.GreaterThanOrEqual:
                    return scaleFactor >= ScaleFactorLevel;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets or sets the transformation matrix of this instance.
        /// </summary>
        public Matrix3x2 Transform
        {
            get { lock (_lock) { return _transform; } }
            set { lock (_lock) { _transform = value; } }
        }

        /// <summary>
        /// Gets or sets whether this instance is rendering an alternate element on top of another one.
        /// </summary>
        public bool IsRendering
        {
            get => _isRendering == 1;
            // Stored as an int so it can be updated with Interlocked.Exchange.
            set => Interlocked.Exchange(ref _isRendering, value ? 1 : 0);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // This instance owns the wrapped element and disposes it.
            Element.Dispose();
        }
    }
}
