using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Defines access to common geometry resources.
    /// </summary>
    public interface IGeometryCacheSource
    {
        /// <summary>
        /// Gets the cached word geometries.
        /// </summary>
        WordGeometryDictionary WordGeometryDictionary { get; }
    }
}
