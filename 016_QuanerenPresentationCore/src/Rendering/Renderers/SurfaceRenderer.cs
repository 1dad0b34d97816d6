/*
 * Renders Direct2D onto a Direct3D 10 texture that shares its memory with a Direct3D 9Ex texture,
 * whose surface is passed to the FrontBuffer on the canvas's dispatcher. InitializeSystem creates
 * both devices and has to run before InitializeRenderTarget. For each target size,
 * InitializeRenderTarget creates or reuses a pair of textures, rebuilds the Direct2D render target
 * and binds the Direct3D 9 surface. CommitRendering flushes Direct3D 10 and queues an update of
 * the front buffer. CleanupSystem releases textures, target and devices, while Cleanup releases
 * the front buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Actions;
using SharpDX.Direct2D1;
using PixelFormat = SharpDX.Direct2D1.PixelFormat;

namespace Quaneren.Presentation.Core.Rendering.Renderers
{
    public class SurfaceRenderer : Renderer
    {
        /// <summary>
        /// The adapter index passed when the Direct3D 9 device is created.
        /// </summary>
        private const int DefaultAdapter = 0;
        /// <summary>
        /// Once a texture cache holds more entries than MaximumTextures, it is trimmed down to
        /// MaximumTexturesToRetain.
        /// </summary>
        private const int MaximumTextures = 20;
        private const int MaximumTexturesToRetain = 2;

        private SharpDX.Direct3D9.Direct3DEx _context9;
        private SharpDX.Direct3D9.DeviceEx _device9;
        private SharpDX.Direct3D10.Device1 _device10;
        /// <summary>
        /// Created in the constructor and released only by Cleanup, so CleanupSystem and
        /// InitializeSystem can run again without recreating it.
        /// </summary>
        private readonly FrontBuffer _frontBuffer;

        private RenderTarget _renderTarget;
        public override RenderTarget RenderTarget => _renderTarget;

        /// <summary>
        /// Keyed by pixel size. Each size gets a Direct3D 9 texture opened on the shared handle of
        /// the Direct3D 10 texture of that size.
        /// </summary>
        private readonly Dictionary<SharpDX.Size2, SharpDX.Direct3D9.Texture> _texturesD9
            = new Dictionary<SharpDX.Size2, SharpDX.Direct3D9.Texture>();

        private readonly Dictionary<SharpDX.Size2, SharpDX.Direct3D10.Texture2D> _texturesD10
            = new Dictionary<SharpDX.Size2, SharpDX.Direct3D10.Texture2D>();

        public SurfaceRenderer(Canvas canvas)
            : base(canvas)
        {
            _frontBuffer = new FrontBuffer(canvas);
            _frontBuffer.Create();
        }

        /// <summary>
        /// Any creation failure is swallowed and gives null, so callers can try another feature
        /// level.
        /// </summary>
        public static SharpDX.Direct3D10.Device1 GetDevice10_0()
        {
            try
            {
                return new SharpDX.Direct3D10.Device1(SharpDX.Direct3D10.DriverType.Hardware, SharpDX.Direct3D10.DeviceCreationFlags.BgraSupport,
                    SharpDX.Direct3D10.FeatureLevel.Level_10_0);
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        public static SharpDX.Direct3D10.Device1 GetDevice10_1()
        {
            try
            {
                return new SharpDX.Direct3D10.Device1(SharpDX.Direct3D10.DriverType.Hardware, SharpDX.Direct3D10.DeviceCreationFlags.BgraSupport,
                    SharpDX.Direct3D10.FeatureLevel.Level_10_1);
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Tries level 10.1 first and then 10.0. The result is true only if a device exists and
        /// supports a listed format both as a render target and as a 2D texture. The probe device
        /// is disposed in every case.
        /// </summary>
        public static bool HasMinimumFeatureLevel()
        {
            var device = GetDevice10_1() ?? GetDevice10_0();

            try
            {
                return device != null && SupportedFormats.Any(f => IsFormatSupported(device, f));
            }
            finally
            {
                device?.Dispose();
            }
        }

        public override void InitializeSystem()
        {
            _context9 = new SharpDX.Direct3D9.Direct3DEx();
            var deviceType = SharpDX.Direct3D9.DeviceType.Hardware;
            // FpuPreserve stops Direct3D 9 from switching the FPU to single precision, which would
            // otherwise affect double arithmetic on the calling thread.
            var flags = SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing |
                        SharpDX.Direct3D9.CreateFlags.FpuPreserve;

            var presentParameters = new SharpDX.Direct3D9.PresentParameters
            {
                Windowed = true,
                DeviceWindowHandle = Imports.GetDesktopWindow(),
                SwapEffect = SharpDX.Direct3D9.SwapEffect.Discard,
                PresentationInterval = SharpDX.Direct3D9.PresentInterval.Default,
            };

            _device9 = new SharpDX.Direct3D9.DeviceEx(_context9, DefaultAdapter, deviceType, IntPtr.Zero, flags, presentParameters);
            // Level 10.1 is preferred, with 10.0 as the fallback.
            _device10 = GetDevice10_1() ?? GetDevice10_0();
        }

        private static IntPtr GetSharedHandle(SharpDX.Direct3D10.Texture2D texture)
        {
            // Gets the shared handle by querying the resource interface and obtaining the resource's shared handle
            var resource = texture.QueryInterface<SharpDX.DXGI.Resource>();
            // Only the queried DXGI interface is released here; the texture itself stays alive in
            // the cache.
            var handle = resource.SharedHandle;
            resource.Dispose();
            return handle;
        }

        /// <summary>
        /// The Shared option lets the texture give out a shared handle, and the RenderTarget bind
        /// flag lets Direct2D draw into it. It has one mip level and no multisampling.
        /// </summary>
        private static SharpDX.Direct3D10.Texture2DDescription GetTextureDescription(SharpDX.DXGI.Format format, SharpDX.Size2 size)
        {
            return new SharpDX.Direct3D10.Texture2DDescription
            {
                BindFlags = SharpDX.Direct3D10.BindFlags.RenderTarget | SharpDX.Direct3D10.BindFlags.ShaderResource,
                Format = format,
                Width = size.Width,
                Height = size.Height,
                MipLevels = 1,
                SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0),
                Usage = SharpDX.Direct3D10.ResourceUsage.Default,
                OptionFlags = SharpDX.Direct3D10.ResourceOptionFlags.Shared,
                CpuAccessFlags = SharpDX.Direct3D10.CpuAccessFlags.None,
                ArraySize = 1
            };
        }

        /// <summary>
        /// Disposes all but MaximumTexturesToRetain entries, chosen in dictionary enumeration
        /// order; for example 21 entries leave 2 after 19 are disposed. The keys are copied to a
        /// list first, because removing entries while enumerating the dictionary would throw.
        /// </summary>
        private void CleanupTexturesD10()
        {
            if (_texturesD10.Count - MaximumTexturesToRetain <= 0) return;

            foreach (var size in _texturesD10.Take(_texturesD10.Count - MaximumTexturesToRetain)
                .Select(p => p.Key).ToList())
            {
                _texturesD10[size].Dispose();
                _texturesD10.Remove(size);
            }
        }

        /// <summary>
        /// Same trimming rule as for the Direct3D 10 cache, applied to the Direct3D 9 textures.
        /// </summary>
        private void CleanupTexturesD9()
        {
            if (_texturesD9.Count - MaximumTexturesToRetain <= 0) return;

            foreach (var size in _texturesD9.Take(_texturesD9.Count - MaximumTexturesToRetain)
                .Select(p => p.Key).ToList())
            {
                _texturesD9[size].Dispose();
                _texturesD9.Remove(size);
            }
        }

        /// <summary>
        /// Only B8G8R8A8 is offered. Its byte layout matches the A8R8G8B8 format of the Direct3D 9
        /// texture that shares its memory.
        /// </summary>
        private static IEnumerable<SharpDX.DXGI.Format> SupportedFormats
        {
            get
            {
                yield return SharpDX.DXGI.Format.B8G8R8A8_UNorm;
            }
        }

        private static bool IsFormatSupported(SharpDX.Direct3D10.Device1 device, SharpDX.DXGI.Format format)
        {
            var formatSupport = device.CheckFormatSupport(format);

            return formatSupport.HasFlag(SharpDX.Direct3D10.FormatSupport.RenderTarget) &&
                   formatSupport.HasFlag(SharpDX.Direct3D10.FormatSupport.Texture2D);
        }

        /// <summary>
        /// If no listed format is supported, FirstOrDefault returns default(Format), which is DXGI
        /// Unknown.
        /// </summary>
        private static SharpDX.DXGI.Format GetSupportedFormat(SharpDX.Direct3D10.Device1 device)
        {
            return SupportedFormats.FirstOrDefault(f => IsFormatSupported(device, f));
        }

        public override void InitializeRenderTarget(BindTarget action)
        {
            // The viewport covers the whole target size.
            _device10.Rasterizer.SetViewports(new SharpDX.Viewport(0, 0, action.Size.Width, action.Size.Height, 0f, 1f));

            var selectedFormat = GetSupportedFormat(_device10);

            // Cleanup runs before the texture for action.Size is looked up or created, so it
            // cannot dispose that texture.
            if (_texturesD10.Count > MaximumTextures)
            {
                // Cleanup is triggered by a count above MaximumTextures, so it first runs when 21
                // textures are cached.
                CleanupTexturesD10();
            }

            if (!_texturesD10.ContainsKey(action.Size))
            {
                _texturesD10.Add(action.Size, new SharpDX.Direct3D10.Texture2D(_device10, GetTextureDescription(selectedFormat, action.Size)));
            }

            var dxgiSurface = _texturesD10[action.Size].QueryInterface<SharpDX.DXGI.Surface>();
            var pixelFormat = new PixelFormat(selectedFormat, SharpDX.Direct2D1.AlphaMode.Premultiplied);
            // At 96 DPI one Direct2D unit equals one pixel of the texture.
            var properties = new RenderTargetProperties(RenderTargetType.Hardware, pixelFormat, 96, 96, RenderTargetUsage.None,
                SharpDX.Direct2D1.FeatureLevel.Level_10);

            // Only the previous render target is disposed; its texture stays cached for reuse.
            _renderTarget?.Dispose();

            _renderTarget = new RenderTarget(ResourceManager.Direct2DFactory, dxgiSurface, properties);
            var handle = GetSharedHandle(_texturesD10[action.Size]);

            // A zero handle means the texture cannot be shared, so setup stops here before any
            // Direct3D 9 texture is made.
            if (handle == IntPtr.Zero) throw new NullReferenceException();

            if (_texturesD9.Count > MaximumTextures)
            {
                CleanupTexturesD9();
            }

            if (!_texturesD9.ContainsKey(action.Size))
            {
                // Passing the shared handle opens the existing Direct3D 10 memory instead of
                // allocating new memory, so both textures show the same pixels.
                _texturesD9.Add(action.Size, new SharpDX.Direct3D9.Texture(_device9, action.Size.Width, action.Size.Height, 1, SharpDX.Direct3D9.Usage.RenderTarget,
                    SharpDX.Direct3D9.Format.A8R8G8B8, SharpDX.Direct3D9.Pool.Default, ref handle));
            }

            // The surface reference is released when the method ends, after the Dispatch call has
            // returned.
            using var surface = _texturesD9[action.Size].GetSurfaceLevel(0);
            Canvas.Dispatch(_frontBuffer.BindToBackBuffer, surface.NativePointer);
        }

        public override void CommitRendering()
        {
            // Flushing sends the queued Direct3D 10 commands, so the shared texture holds the
            // frame before the front buffer reads it.
            _device10.Flush();
            Canvas.DispatchAsync(_frontBuffer.Update);
        }

        /// <summary>
        /// Textures and the render target are released before the devices that created them, and
        /// the Direct3D 9 context goes last. Fields are set to null so that a later
        /// InitializeSystem starts from a clean state.
        /// </summary>
        public override void CleanupSystem()
        {
            _texturesD10.ForEach(t => t.Value.Dispose());
            _texturesD10.Clear();

            _texturesD9.ForEach(t => t.Value.Dispose());
            _texturesD9.Clear();

            _renderTarget?.Dispose();
            _renderTarget = null;

            _device10?.Dispose();
            _device10 = null;

            _device9?.Dispose();
            _device9 = null;

            _context9?.Dispose();
            _context9 = null;
        }

        public override void Cleanup()
        {
            // Releases the front buffer created in the constructor; nothing in this class
            // recreates it afterwards.
            _frontBuffer.Release();
        }
    }
}
