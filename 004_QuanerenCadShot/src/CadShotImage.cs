/*
 * Holds a photographed table image, its deskewed copy and the CalibrationData used to straighten
 * it. Instances come from GetCadShotImage or GetCadShotImageAsync, which deskew through
 * Transforms, or from LoadFromStore, which reads files and may have no deskewed copy. Setting
 * MinimumImageSize to a new value drops the deskewed image and raises Invalidated. The
 * pixels-per-inch values read the deskewed image, so they need it to be present.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

using Quaneren.CadShot.Core;
using Quaneren.Mathematics;
using System.ComponentModel;

namespace Quaneren.CadShot
{
	public class CadShotImage
    {
        BitmapSource _original;
        BitmapSource _current;
        CalibrationData _data;
        System.Windows.Size _size;

        public CalibrationData CalibrationData { get { return _data; } }
        public System.Windows.Size Size { get { return _size; } }

		internal CadShotImage(BitmapSource original, BitmapSource deskewed, CalibrationData data)
        {
            _original = original;
            _current = deskewed;
            _data = data;
            // _size starts as the original's pixel dimensions and is the same field that
            // MinimumImageSize reads and writes.
            _size = new System.Windows.Size(original.PixelWidth, original.PixelHeight);
        }

        public static CadShotImage GetCadShotImage(BitmapSource original, CalibrationData data, int sampleSize)
        {
            BitmapSource deskewed = Transforms.Deskew(original, data, sampleSize);

            return new CadShotImage(original, deskewed, data);
        }

		public static CadShotImage GetCadShotImageAsync(BitmapSource original, CalibrationData data, int sampleSize, BackgroundWorker worker, DoWorkEventArgs e)
		{
			var deskewImageData = new DeskewImageData(original, data, sampleSize);
			BitmapSource deskewed = Transforms.DeskewAsync(deskewImageData, worker, e);

			return new CadShotImage(original, deskewed, data);
		}

        public static CadShotImage LoadFromStore(string originalImagePath, string deskewedImagePath, string calibrationPath)
        {
            BitmapDecoder original, deskewed = null;

            using (FileStream stream = File.OpenRead(originalImagePath))
            {
                // OnLoad decodes the whole image while the stream is open, so the frame stays
                // usable after the using block closes the file.
                original = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }

            var data = CalibrationData.LoadCalibration(new Uri(calibrationPath));
                       
            // Without the deskewed file the image is built with a null deskewed copy; only the
            // first frame of each decoder is used.
            if (File.Exists(deskewedImagePath))
            {
                using (FileStream stream = File.OpenRead(deskewedImagePath))
                {
                    deskewed = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }

                return new CadShotImage(original.Frames[0], deskewed.Frames[0], data);
            }
            else
            {
                return new CadShotImage(original.Frames[0], null, data);
            }
        }
                
        /// <summary>
        /// Half the table size on each axis; e.g. a 48 by 36 table gives (24, 18).
        /// </summary>
        public Point2d TableCenter { get { return new Point2d(CalibrationData.TableWidth / 2.0, CalibrationData.TableHeight / 2.0); } }

        public System.Windows.Size MinimumImageSize
        {
            get { return _size; }
            set
            {
                // Only a real change invalidates, so assigning the current size raises no event.
                if (_size != value)
                {
                    _size = value;
                    Invalidate();
                }
            }
        }
                
        public BitmapSource DeskewedImage { get { return _current; } }
        public BitmapSource OriginalImage { get { return _original; } }
               
        public event EventHandler Invalidated;
        protected virtual void OnInvalidate() { if (Invalidated != null) Invalidated(this, EventArgs.Empty); }

        void Invalidate()
        {
            // Clearing _current leaves DeskewedImage null until a new image is built; subscribers
            // learn of it through Invalidated.
            if (_original != null)
                _current = null;

            OnInvalidate();
        }

        public double TableWidth { get { return _data.TableWidth; } }
        public double TableHeight { get { return _data.TableHeight; } }

        /// <summary>
        /// Deskewed pixel count divided by table size, e.g. 1920 pixels over a width of 48 gives
        /// 40; both need DeskewedImage to be non-null.
        /// </summary>
        public double PixelsPerInchX { get { return DeskewedImage.PixelWidth / TableWidth; } }
        public double PixelsPerInchY { get { return DeskewedImage.PixelHeight / TableHeight; } }

        public byte[] GetCalibrationBytes()
        {
            return CalibrationData.GetRawData();
        }
    }

	/// <summary>
	/// A mutable pair of integer coordinates with no range checks.
	/// </summary>
	public struct CalibrationPoint
	{
        public CalibrationPoint(int x, int y)
		{
			_x = x;
			_y = y;
		}

		private int _x, _y;

		public int X
		{
			get { return _x; }
			set { _x = value; }
		}

		public int Y
		{
			get { return _y; }
			set { _y = value; }
		}
	}

    /// <summary>
    /// Integer position and size, with no check that width or height is positive.
    /// </summary>
    public struct CalibrationRectangle
    {
        public CalibrationRectangle(int x, int y, int width, int height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        int _x, _y;

        public int X
        {
            get { return _x; }
            set { _x = value; }
        }

        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }

        int _width, _height;

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

    }
}
