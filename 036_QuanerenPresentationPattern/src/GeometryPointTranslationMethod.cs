using SharpDX;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Provides the calculation method to use for translating a <see cref="GeometryPoint" /> into a specified <see cref="Vector2" />.
	/// </summary>
	public delegate void GeometryPointTranslationMethod(GeometryPoint geometryPoint, Vector2 position);
}
