// Stand-in for SharpDX.Direct3D9, which no registry serves: the Direct3D 9Ex objects the surface
// renderer (016 SurfaceRenderer) creates. Direct3D 9 cannot be reached from here, so creating the
// Direct3D object or a device fails with a SharpDXException, as SharpDX does on a machine without
// Direct3D; the other members exist so the renderer compiles and releases what it holds.
using System;

namespace SharpDX.Direct3D9
{
    public enum DeviceType
    {
        Hardware = 1,
        Reference = 2,
        Software = 3,
        NullReference = 4,
    }

    [Flags]
    public enum CreateFlags
    {
        None = 0,
        FpuPreserve = 0x2,
        HardwareVertexProcessing = 0x40,
    }

    public enum SwapEffect
    {
        Discard = 1,
    }

    [Flags]
    public enum PresentInterval
    {
        Default = 0,
    }

    [Flags]
    public enum Usage
    {
        None = 0,
        RenderTarget = 0x1,
    }

    public enum Format
    {
        Unknown = 0,
        A8R8G8B8 = 21,
    }

    public enum Pool
    {
        Default = 0,
    }

    public class PresentParameters
    {
        public bool Windowed { get; set; }

        public IntPtr DeviceWindowHandle { get; set; }

        public SwapEffect SwapEffect { get; set; }

        public PresentInterval PresentationInterval { get; set; }
    }

    internal static class Unavailable
    {
        public static SharpDXException Error(string what)
        {
            return new SharpDXException(SharpDX.Result.NotImplemented.Result, what + " is not available on this machine.");
        }
    }

    public class Direct3DEx : ComObject
    {
        public Direct3DEx()
        {
            throw Unavailable.Error("Direct3D 9Ex");
        }
    }

    public class DeviceEx : ComObject
    {
        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags,
                        params PresentParameters[] presentParameters)
        {
            throw Unavailable.Error("A Direct3D 9Ex device");
        }
    }

    public class Surface : ComObject
    {
        internal Surface(IntPtr nativePointer) : base(nativePointer)
        {
        }
    }

    public class Texture : ComObject
    {
        public Texture(DeviceEx device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle)
        {
            throw Unavailable.Error("A Direct3D 9 texture");
        }

        public Surface GetSurfaceLevel(int level)
        {
            return new Surface(NativePointer);
        }
    }
}
