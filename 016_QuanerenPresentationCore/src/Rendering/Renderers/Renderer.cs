using Quaneren.Presentation.Core.Rendering.Actions;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering.Renderers
{
    /// <summary>
    /// Base of the ways a <see cref="Rendering.Canvas"/> gets its frames on screen. The canvas
    /// creates the renderer on the UI thread; every other call comes from the render thread except
    /// <see cref="Cleanup"/>, which runs on the UI thread.
    /// </summary>
    public abstract class Renderer
    {
        protected Renderer(Canvas canvas)
        {
            Canvas = canvas;
        }

        public Canvas Canvas { get; }

        /// <summary>
        /// Null until <see cref="InitializeRenderTarget"/> has run.
        /// </summary>
        public abstract RenderTarget RenderTarget { get; }

        /// <summary>
        /// Creates the devices the render targets are made from.
        /// </summary>
        public abstract void InitializeSystem();

        /// <summary>
        /// Creates (or recreates) the render target at the size in the action.
        /// </summary>
        public abstract void InitializeRenderTarget(BindTarget action);

        /// <summary>
        /// Hands the frame just drawn to the canvas.
        /// </summary>
        public abstract void CommitRendering();

        /// <summary>
        /// Releases what <see cref="InitializeSystem"/> and <see cref="InitializeRenderTarget"/>
        /// created.
        /// </summary>
        public abstract void CleanupSystem();

        /// <summary>
        /// Detaches the renderer from the canvas image.
        /// </summary>
        public abstract void Cleanup();
    }
}
