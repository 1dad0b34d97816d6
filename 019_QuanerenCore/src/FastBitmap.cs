/*
 * Gives per-pixel read and write access to a GDI+ Bitmap through a managed copy of its pixel
 * bytes. The constructor locks the whole bitmap in its own pixel format and copies the locked
 * memory into a buffer. GetPixel, SetPixel and GetAlpha then work only on that buffer, decoding
 * 16-bit 555 and 565, 24-bit and 32-bit layouts. Edits reach the bitmap only when Save copies the
 * buffer back, releases the lock and writes the image. Dispose releases any remaining lock and
 * disposes the bitmap when this object created it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Quaneren.Core
{
    public sealed class FastBitmap : IDisposable
    {
        private readonly Bitmap _bitmap;
        /// <summary>
        /// Holds whole rows of Stride bytes each, row padding included, in the bitmap's native byte
        /// order.
        /// </summary>
        private readonly byte[] _buffer;
        /// <summary>
        /// Bits per pixel divided by 8, so 24bpp gives 3 and 16bpp gives 2.
        /// </summary>
        private readonly int _bytesPerPixel;
        private readonly BitmapData _data;
        /// <summary>
        /// The constructors that create their own Bitmap pass true; a bitmap passed in stays owned
        /// by the caller by default.
        /// </summary>
        private readonly bool _disposeBitmap;
        /// <summary>
        /// Lets Unlock run more than once, so Dispose after Save does not unlock twice.
        /// </summary>
        private bool _isLocked;

        public FastBitmap(string fileName, ImageLockMode lockMode = ImageLockMode.ReadWrite)
            : this(new Bitmap(fileName), disposeBitmap: true, lockMode: lockMode)
        {
        }

        public FastBitmap(int width, int height)
            : this(new Bitmap(width, height), disposeBitmap: true, lockMode: ImageLockMode.ReadWrite)
        {
        }

        public FastBitmap(int width, int height, PixelFormat format)
            : this(new Bitmap(width, height, format), disposeBitmap: true, lockMode: ImageLockMode.ReadWrite)
        {
        }

        public FastBitmap(Bitmap bitmap, bool disposeBitmap = false, ImageLockMode lockMode = ImageLockMode.ReadWrite)
        {
            _bitmap = bitmap;
            _disposeBitmap = disposeBitmap;

            // Locks in the bitmap's own format so the buffer bytes match the layouts decoded
            // below.
            _data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), lockMode, bitmap.PixelFormat);
            _bytesPerPixel = Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
            // Stride is padded to a multiple of 4 bytes, so a 10-pixel-wide 24bpp row uses 30
            // bytes of pixels but takes 32.
            _buffer = new byte[_data.Stride * bitmap.Height];
            _isLocked = true;

            Marshal.Copy(_data.Scan0, _buffer, 0, _buffer.Length);
        }

        public int Width => _bitmap.Width;

        public int Height => _bitmap.Height;

        public void Save(string fileName)
        {
            // The buffer must be copied back while the bits are still locked; after the unlock,
            // the bitmap is written.
            Marshal.Copy(_buffer, 0, _data.Scan0, _buffer.Length);
            Unlock();
            _bitmap.Save(fileName);
        }

        public void Save(Stream stream, ImageFormat format)
        {
            Marshal.Copy(_buffer, 0, _data.Scan0, _buffer.Length);
            Unlock();
            _bitmap.Save(stream, format);
        }

        public byte GetAlpha(int x, int y)
        {
            if (x < 0 || x >= _bitmap.Width)
            {
                throw new System.ArgumentOutOfRangeException(
                    nameof(x),
                    $"X pixel {x} is not in the range 0 to {_bitmap.Width - 1}");
            }

            if (y < 0 || y >= _bitmap.Height)
            {
                throw new System.ArgumentOutOfRangeException(
                    nameof(y),
                    $"Y pixel {y} is not in the range 0 to {_bitmap.Height - 1}");
            }

            // Formats without an alpha channel report fully opaque 255 without reading the buffer.
            switch (_bitmap.PixelFormat)
            {
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                case PixelFormat.Format24bppRgb:
                case PixelFormat.Format32bppRgb:
                    return 255;
                case PixelFormat.Format32bppArgb:
                    var bufferIndex = GetBufferIndex(x, y);
                    return GetAlpha32BppArgb(bufferIndex);
                default:
                    throw new System.NotSupportedException($"Pixel format {_bitmap.PixelFormat} not supported.");
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (x < 0 || x >= _bitmap.Width)
            {
                throw new System.ArgumentOutOfRangeException(
                    nameof(x),
                    $"X pixel {x} is not in the range 0 to {_bitmap.Width - 1}");
            }

            if (y < 0 || y >= _bitmap.Height)
            {
                throw new System.ArgumentOutOfRangeException(
                    nameof(y),
                    $"Y pixel {y} is not in the range 0 to {_bitmap.Height - 1}");
            }

            var bufferIndex = GetBufferIndex(x, y);

            // Other formats, such as indexed ones, are accepted by the constructor but throw here.
            switch (_bitmap.PixelFormat)
            {
                case PixelFormat.Format16bppRgb555:
                    return GetColor16BppRgb555(bufferIndex);
                case PixelFormat.Format16bppRgb565:
                    return GetColor16BppRgb565(bufferIndex);
                case PixelFormat.Format24bppRgb:
                    return GetColor24BppRgb(bufferIndex);
                case PixelFormat.Format32bppRgb:
                    return GetColor32BppRgb(bufferIndex);
                case PixelFormat.Format32bppArgb:
                    return GetColor32BppArgb(bufferIndex);
                default:
                    throw new System.NotSupportedException($"Pixel format {_bitmap.PixelFormat} not supported.");
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || x >= _bitmap.Width)
            {
                throw new System.ArgumentOutOfRangeException(nameof(x), $"X pixel {x} is not in the range 0 to {_bitmap.Width - 1}");
            }

            if (y < 0 || y >= _bitmap.Height)
            {
                throw new System.ArgumentOutOfRangeException(nameof(y), $"Y pixel {y} is not in the range 0 to {_bitmap.Height - 1}");
            }

            var bufferIndex = GetBufferIndex(x, y);

            switch (_bitmap.PixelFormat)
            {
                case PixelFormat.Format16bppRgb555:
                    SetColor16BppRgb555(bufferIndex, color);
                    break;

                case PixelFormat.Format16bppRgb565:
                    SetColor16BppRgb565(bufferIndex, color);
                    break;

                case PixelFormat.Format24bppRgb:
                    SetColor24BppRgb(bufferIndex, color);
                    break;

                case PixelFormat.Format32bppRgb:
                    SetColor32BppRgb(bufferIndex, color);
                    break;

                case PixelFormat.Format32bppArgb:
                    SetColor32BppArgb(bufferIndex, color);
                    break;

                default:
                    throw new System.NotSupportedException($"Pixel format {_bitmap.PixelFormat} not supported.");
            }
        }

        private Color GetColor16BppRgb555(int bufferIndex)
        {
            uint b0 = _buffer[bufferIndex];
            uint b1 = _buffer[bufferIndex + 1];

            // Little-endian: the first byte is the low byte. For example, bytes 0x1F, 0x7C give
            // 0x7C1F, which decodes to r=31, g=0, b=31 and then to r=248, b=248.
            int rgb = (int)((b1 << 8) | b0);

            var r = (uint)((rgb & 0x7C00) >> 10);
            var g = (uint)((rgb & 0x3E0) >> 5);
            var b = (uint)(rgb & 0x1F);

            // Scaling 5-bit values by 8 tops out at 248, not 255.
            r <<= 3;
            g <<= 3;
            b <<= 3;

            return Color.FromArgb((int)r, (int)g, (int)b);
        }

        private void SetColor16BppRgb555(int bufferIndex, Color color)
        {
            // Keeps the top 5 bits of each channel, so R=255 stores 31 and reads back as 248.
            int r = color.R >> 3, g = color.G >> 3, b = color.B >> 3;
            int rgb = (r << 10) | (g << 5) | b;

            var high = (byte)(rgb >> 8);
            var low = (byte)rgb;

            _buffer[bufferIndex] = low;
            _buffer[bufferIndex + 1] = high;
        }

        private Color GetColor16BppRgb565(int bufferIndex)
        {
            uint b0 = _buffer[bufferIndex];
            uint b1 = _buffer[bufferIndex + 1];

            int rgb = (int)((b1 << 8) | b0);

            // Green has 6 bits here, so it is scaled by 4. 0xFFFF reads back as r=248, g=252,
            // b=248.
            var r = (uint)((rgb & 0xF800) >> 11);
            var g = (uint)((rgb & 0x7E0) >> 5);
            var b = (uint)(rgb & 0x1F);

            r <<= 3;
            g <<= 2;
            b <<= 3;

            return Color.FromArgb((int)r, (int)g, (int)b);
        }

        private void SetColor16BppRgb565(int bufferIndex, Color color)
        {
            // Green keeps its top 6 bits, red and blue their top 5.
            int r = color.R >> 3, g = color.G >> 2, b = color.B >> 3;
            int rgb = (r << 11) | (g << 5) | b;

            var high = (byte)(rgb >> 8);
            var low = (byte)rgb;

            _buffer[bufferIndex] = low;
            _buffer[bufferIndex + 1] = high;
        }

        private Color GetColor24BppRgb(int bufferIndex)
        {
            // Bytes are stored in blue, green, red order.
            var b = (int)_buffer[bufferIndex];
            var g = (int)_buffer[bufferIndex + 1];
            var r = (int)_buffer[bufferIndex + 2];

            return Color.FromArgb(r, g, b);
        }

        private void SetColor24BppRgb(int bufferIndex, Color color)
        {
            _buffer[bufferIndex] = color.B;
            _buffer[bufferIndex + 1] = color.G;
            _buffer[bufferIndex + 2] = color.R;
        }

        /// <summary>
        /// The fourth byte is ignored, and the three-argument FromArgb yields alpha 255.
        /// </summary>
        private Color GetColor32BppRgb(int bufferIndex)
        {
            var b = (int)_buffer[bufferIndex];
            var g = (int)_buffer[bufferIndex + 1];
            var r = (int)_buffer[bufferIndex + 2];

            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Leaves the fourth byte of the pixel unchanged.
        /// </summary>
        private void SetColor32BppRgb(int bufferIndex, Color color)
        {
            _buffer[bufferIndex] = color.B;
            _buffer[bufferIndex + 1] = color.G;
            _buffer[bufferIndex + 2] = color.R;
        }

        /// <summary>
        /// Bytes are in blue, green, red, alpha order.
        /// </summary>
        private Color GetColor32BppArgb(int bufferIndex)
        {
            var b = (int)_buffer[bufferIndex];
            var g = (int)_buffer[bufferIndex + 1];
            var r = (int)_buffer[bufferIndex + 2];
            var a = (int)_buffer[bufferIndex + 3];

            return Color.FromArgb(a, r, g, b);
        }

        private byte GetAlpha32BppArgb(int bufferIndex)
        {
            return _buffer[bufferIndex + 3];
        }

        private void SetColor32BppArgb(int bufferIndex, Color color)
        {
            _buffer[bufferIndex] = color.B;
            _buffer[bufferIndex + 1] = color.G;
            _buffer[bufferIndex + 2] = color.R;
            _buffer[bufferIndex + 3] = color.A;
        }

        /// <summary>
        /// Row offset plus column offset. At 24bpp with a stride of 32, pixel (5, 2) starts at 2*32
        /// + 5*3 = 79.
        /// </summary>
        private int GetBufferIndex(int x, int y)
        {
            var xPos = x * _bytesPerPixel;
            var yPos = y * _data.Stride;

            return yPos + xPos;
        }

        private void Unlock()
        {
            if (_isLocked)
            {
                _bitmap.UnlockBits(_data);
                _isLocked = false;
            }
        }

        /// <summary>
        /// Unlocking before disposing keeps the bitmap's lock released even when the caller owns
        /// the bitmap.
        /// </summary>
        public void Dispose()
        {
            Unlock();

            if (_disposeBitmap)
            {
                _bitmap.Dispose();
            }
        }
    }
}
