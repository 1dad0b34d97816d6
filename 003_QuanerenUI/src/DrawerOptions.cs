/*
 * Holds the rendering options (pen widths, entity and background colors, alpha levels, perimeter
 * style and show toggles) and persists them as XML. Each option setter stores a new value only
 * when it differs from the current one, then sets Changed, which raises DrawerOptionChanged. Color
 * properties are excluded from XML and are written instead through string shadow properties that
 * go through ColorToString and ColorFromString. SaveSettings and LoadSettings share one
 * XmlSerializer built on first use. Loading runs the same setters, so a loaded object whose values
 * differ from the defaults comes back with Changed set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Xml;

namespace Quaneren.UI
{
	[Serializable]
	public class DrawerOptions
	{
		#region Serialization

		/// <summary>
		/// Cached serializer: building an XmlSerializer for a type is costly, so it is made on
		/// first access and reused by both save and load.
		/// </summary>
		private static XmlSerializer _xs = null;
		private static XmlSerializer Serializer
		{
			get
			{
				if (_xs == null)
				{
					_xs = new XmlSerializer(typeof(DrawerOptions));
				}
				return _xs;
			}
		}

		/// <summary>
		/// Writes opts through the shared serializer, with each color appearing as the string from
		/// its Xml* shadow property.
		/// </summary>
		public static void SaveSettings(XmlWriter xw, DrawerOptions opts)
		{
			Serializer.Serialize(xw, opts);
		}

		/// <summary>
		/// The object is built with its field defaults first, then each element present runs the
		/// public setter, so elements absent from the XML keep their defaults. Malformed XML raises
		/// the serializer's exception to the caller.
		/// </summary>
		public static DrawerOptions LoadSettings(XmlReader xr)
		{
			DrawerOptions opts = null;
			opts = Serializer.Deserialize(xr) as DrawerOptions;
			return opts;
		}

		#endregion

		/// <summary>
		/// Named colors are written by name, e.g. Color.Yellow gives "Yellow". Colors built with
		/// FromArgb are not named and are written as numbers, with alpha first only when it is not
		/// 255: FromArgb(0,255,0) gives "0,255,0" and FromArgb(150,255,0,0) gives "150,255,0,0".
		/// </summary>
		internal static string ColorToString(Color c)
		{
			if (c.IsNamedColor)
				return c.Name;
			if (c.A != 255)
				return string.Format("{0},{1},{2},{3}",c.A,c.R,c.G,c.B);
			return string.Format("{0},{1},{2}",c.R,c.G,c.B);
		}

		/// <summary>
		/// Inverse of ColorToString. Exactly four parts are read as A,R,G,B. Three or more than
		/// four parts use the first three as R,G,B with alpha 255, so "128,10,20,30" gives alpha
		/// 128 and "10,20,30" gives opaque. Fewer than three parts give Transparent.
		/// </summary>
		internal static Color ColorFromString(string str)
		{
			// Trimming first keeps leading spaces from hiding the digit test. A null string throws
			// here, and an empty or all-space string throws on the index below.
			str = str.Trim();
			if (!char.IsDigit(str[0]))
				return Color.FromName(str);

			var parts = str.Split(',');
			if (parts.Length < 3)
				return Color.Transparent;
			byte a = 255, r = 0, g = 0, b = 0;
			int i = 0;
			if (parts.Length == 4)
				byte.TryParse(parts[i++], out a);
			// byte.TryParse leaves 0 on failure, so any part that is not a number in 0–255 becomes
			// 0: "10,20,300" yields blue 0, and a bad alpha part yields a fully transparent color.
			byte.TryParse(parts[i++], out r);
			byte.TryParse(parts[i++], out g);
			byte.TryParse(parts[i++], out b);
			return Color.FromArgb(a, r, g, b);
		}

		#region PenWidth
		float _fPenWidth = 1.0f;
		[Description("Width of all entity pens."),
		Category("Pen Attributes")]
		public float PenWidth
		{
			get { return _fPenWidth; }
			set
			{
				// The equality check keeps repeated assignments of the same value from raising
				// DrawerOptionChanged; every option setter below follows the same pattern.
				if (_fPenWidth != value)
				{
					_fPenWidth = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region PlotColor
		Color _colorPlot = Color.FromArgb(0, 255, 0);
		[Description("Color of plot entities."),
		Category("Colors"), XmlIgnore]
		public Color PlotColor
		{
			get { return _colorPlot; }
			set
			{
				// Color equality also compares whether a color is named, so assigning Color.Lime
				// over the default FromArgb(0,255,0) counts as a change even though the ARGB
				// values match.
				if (_colorPlot != value)
				{
					_colorPlot = value;
					Changed = true;
				}
			}
		}

		/// <summary>
		/// String form used only for XML under the element name PlotColor and hidden from property
		/// grids. Its setter goes through PlotColor, so loading a differing value sets Changed.
		/// </summary>
		[Browsable(false)]
		[XmlElement("PlotColor")]
		public string XmlPlotColor
		{
			get { return ColorToString(PlotColor); }
			set { PlotColor = ColorFromString(value); }
		}
		#endregion

		#region ReferenceColor
		Color _colorReference = Color.FromArgb(192, 192, 0);
		[Description("Color of reference entities."),
		Category("Colors"), XmlIgnore]
		public Color ReferenceColor
		{
			get { return _colorReference; }
			set
			{
				if (_colorReference != value)
				{
					_colorReference = value;
					Changed = true;
				}
			}
		}

		[XmlElement("ReferenceColor")]
		[Browsable(false)]
		public string XmlReferenceColor
		{
			get { return ColorToString(ReferenceColor); }
			set { ReferenceColor = ColorFromString(value); }
		}
		#endregion

		#region CutColor
		Color _colorCut = Color.FromArgb(255, 0, 0);
		[Description("Color of cut entities."),
		Category("Colors"), XmlIgnore]
		public Color CutColor
		{
			get { return _colorCut; }
			set
			{
				if (_colorCut != value)
				{
					_colorCut = value;
					Changed = true;
				}
			}
		}

		[Browsable(false)]
		[XmlElement("CutColor")]
		public string XmlCutColor
		{
			get { return ColorToString(CutColor); }
			set { CutColor = ColorFromString(value); }
		}

		#endregion

		#region CutColor2
		Color _colorCut2 = Color.FromArgb(192, 0, 192);
		[Description("Color of cut2 entities."),
		Category("Colors"), XmlIgnore]
		public Color Cut2Color
		{
			get { return _colorCut2; }
			set
			{
				if (_colorCut2 != value)
				{
					_colorCut2 = value;
					Changed = true;
				}
			}
		}

		[Browsable(false)]
		[XmlElement("Cut2Color")]
		public string XmlCut2Color
		{
			get { return ColorToString(Cut2Color); }
			set { Cut2Color = ColorFromString(value); }
		}

		#endregion

		#region BackgroundEntityColor
		Color _backgroundEntityColor = Color.Yellow;
		[Description("Color of background entities."),
		Category("Colors"), XmlIgnore]
		public Color BackgroundEntityColor
		{
			get { return _backgroundEntityColor; }
			set
			{
				if (_backgroundEntityColor != value)
				{
					_backgroundEntityColor = value;
					Changed = true;
				}
			}
		}

		[XmlElement("BackgroundEntityColor")]
		[Browsable(false)]
		public string XmlBackgroundEntityColor
		{
			get { return ColorToString(BackgroundEntityColor); }
			set { BackgroundEntityColor = ColorFromString(value); }
		}

		#endregion

		#region BackgorundGradient
		/// <summary>
		/// Also decides, inside the BackgroundColor setter, whether the fade-to color follows the
		/// background.
		/// </summary>
		bool _bGradientBackground = false;
		[Description("Use a gradient for the background.")]
		public bool IsGradientBackground
		{
			get { return _bGradientBackground; }
			set
			{
				if (_bGradientBackground != value)
				{
					_bGradientBackground = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region Gradient Angle
		float _fGradientAngle = 90f;
		[Description("Angle of the graident background.")]
		public float GradientBackgroundAngle
		{
			get { return _fGradientAngle; }
			set
			{
				if (_fGradientAngle != value)
				{
					_fGradientAngle = value;
					Changed = true;
				}
			}
		}

		#endregion

		#region Background Color
		Color _colorBackground = Color.Black;
		[Description("Color of the window background."),
		Category("Colors"), XmlIgnore]
		public Color BackgroundColor
		{
			get { return _colorBackground; }
			set
			{
				// The stored value keeps R, G and B but always gets alpha 255, so 100,10,20,30 is
				// stored as 255,10,20,30. That stored value is unnamed, so it is later written in
				// the three-part form.
				if (_colorBackground != value)
				{
					//always have a solid alpha [that's the way it works]
					_colorBackground = Color.FromArgb(255, value);
					// While the gradient is off, the fade-to color takes the incoming value
					// directly so both ends of the background match. While it is on, the fade-to
					// color is left alone.
					if (!_bGradientBackground)
						_colorBackgroundFadeTo = value;
					Changed = true;
				}
			}
		}

		[Browsable(false)]
		[XmlElement("BackgroundColor")]
		public string XmlBackgroundColor
		{
			get { return ColorToString(BackgroundColor); }
			set { BackgroundColor = ColorFromString(value); }
		}

		#endregion

		#region Job View Background Color
		Color _colorJobViewBackground = Color.Black;
		[Description("Color of the Job View Background."), XmlIgnore]
		[Category("Colors")]
		public Color JobViewBackgroundColor
		{
			get { return _colorJobViewBackground; }
			set
			{
				if (_colorJobViewBackground != value)
				{
					//always have a solid alpha [that's the way it works]
					_colorJobViewBackground = Color.FromArgb(255, value);
					Changed = true;
				}
			}
		}

		[Browsable(false)]
		[XmlElement("JobViewBackgroundColor")]
		public string XmlJobViewBackgroundColor
		{
			get { return ColorToString(JobViewBackgroundColor); }
			set { JobViewBackgroundColor = ColorFromString(value); }
		}

		#endregion

		#region Background Color End
		Color _colorBackgroundFadeTo = Color.Black;
		[Description("Color the window background fades into."),
		XmlIgnore]
		[Category("Colors")]
		public Color BackgroundFadeToColor
		{
			get { return _colorBackgroundFadeTo; }
			set
			{
				if (_colorBackgroundFadeTo != value)
				{
					//always have a solid alpha [that's the way it works]
					_colorBackgroundFadeTo = Color.FromArgb(255, value);
					Changed = true;
				}
			}
		}

		/// <summary>
		/// During loading, if this element is assigned after BackgroundColor, its value replaces
		/// the copy that BackgroundColor made while the gradient was off.
		/// </summary>
		[Browsable(false)]
		[XmlElement("BackgroundFadeToColor")]
		public string XmlBackgroundFadeToColor
		{
			get { return ColorToString(BackgroundFadeToColor); }
			set { BackgroundFadeToColor = ColorFromString(value); }
		}

		#endregion

		#region PerimeterPenWidth
		float _fPerimPenWidth = 2f;
		[Description("Width of the perimeter pen."),
		Category("Pen Attributes")]
		public float PerimeterPenWidth
		{
			get { return _fPerimPenWidth; }
			set
			{
				if (_fPerimPenWidth != value)
				{
					_fPerimPenWidth = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region Perimeter pen style
		DashStyle _dsPerim = DashStyle.Dash;
		[Description("Dash style the perimeter pen."),
		Category("Pen Attributes")]
		public DashStyle PerimeterDashStyle
		{
			get { return _dsPerim; }
			set
			{
				if (_dsPerim != value)
				{
					_dsPerim = value;
					Changed = true;
				}
			}
		}

		/// <summary>
		/// Starts null. The array is compared by reference, so editing elements of the current
		/// array in place does not set Changed; assigning a new array does.
		/// </summary>
		float[] _arrayPerimDashPattern;
		[Description("Pattern to use if the dash sytle is \"Custom\"."),
		Category("Pen Attributes")]
		public float[] PerimDashPattern
		{
			get { return _arrayPerimDashPattern; }
			set
			{
				if (_arrayPerimDashPattern != value)
				{
					_arrayPerimDashPattern = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region Perimeter Draw Order
		PerimDrawOrder _pdo = PerimDrawOrder.Bottom;
		[Description("Indicates when the perimeter is drawn, \"Bottom\" is before the entities, \"Top\" is after."),
		Category("Misc")]
		public PerimDrawOrder PerimeterDrawOrder
		{
			get { return _pdo; }
			set
			{
				if (_pdo != value)
				{
					_pdo = value;
					Changed = true;
				}
			}
		}

		#endregion

		#region PerimeterColor
		Color _colorPerimeter = Color.Fuchsia;
		[Description("Color of the perimeter."),
		Category("Colors"), XmlIgnore]
		public Color PerimeterColor
		{
			get { return _colorPerimeter; }
			set
			{
				if (_colorPerimeter != value)
				{
					_colorPerimeter = value;
					Changed = true;
				}
			}
		}

		[Browsable(false)]
		[XmlElement("PerimeterColor")]
		public string XmlPerimeterColor
		{
			get { return ColorToString(PerimeterColor); }
			set { PerimeterColor = ColorFromString(value); }
		}
		#endregion

		#region Show Perimeter
		bool _bShowPerimeter = true;
		[Description("Toggles the display of the perimeter."),
		Category("Show Options")]
		public bool ShowPerimeter
		{
			get { return _bShowPerimeter; }
			set
			{
				if (_bShowPerimeter != value)
				{
					_bShowPerimeter = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region Show Entity Names
		bool _bShowEntityNames = false;
		[Description("Toggles the display of the entity names."),
		Category("Show Options")]
		public bool ShowEntityNames
		{
			get { return _bShowEntityNames; }
			set
			{
				if (_bShowEntityNames != value)
				{
					_bShowEntityNames = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region Show Pattern Names
		bool _bShowPatternNames = false;
		[Description("Toggles the display of the pattern names."),
		Category("Show Options")]
		public bool ShowPatternNames
		{
			get { return _bShowPatternNames; }
			set
			{
				if (_bShowPatternNames != value)
				{
					_bShowPatternNames = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region OverrideFill
		bool _bOverrideFill = false;
		[Description("Set to override fill settings and fill with \"FillColor\"."),
		Category("Show Options")]
		public bool OverrideFill
		{
			get { return _bOverrideFill; }
			set
			{
				if (_bOverrideFill != value)
				{
					_bOverrideFill = value;
					Changed = true;
				}
			}
		}

		/// <summary>
		/// Transparent is a named color, so the default round-trips through XML as "Transparent".
		/// </summary>
		Color _colorFill = Color.Transparent;
		[Description("Color to fill patterns with when \"OverrideFill\" is set."),
		Category("Colors"), XmlIgnore]
		public Color FillColor
		{
			get { return _colorFill; }
			set
			{
				if (_colorFill != value)
				{
					_colorFill = value;
					Changed = true;
				}
			}
		}

		[XmlElement("FillColor")]
		[Browsable(false)]
		public string XmlFillColor
		{
			get { return ColorToString(FillColor); }
			set { FillColor = ColorFromString(value); }
		}
		#endregion

		#region PerimeterAlpha
		/// <summary>
		/// The byte type limits these alpha values to 0–255, with 255 being opaque.
		/// </summary>
		byte _bytePerimAlpha = 150;
		[Description("Alpha value set on the perimeter color."),
		Category("Alpha")]
		public byte PerimeterAlpha
		{
			get { return _bytePerimAlpha; }
			set
			{
				if (_bytePerimAlpha != value)
				{
					_bytePerimAlpha = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region SelectedAlpha
		byte _byteSelectedAlpha = 255;
		[Description("Alpha value set on selected entities."),
		Category("Alpha")]
		public byte SelectedAlpha
		{
			get { return _byteSelectedAlpha; }
			set
			{
				if (_byteSelectedAlpha != value)
				{
					_byteSelectedAlpha = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region DeselectedAlpha
		byte _byteDeselectedAlpha = 192;
		[Description("Alpha value set on non-selected entities."),
		Category("Alpha")]
		public byte DeselectedAlpha
		{
			get { return _byteDeselectedAlpha; }
			set
			{
				if (_byteDeselectedAlpha != value)
				{
					_byteDeselectedAlpha = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region FillAlpha

		byte _byteFillAlpha = 192;
		[Description("Alpha value set on pattern fills."),
		Category("Alpha")]
		public byte FillAlpha
		{
			get { return _byteFillAlpha; }
			set
			{
				if (_byteFillAlpha != value)
				{
					_byteFillAlpha = value;
					Changed = true;
				}
			}
		}
		#endregion

		#region Changed/DrownerOptionChanged
		bool _bChanged = false;
		[Browsable(false)]
		public bool Changed
		{
			get { return _bChanged; }
			// Assigning true raises DrawerOptionChanged every time, even when Changed is already
			// true. Assigning false only clears the flag and raises nothing.
			set
			{
				if (value)
				{
					// The event fires before _bChanged is stored, so a handler that reads Changed
					// sees the previous value.
					OnDrawerOptionChanged(EventArgs.Empty);
				}
				_bChanged = value;
			}
		}
		
		/// <summary>
		/// Clears the flag directly without going through the Changed setter.
		/// </summary>
		private void ResetChanged()
		{
			_bChanged = false;
		}

		public event EventHandler DrawerOptionChanged;
		private void OnDrawerOptionChanged(EventArgs e)
		{
			// Copying the delegate to a local before the null test means a handler removed between
			// the test and the call cannot cause a null invocation.
			EventHandler eh = DrawerOptionChanged;
			if (eh != null)
				eh(this, e);
		}
		#endregion
	}
}
