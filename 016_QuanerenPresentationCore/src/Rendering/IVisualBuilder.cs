/*
 * Builder contract for SharpDX Direct2D drawing. It exposes a Canvas and a Matrix3x2 transform,
 * and for each element it gives a brush index, a geometry and alternate elements.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using SharpDX.Direct2D1;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Rendering
{
    public interface IVisualBuilder
    {
        Canvas Canvas { get; }
        Matrix3x2 Transform { get; }
        int GetBrushIndex<T>(T element);
        Geometry GetGeometry<T>(T element);
        IEnumerable<AlternateElement> GetAlternateElements<T>(T element);
    }
}
