// Stand-in for SharpDX.Direct3D10, which no registry serves: the Direct3D 10.1 device and textures
// the surface renderer (016 SurfaceRenderer) draws into. Direct3D 10 cannot be reached from here,
// so creating a device or texture fails with a SharpDXException, as SharpDX does when no hardware
// device can be made; the renderer's probe then reports that the minimum feature level is missing.
using System;
using SharpDX.DXGI;

namespace SharpDX.Direct3D10
{
    public enum DriverType
    {
        Hardware = 1,
        Reference = 2,
        Null = 3,
        Software = 4,
        Warp = 5,
    }

    [Flags]
    public enum DeviceCreationFlags
    {
        None = 0,
        BgraSupport = 0x20,
    }

    public enum FeatureLevel
    {
        Level_10_0 = 0xa000,
        Level_10_1 = 0xa100,
    }

    [Flags]
    public enum BindFlags
    {
        None = 0,
        ShaderResource = 0x8,
        RenderTarget = 0x20,
    }

    public enum ResourceUsage
    {
        Default = 0,
    }

    [Flags]
    public enum ResourceOptionFlags
    {
        None = 0,
        Shared = 0x2,
        GdiCompatible = 0x20,
    }

    [Flags]
    public enum CpuAccessFlags
    {
        None = 0,
    }

    [Flags]
    public enum FormatSupport
    {
        None = 0,
        Texture2D = 0x20,
        RenderTarget = 0x4000,
    }

    public struct Texture2DDescription
    {
        public int Width;
        public int Height;
        public int MipLevels;
        public int ArraySize;
        public Format Format;
        public SampleDescription SampleDescription;
        public ResourceUsage Usage;
        public BindFlags BindFlags;
        public CpuAccessFlags CpuAccessFlags;
        public ResourceOptionFlags OptionFlags;
    }

    public class RasterizerStage
    {
        internal RasterizerStage()
        {
        }

        public void SetViewports(params Viewport[] viewports)
        {
            throw Unavailable.Error("The Direct3D 10 rasterizer");
        }
    }

    internal static class Unavailable
    {
        public static SharpDXException Error(string what)
        {
            return new SharpDXException(SharpDX.Result.NotImplemented.Result, what + " is not available on this machine.");
        }
    }

    public class Device1 : ComObject
    {
        public Device1(DriverType driverType, DeviceCreationFlags flags, FeatureLevel hardwareLevel)
        {
            throw Unavailable.Error("A Direct3D 10.1 device");
        }

        public RasterizerStage Rasterizer { get; } = new RasterizerStage();

        public FormatSupport CheckFormatSupport(Format format)
        {
            return FormatSupport.None;
        }

        public void Flush()
        {
        }
    }

    public class Texture2D : ComObject
    {
        public Texture2D(Device1 device, Texture2DDescription description)
        {
            throw Unavailable.Error("A Direct3D 10 texture");
        }
    }
}
