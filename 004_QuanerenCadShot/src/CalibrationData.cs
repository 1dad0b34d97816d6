/*
 * Holds the settings of a camera and cutting-table calibration along with a grid of circle-center
 * coordinates, and converts them to and from a fixed-order little-endian binary record and an XML
 * point list. Constructors fill an instance from defaults, from user properties, from raw bytes,
 * or from a synthetic grid sized to a bitmap. WriteCalibration and ReadRawCalData must keep the
 * same field order, with all X coordinates and then all Y coordinates following the header.
 * GetRawData caches its bytes, and only MaximizeTableBounds and a web StoreCalibration clear that
 * cache.
 */
namespace Quaneren.CadShot
{
	using Quaneren.Mathematics;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Text.RegularExpressions;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.Serialization;
	using System.Text;
	
	public class CalibrationData
	{
		/// <summary>
		/// Parallel arrays: entry i of each holds one circle center. Grids built here are
		/// row-major, so i = row * MaximumHorizontalCircles + column.
		/// </summary>
		private double[] _circleCenterHorizontalCoordinates;
		private double[] _circleCenterVerticalCoordinates;
		/// <summary>
		/// Cached result of GetRawData; null means it must be rebuilt.
		/// </summary>
		private byte[] _rawCalData;
		
		public CalibrationData()
		{
			this.PatternColor = ByteColor.Black;
			this.TableColor = ByteColor.White;
			this.Version = 10;
			// GetRawData sizes the header part of its buffer from BinarySize, and the value is
			// also written into the record itself.
			this.BinarySize = 256;
		}

		public CalibrationData(UserCalibrationProperties properties)
			: this()
        {
		    CircleRadius = properties.CalibrationCircleRadius ;
		    // Spacing is the span divided by the gaps between circles, not by the circle count: a
		    // span of 10 across 6 circles gives 2.
		    HorizontalCircleSpacing = properties.CircleSpanX/(properties.MaxCirclesX - 1);
		    VerticalCircleSpacing = properties.CircleSpanY/(properties.MaxCirclesY - 1);
		    // Stored as an integer flag because the binary record writes it as a 32-bit int.
		    BlackCircles = properties.BlackCircles ? 1 : 0;
		    MaximumHorizontalCircles = properties.MaxCirclesX;
		    MaximumVerticalCircles = properties.MaxCirclesY;
		    WatchdogTimeout = properties.WatchdogTimeout;
		    KeyClip = properties.KeyClip;
		    InvertClip = properties.InvertClip;
            ColorMode = properties.ColorMode;
            CameraHeightIsValid = properties.CameraHeightIsValid;
		    CameraHeight = properties.DistanceToLens;
		    FabricThickness = properties.MaterialThickness;
        }

		public CalibrationData(byte[] rawData)
		{
			using (BinaryReader br = new BinaryReader(new MemoryStream(rawData)))
				this.LoadCalibration(br);
		}

		public CalibrationData(int bitmapWidth, int bitmapHeight, double horizontalDpi, double verticalDpi)
			: this()
		{
			AverageHorizontalPixelsPerInch = horizontalDpi; // lens magnification assumed to be 1
			AverageVerticalPixelsPerInch = verticalDpi; // lens magnification assumed to be 1

			double margin = 1; // mm;

			// Keeps a border of two units on each side. For a 1000 x 800 bitmap the usable area is
			// 996 x 796, starting at (2,2).
			Point2d origin = new Point2d(margin * 2, margin * 2);
			double width = bitmapWidth - margin * 4;
			double height = bitmapHeight - margin * 4;

            // Below 27 units the grid cannot be laid out, so construction fails instead of
            // producing a degenerate grid.
            if (width < 27)
            {
                throw new InvalidOperationException("Horizontal image resolution is insufficient.");
            }
            if (height < 27)
            {
                throw new InvalidOperationException("Vertical image resolution is insufficient.");
            }
            int dotCount;
		    try
            {
                // If the first width is rejected, the call is retried once with one unit less. A
                // second InvalidOperationException propagates to the caller.
                dotCount = Builders.GetDotCount(width, 3, (int) horizontalDpi*10);
            }
            catch (InvalidOperationException)
            {
                dotCount = Builders.GetDotCount(width - 1, 3, (int)horizontalDpi * 10);
            }
			NumberOfCirclesX = dotCount; // measured in point centers;
			MaximumHorizontalCircles = NumberOfCirclesX;
            // Rows follow the aspect ratio and are truncated: with 40 columns and 996 x 796, 40 *
            // 0.799 = 31.97 gives 31 rows.
            NumberOfCirclesY = (int)(NumberOfCirclesX * (height / width));
            MaximumVerticalCircles = NumberOfCirclesY;

			// Pixel distance between neighbouring centers, e.g. 996/40 = 24.9 across and 796/31 ≈
			// 25.68 down.
			Point2d span = new Point2d((width) / (NumberOfCirclesX), height / (NumberOfCirclesY));
			// Pixel spacing divided by the dpi value.
			HorizontalCircleSpacing = span.X / horizontalDpi;
			VerticalCircleSpacing = span.Y / horizontalDpi;

			int count = NumberOfCirclesX * NumberOfCirclesY;
			_circleCenterHorizontalCoordinates = new double[count];
			_circleCenterVerticalCoordinates = new double[count];


			for (int i = 0; i < count; i++)
			{
				// Column is i modulo the row length and row is i divided by it. With 40 columns, i
				// = 41 maps to (1,1), which becomes (26.9, 27.68) after scaling and offsetting.
				Point2d p = new Point2d(i % (this.MaximumHorizontalCircles), i / (this.MaximumHorizontalCircles));
				p = p * span;
				p = p + origin;
				_circleCenterHorizontalCoordinates[i] = p.X;
				_circleCenterVerticalCoordinates[i] = p.Y;
			}

			TableBoundary = new CalibrationRectangle(0, 0, bitmapWidth, bitmapHeight);


			BlackCircles = 1; // dots to look for
			UseMetricUnits = 0; // metric or english	0=English; 1=metric
			TargetHeight = 0.0;
			TargetDiameter = 0;
			CameraHeight = 55.75;
			FabricThickness = 0.0; // fabric thickness	
			// ByteColor takes alpha first, as ReadColor shows, so this is opaque white for the
			// pattern and opaque black for the table, which is the reverse of the parameterless
			// defaults.
			PatternColor = new ByteColor(0xff, 0xff, 0xff, 0xff);
			TableColor = new ByteColor(0xff, 0, 0, 0);


			ColorMode = 1; // 0=color, 1=monochrome
			OutlineMode = 0; // 0=inside/outside mode, 1=outside only
			CalibrationCoordinateDataIsValid = true;
            CameraHeightIsValid = true;
			SearchForHoles = false;
			CornerPostDiameter = 0;

			MinimumHoleSize = 0.0;
			MinimumPatternSize = 0.0;
			CalibrationPinSizeHorizontal = 0.0;
			CalibrationPinSizeVertical = 0.0;
			CalibrationPinTopLeft = new CalibrationPoint(0, 0);
			CalibrationPinTopRight = new CalibrationPoint(0, 0);
			CalibrationPinBottomLeft = new CalibrationPoint(0, 0);
			CalibrationPinBottomRight = new CalibrationPoint(0, 0);


			WatchdogTimeout = 15.0;
			KeyClip = 0.5;
			InvertClip = 0.5;

			SpliceMode = 0;
		}

		CalibrationData(BinaryReader br)
		{
			this.LoadCalibration(br);
			// Closes the reader, and with it the file or web stream opened by the static
			// LoadCalibration.
			br.Close();
		}

		public int Version { get; set; }
		public uint BinarySize { get; set; }
		public double VerticalCircleSpacing { get; set; }
		public double CircleRadius { get; set; }
		public double HorizontalCircleSpacing { get; set; }
		public int MaximumHorizontalCircles { get; set; }
		public int MaximumVerticalCircles { get; set; }
		public int BlackCircles { get; set; }
		public int UseMetricUnits { get; set; }
		public double TargetHeight { get; set; }
		public double TargetDiameter { get; set; }
		public int NumberOfCirclesX { get; set; }
		public int NumberOfCirclesY { get; set; }
		public double AverageHorizontalPixelsPerInch { get; set; }
		public double AverageVerticalPixelsPerInch { get; set; }
		public double CameraHeight { get; set; }
		public double FabricThickness { get; set; }
		public ByteColor PatternColor { get; set; }
		public ByteColor TableColor { get; set; }
		public CalibrationRectangle TableBoundary { get; set; }
		public int ColorMode { get; set; }
		public int OutlineMode { get; set; }
		public int SpliceMode { get; set; }
		public double MinimumPatternSize { get; set; }
		public double MinimumHoleSize { get; set; }
		public bool SearchForHoles { get; set; }
		public bool CalibrationCoordinateDataIsValid { get; set; }
		public double WatchdogTimeout { get; set; }
		public double KeyClip { get; set; }	
		public double InvertClip { get; set; }
		public CalibrationPoint CalibrationPinTopLeft { get; set; }
		public CalibrationPoint CalibrationPinTopRight { get; set; }
		public CalibrationPoint CalibrationPinBottomLeft { get; set; }
		public CalibrationPoint CalibrationPinBottomRight { get; set; }
		public double CalibrationPinSizeHorizontal { get; set; }
		public double CalibrationPinSizeVertical { get; set; }
        public bool CameraHeightIsValid { get; set; }
		public double CornerPostDiameter { get; set; }

		public double[] GetCircleCenterHorizontalCoordinates()
		{
			// Returns the internal array itself. Changes made through it are not seen by an
			// already cached GetRawData result.
			return this._circleCenterHorizontalCoordinates;
		}

		public double[] GetCircleCenterVerticalCoordinates()
		{
			return this._circleCenterVerticalCoordinates;
		}

		public double TableWidth
		{
			// Distance from the first center to the last: 40 circles at 0.5 spacing give 19.5.
			get { return (this.NumberOfCirclesX - 1) * this.HorizontalCircleSpacing; }
		}

		public double TableHeight
		{
			get { return (this.NumberOfCirclesY - 1) * this.VerticalCircleSpacing; }
		}

		public Point2d TableCenter
		{
			get { return new Point2d(this.TableWidth / 2.0, this.TableHeight / 2.0); }
		}

		/// <summary>
		/// The bytes are built once and cached. Only MaximizeTableBounds and a web StoreCalibration
		/// clear the cache, so other property changes made after the first call are not reflected here.
		/// </summary>
		public byte[] GetRawData()
		{
		    if (_rawCalData == null)
		    {
                // Without coordinates only the header is written. Otherwise every center adds two
                // doubles (16 bytes) after the BinarySize header bytes.
                int cxy = _circleCenterHorizontalCoordinates == null ? 0 : _circleCenterHorizontalCoordinates.Length;
                byte[] calData = new byte[BinarySize + cxy * sizeof(double) * 2];
                // The MemoryStream wraps the fixed-size array and cannot grow, so a header longer
                // than BinarySize would fail. With 4-byte point coordinates, as ReadRawCalData
                // expects, the header totals exactly 256 bytes.
                using (MemoryStream ms = new MemoryStream(calData))
                using (BinaryWriter bw = new BinaryWriter(ms))
                    WriteCalibration(bw);
		        _rawCalData = calData;
		    }
		    return _rawCalData;
		}
	    private void InvalidateRawData()
		{
			_rawCalData = null;
		}

		public static CalibrationData LoadCalibration(Uri location)
		{
			BinaryReader br = null;
			// Local files are read directly. Any other URI is fetched through WebClient, and the
			// stream is passed unbuffered to the reader.
			if (location.IsFile)
				br = new BinaryReader(File.OpenRead(location.LocalPath));
			else
				br = new BinaryReader(new WebClient().OpenRead(location));

			return new CalibrationData(br);
		}

		public void StoreCalibration(Uri location)
		{
			if (location.IsFile)
			{
				// The file branch serializes the current properties directly and bypasses the
				// GetRawData cache.
				using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(location.LocalPath)))
					this.WriteCalibration(bw);
			}
			else
			{
				using (WebClient client = new WebClient())
				{
					client.Headers.Add("Content-Type", "binary/octet-stream");
					// Clears the cache first so the upload reflects the current properties rather
					// than an older snapshot.
					InvalidateRawData();
					byte[] bytes = client.UploadData(location, "PUT", GetRawData());

					// Any response body counts as a failure. Markup tags are stripped from it and
					// the remaining text becomes the IOException message.
					if (bytes.Length != 0)
					{
						String message = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
						throw new IOException(Regex.Replace(message, "<(.|\\n)*?>", string.Empty));
					}
				}
			}
		}

		public void LoadCalibrationPoints(string fileName)
		{
			XDocument doc = XDocument.Load(fileName);
			// Collects every descendant "v" element in the root's namespace and parses its "d"
			// attribute as a point. The query is lazy, so each of the two ToArray calls below
			// parses the document again.
			var centers = from n in doc.Root.Descendants(doc.Root.Name.Namespace + "v")
						  select ParsePoint(n.Attribute("d").Value);

			this._circleCenterHorizontalCoordinates = centers.Select(p => p.X).ToArray();
			this._circleCenterVerticalCoordinates = centers.Select(p => p.Y).ToArray();

            this.CalibrationCoordinateDataIsValid = true;
            CameraHeightIsValid = true; // Unknown, we'll assume true
            this.CameraHeight = 58;
		    // Averages the gaps between consecutive X values, with negative gaps from row wraps
		    // clamped to 0. The first element is compared with itself and adds a 0. For X values
		    // 10,20,30,10,20,30 the gaps are 0,10,10,0,10,10, giving an average of 6.67. An empty
		    // document makes First() throw.
		    double x = _circleCenterHorizontalCoordinates.First();
		    this.AverageHorizontalPixelsPerInch = _circleCenterHorizontalCoordinates.Select(d =>
		        {
		            double spacing = d - x;
		            if (spacing < 0)
		                spacing = 0;
		            x = d;
		            return spacing;
		        }).Average();
		    double y = _circleCenterVerticalCoordinates.First();
		    // Takes the gaps down each grid column, using the traversal order of SelectColumns. It
		    // relies on MaximumHorizontalCircles already being set to the row length; a value of
		    // zero makes the divisions here and below fail.
		    this.AverageVerticalPixelsPerInch = SelectColumns(_circleCenterVerticalCoordinates,MaximumHorizontalCircles, d =>
                    {
		                double spacing = d - y;
		                if (spacing < 0)
		                    spacing = 0;
		                y = d;
		                return spacing;
                    }).Average();

			this.NumberOfCirclesX = this.MaximumHorizontalCircles;
			// Integer division, so any trailing partial row is not counted in NumberOfCirclesY,
			// although its points stay in the arrays.
			this.NumberOfCirclesY = this._circleCenterHorizontalCoordinates.Length / this.MaximumHorizontalCircles;

			int minX = (int)this._circleCenterHorizontalCoordinates.Min();
			int minY = (int)this._circleCenterVerticalCoordinates.Min();
            // Bounding box of all centers, truncated to integers.
            this.TableBoundary = new CalibrationRectangle(
				minX,
				minY,
				(int)this._circleCenterHorizontalCoordinates.Max() - minX,
				(int)this._circleCenterVerticalCoordinates.Max() - minY);

		    this.CornerPostDiameter = 0.25;
			this.CalibrationPinSizeHorizontal = this.HorizontalCircleSpacing * this.MaximumHorizontalCircles;
			this.CalibrationPinSizeVertical = this.VerticalCircleSpacing * this.MaximumVerticalCircles;

			// The four pins are placed on the corners of the bounding box just computed.
			this.CalibrationPinTopLeft = new CalibrationPoint(TableBoundary.X, TableBoundary.Y);
			this.CalibrationPinTopRight = new CalibrationPoint(TableBoundary.X + TableBoundary.Width, TableBoundary.Y);
			this.CalibrationPinBottomLeft = new CalibrationPoint(TableBoundary.X, TableBoundary.Y + TableBoundary.Height);
			this.CalibrationPinBottomRight = new CalibrationPoint(TableBoundary.X + TableBoundary.Width, TableBoundary.Y + TableBoundary.Height);
		}

		public void WriteCalibrationPoints(string fileName)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.IndentChars = "\t";
			settings.Indent = true;
			using (XmlWriter xw = XmlWriter.Create(fileName, settings))
				this.WriteCalibrationPoints(xw);
		}

		void WriteCalibrationPoints(XmlWriter xw)
		{
			XNamespace ns = (XNamespace)"http://quaneren.biz/psxml";

			// Pairs X[i] with Y[i] and stops at the end of the shorter array. The invariant
			// culture keeps the decimal point as '.' so that the comma separates the two values
			// unambiguously.
			var points = Pairwise(this._circleCenterHorizontalCoordinates, this._circleCenterVerticalCoordinates)
				.Select(p => new XElement(ns + "point",
					new XElement(ns + "v",
						new XAttribute("d", string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.Key, p.Value)))));

			var pattern = new XElement(ns + "pattern");
			var pdef = new XElement(ns + "st");
			pdef.Add(new XAttribute("d", "Pattern"));
			pdef.Add(new XAttribute("n", "cals"));
			pattern.Add(pdef);
			pattern.Add(points);

			// Produces a project element containing a pattern element, which holds an "st" header
			// followed by one point/v element per center. This is the shape LoadCalibrationPoints
			// searches for.
			var doc = new XElement(ns + "project", pattern);
			doc.Add(new XAttribute("version", "1.0"));
			doc.WriteTo(xw);
		}

		void WriteCalibration(BinaryWriter bw)
		{
			// The field order and types must match ReadRawCalData exactly, because the record has
			// no tags and any mismatch shifts every later field.
			bw.Write(this.Version);
			bw.Write(this.BinarySize);
			bw.Write(this.VerticalCircleSpacing);
			bw.Write(this.CircleRadius);

			bw.Write(this.HorizontalCircleSpacing);
			bw.Write(this.MaximumHorizontalCircles);
			bw.Write(this.MaximumVerticalCircles);
			bw.Write(this.BlackCircles);

			bw.Write(this.UseMetricUnits); // metric or english	0=English; 1=metric
			bw.Write(this.TargetHeight);
			bw.Write(this.TargetDiameter);
			bw.Write(this.NumberOfCirclesX);

			bw.Write(this.NumberOfCirclesY);
			bw.Write(this.AverageHorizontalPixelsPerInch);
			bw.Write(this.AverageVerticalPixelsPerInch);
			bw.Write(CameraHeight);

			bw.Write(FabricThickness);

			WriteColor(bw, this.PatternColor);
			WriteColor(bw, this.TableColor);
			CalibrationRectangle boundary = this.TableBoundary;
			// The boundary is stored as bottom-left (X, Y+H) and then top-right (X+W, Y). For a
			// rectangle (10,20,100,50) the values written are 10,70,110,20, which ReadRawCalData
			// reads back as X1, Y2, X2, Y1 to rebuild the same rectangle.
			WritePoint(bw, new CalibrationPoint(boundary.X, this.TableBoundary.Y + this.TableBoundary.Height));
			WritePoint(bw, new CalibrationPoint(boundary.X + this.TableBoundary.Width, this.TableBoundary.Y));

			bw.Write(this.ColorMode); // 0=color, 1=monochrome
			bw.Write(this.OutlineMode); // 0=inside/outside mode, 1=outside only
			bw.Write(SpliceMode);
			// Four bytes of padding, skipped on read.
			bw.Write((uint) 0); // reserved
			bw.Write(MinimumPatternSize);
			
			bw.Write(MinimumHoleSize);
			bw.Write((uint)(this.SearchForHoles ? 1 : 0)); // search for holes
			bw.Write((uint)(this.CalibrationCoordinateDataIsValid ? 1 : 0)); // calib data valid
			bw.Write(this.WatchdogTimeout);

			bw.Write(this.KeyClip); // color threshold key clip		0 - 1.0
			bw.Write(this.InvertClip); // color threshold key clip (when inverted)	0-1.0

			WritePoint(bw, this.CalibrationPinTopLeft);
			WritePoint(bw, this.CalibrationPinTopRight);
			WritePoint(bw, this.CalibrationPinBottomLeft);
			WritePoint(bw, this.CalibrationPinBottomRight);

			bw.Write(this.CalibrationPinSizeHorizontal);
			bw.Write(this.CalibrationPinSizeVertical);
			bw.Write((uint)(CameraHeightIsValid ? 1 : 0));
            // Written as zero and skipped on read.
            bw.Write((uint)0); // nPixelRatio
            bw.Write(this.CornerPostDiameter);
			// For the record to round-trip, each array must hold exactly NumberOfCirclesX *
			// NumberOfCirclesY values, since that product is the count the reader expects.
			if (_circleCenterHorizontalCoordinates == null || _circleCenterVerticalCoordinates == null)
				return;

			for (int i = 0; i < _circleCenterHorizontalCoordinates.Length; i++)
				bw.Write(_circleCenterHorizontalCoordinates[i]);

			for (int i = 0; i < _circleCenterVerticalCoordinates.Length; i++)
				bw.Write(_circleCenterVerticalCoordinates[i]);
		}

		void LoadCalibration(BinaryReader br)
		{
			// These two leading fields are read here rather than in ReadRawCalData, which
			// continues at the third field.
			this.Version = br.ReadInt32();
			this.BinarySize = br.ReadUInt32();
			ReadRawCalData(br);
		}

	    private void ReadRawCalData(BinaryReader br)
	    {
	        this.VerticalCircleSpacing = br.ReadDouble();
	        this.CircleRadius = br.ReadDouble();
	        this.HorizontalCircleSpacing = br.ReadDouble();
	        this.MaximumHorizontalCircles = br.ReadInt32();
	        this.MaximumVerticalCircles = br.ReadInt32();
	        this.BlackCircles = br.ReadInt32();
	        this.UseMetricUnits = br.ReadInt32();
	        this.TargetHeight = br.ReadDouble();

	        this.TargetDiameter = br.ReadDouble();
	        this.NumberOfCirclesX = br.ReadInt32();
	        this.NumberOfCirclesY = br.ReadInt32();
	        this.AverageHorizontalPixelsPerInch = br.ReadDouble();
	        this.AverageVerticalPixelsPerInch = br.ReadDouble();
	        this.CameraHeight = br.ReadDouble();
	        this.FabricThickness = br.ReadDouble();
	        this.PatternColor = ReadColor(br);
	        this.TableColor = ReadColor(br);

	        int boundaryX1 = br.ReadInt32();
	        int boundaryY2 = br.ReadInt32();
	        int boundaryX2 = br.ReadInt32();
	        int boundaryY1 = br.ReadInt32();
	        // Converts the two stored corners back into origin plus size.
	        TableBoundary = new CalibrationRectangle(boundaryX1, boundaryY1, boundaryX2 - boundaryX1, boundaryY2 - boundaryY1);

	        this.ColorMode = br.ReadInt32();
	        this.OutlineMode = br.ReadInt32();
	        SpliceMode = br.ReadInt32();
	        br.ReadBytes(4); // reserved
	        MinimumPatternSize = br.ReadDouble();
	        MinimumHoleSize = br.ReadDouble();

	        SearchForHoles = br.ReadInt32() != 0;
	        CalibrationCoordinateDataIsValid = br.ReadInt32() != 0;
	        WatchdogTimeout = br.ReadDouble();
	        KeyClip = br.ReadDouble();
	        InvertClip = br.ReadDouble();

	        CalibrationPinTopLeft = new CalibrationPoint(br.ReadInt32(), br.ReadInt32());
	        CalibrationPinTopRight = new CalibrationPoint(br.ReadInt32(), br.ReadInt32());
	        CalibrationPinBottomLeft = new CalibrationPoint(br.ReadInt32(), br.ReadInt32());
	        CalibrationPinBottomRight = new CalibrationPoint(br.ReadInt32(), br.ReadInt32());

	        CalibrationPinSizeHorizontal = br.ReadDouble();
	        CalibrationPinSizeVertical = br.ReadDouble();
	        CameraHeightIsValid = br.ReadInt32() != 0;
	        br.ReadBytes(4);
	        CornerPostDiameter = br.ReadDouble();

	        // Rejects negative counts. The product is taken in long so that, for example, 50000 x
	        // 50000 = 2.5e9 is caught as too large instead of wrapping to a bogus int.
	        if (this.NumberOfCirclesX < 0 || this.NumberOfCirclesY < 0)
	            throw new InvalidDataException();
	        long cxy = (long)this.NumberOfCirclesX * this.NumberOfCirclesY;
	        if (cxy > int.MaxValue)
	            throw new InvalidDataException();
	        this._circleCenterHorizontalCoordinates = ReadDoubles(br, (int)cxy);
	        this._circleCenterVerticalCoordinates = ReadDoubles(br, (int)cxy);
	    }

	    private static double[] ReadDoubles(BinaryReader br, int count)
	    {
	        Stream s = br.BaseStream;
	        // On seekable streams a count that needs more bytes than remain is rejected up front;
	        // 1000 values need 8000 bytes. Non-seekable web streams are read until ReadDouble runs
	        // out.
	        if (s.CanSeek && s.Length - s.Position < (long)count * sizeof(double))
	            throw new EndOfStreamException();
	        List<double> values = new List<double>();
	        for (int i = 0; i < count; i++)
	            values.Add(br.ReadDouble());
	        return values.ToArray();
	    }

	    static ByteColor ReadColor(BinaryReader br)
		{
			byte r = br.ReadByte();
			byte g = br.ReadByte();
			byte b = br.ReadByte();
			byte a = br.ReadByte();
			// The stored alpha byte is read to keep the stream aligned, then replaced so that
			// loaded colors are always opaque.
			a = 0xff;
			return new ByteColor(a, r, g, b);
		}

		static void WriteColor(BinaryWriter bw, ByteColor c)
		{
			bw.Write(c.Red);
			bw.Write(c.Green);
			bw.Write(c.Blue);
			// Alpha is always stored as zero; ReadColor ignores it.
			bw.Write((byte)0); // alpha
		}

		static void WritePoint(BinaryWriter bw, CalibrationPoint pt)
		{
			bw.Write(pt.X);
			bw.Write(pt.Y);
		}

		static IEnumerable<KeyValuePair<T, U>> Pairwise<T, U>(IEnumerable<T> keys, IEnumerable<U> values)
		{
			// Yields pairs until either sequence ends, so extra items in the longer sequence are
			// dropped.
			IEnumerator<T> iK = keys.GetEnumerator();
			IEnumerator<U> iV = values.GetEnumerator();
			while (iK.MoveNext() && iV.MoveNext())
				yield return new KeyValuePair<T, U>(iK.Current, iV.Current);
		}

		static Point2d ParsePoint(string str)
		{
			Point2d result;
			if (Point2d.TryParse(str, out result))
				return result;

			// Point text that cannot be parsed makes the whole load fail.
			throw new InvalidDataException();
		}

		/// <summary>
		/// Visits a row-major array column by column. nRows is the row length and must be greater
		/// than 0. For a length of 3 and 6 values, the index order is 0,3,1,4,2,5. The selector is
		/// applied in this order, and the stateful lambdas above depend on that.
		/// </summary>
		IEnumerable<double> SelectColumns(double[] values, int nRows, Func<double, double> selector)
		{
			int nCols = values.Length/nRows;
			int iCol = 0;
			int iRow = 0;

			for (int i = 0; i < values.Length; i++)
			{
				if (iCol == nCols)
				{
					iCol = 0;
					iRow++;
				}
				yield return selector(values[iCol*nRows + iRow]);
				iCol++;
			}
		}

	    public void MaximizeTableBounds()
	    {
            // With no centers there is no box to compute, so the boundary and cache are left
            // unchanged.
            if (_circleCenterHorizontalCoordinates.Length == 0 || _circleCenterVerticalCoordinates.Length == 0)
            {
                return;
            }
			int minX = (int)this._circleCenterHorizontalCoordinates.Min();
			int minY = (int)this._circleCenterVerticalCoordinates.Min();
	        // Sets the boundary to the centers' bounding box but leaves the calibration pins where
	        // they were, unlike LoadCalibrationPoints.
	        TableBoundary = new CalibrationRectangle(
                minX,
                minY,
                (int)this._circleCenterHorizontalCoordinates.Max() - minX,
                (int)this._circleCenterVerticalCoordinates.Max() - minY);
            // Clears the cache so the next GetRawData call writes the new boundary.
            InvalidateRawData();
	    }

	}
}
