/*
 * Holds a single shared object whose reference identity serves as a key.
 */
namespace Quaneren.Presentation.Core.Editors
{
    public static class GeometryBuilderKeys
    {
        #region Fields
        public readonly static object Fiducial = new object();
        #endregion
    }
}
