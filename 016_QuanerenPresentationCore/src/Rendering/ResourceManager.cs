/*
 * Holds one Direct2D factory, created in multithreaded mode, plus one DirectWrite factory and one
 * WIC imaging factory, all built when the type initializes and shared by all callers.
 * DisposeFactories disposes all three. The fields are readonly and are never rebuilt, so it should
 * run only after rendering has ended.
 */
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.WIC;

namespace Quaneren.Presentation.Core.Rendering {
    public static class ResourceManager
    {
        #region Render Resources

        public static readonly global::SharpDX.Direct2D1.Factory Direct2DFactory = new global::SharpDX.Direct2D1.Factory(global::SharpDX.Direct2D1.FactoryType.MultiThreaded);

        public static readonly global::SharpDX.DirectWrite.Factory DirectWriteFactory = new global::SharpDX.DirectWrite.Factory();

        public static readonly ImagingFactory ImagingFactory = new ImagingFactory();

        #endregion

        public static void DisposeFactories() {
            Direct2DFactory.Dispose();
            DirectWriteFactory.Dispose();
            ImagingFactory.Dispose();
        }
    }
}
