/*
 * Holds the Gerber import and export settings: length units, per-tool X/Y offsets, which tools to
 * include, whether to show the import dialog and whether notches are cut inline. Each persisted
 * setting has a static AtomicElement that pairs its backing field's name with a default value and
 * a version-1 XML reader and builder. Properties write through the base class Set, and the X/Y
 * properties rebuild the whole offset point. OffsetForTool maps a process type to one of the three
 * offsets. IsAudacesFormat switches the title, drill label, offset visibility and offset values.
 */
using System;
using Quaneren.Conversion.Properties;
using Quaneren.Conversion.ExportNest;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.Gbr
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class GerberOptions : SettingsBase, IExportNestFileSettings
	{
		/// <summary>
		/// The tool and dialog flags start from the static defaults below. The constructor then
		/// sets the units, the offsets and three of the tool flags again.
		/// </summary>
		private GerberLengthUnits _lengthUnits;
		private Point2d _markOffset;
		private Point2d _cutOffset;
		private Point2d _drillOffset;
		private bool _includeMarkTool = IncludeMarkToolDefault;
		private bool _includeCutTool = IncludeCutToolDefault;
		private bool _includeDrillTool = IncludeDrillToolDefault;
		private bool _includeAuxiliaryDrillTool = IncludeAuxiliaryDrillToolDefault;
		private bool _showImportOptionsDialog = ShowImportOptionsDialogDefault;
		private bool _cutNotchesInline = CutNotchesInlineDefault;

		/// <summary>
		/// Each element names its backing field as text and gives a default value. It also lists
		/// one version-1 entry that ties an XML constant to a reader and a builder. The
		/// InchHundredths default matches the constructor.
		/// </summary>
		public static readonly AtomicElement<GerberLengthUnits> LengthUnitsElement =
			new AtomicElement<GerberLengthUnits>(
				"_lengthUnits",
				GerberLengthUnits.InchHundredths,
				new[] {
					new AtomicVersion<GerberLengthUnits>(1,
											GerberOptionsXmlConstants.V0001.LengthUnits,
											AtomicReader.ReadAsEnum<GerberLengthUnits>,
											AtomicBuilder.BuildAsIs<GerberLengthUnits>)
				}
			);

		/// <summary>
		/// Offsets default to the zero point, the same value the constructor assigns.
		/// </summary>
		public static readonly AtomicElement<Point2d> MarkOffsetElement =
			new AtomicElement<Point2d>(
				"_markOffset",
				Point2d.Zero,
				new[] {
					new AtomicVersion<Point2d>(1,
											GerberOptionsXmlConstants.V0001.MarkOffset,
											AtomicReader.ReadAsPoint2d,
											AtomicBuilder.BuildAsIs<Point2d>)
				}
			);

		public static readonly AtomicElement<Point2d> CutOffsetElement =
			new AtomicElement<Point2d>(
				"_cutOffset",
				Point2d.Zero,
				new[] {
					new AtomicVersion<Point2d>(1,
											GerberOptionsXmlConstants.V0001.CutOffset,
											AtomicReader.ReadAsPoint2d,
											AtomicBuilder.BuildAsIs<Point2d>)
				}
			);

		public static readonly AtomicElement<Point2d> DrillOffsetElement =
			new AtomicElement<Point2d>(
				"_drillOffset",
				Point2d.Zero,
				new[] {
					new AtomicVersion<Point2d>(1,
						GerberOptionsXmlConstants.V0001.DrillOffset,
						AtomicReader.ReadAsPoint2d,
						AtomicBuilder.BuildAsIs<Point2d>)
				}
			);

		/// <summary>
		/// Static field initializers run in textual order, so each Default must stay above its
		/// element. If it were moved below, the element would capture false instead of the intended
		/// default.
		/// </summary>
		public static readonly bool IncludeMarkToolDefault = true;
		public static readonly AtomicElement<bool> IncludeMarkToolElement =
			new AtomicElement<bool>(
				"_includeMarkTool",
				IncludeMarkToolDefault,
				new[] {
					new AtomicVersion<bool>(1,
											GerberOptionsXmlConstants.V0001.IncludeMarkTool,
											AtomicReader.ReadAsBoolean,
											AtomicBuilder.BuildAsIs<bool>)
				}
			);

		public static readonly bool IncludeCutToolDefault = true;
		public static readonly AtomicElement<bool> IncludeCutToolElement =
			new AtomicElement<bool>(
				"_includeCutTool",
				IncludeCutToolDefault,
				new[] {
					new AtomicVersion<bool>(1,
											GerberOptionsXmlConstants.V0001.IncludeCutTool,
											AtomicReader.ReadAsBoolean,
											AtomicBuilder.BuildAsIs<bool>)
				}
			);

		public static readonly bool IncludeDrillToolDefault = true;
		public static readonly AtomicElement<bool> IncludeDrillToolElement =
			new AtomicElement<bool>(
				"_includeDrillTool",
				IncludeDrillToolDefault,
				new[] {
					new AtomicVersion<bool>(1,
											GerberOptionsXmlConstants.V0001.IncludeDrillTool,
											AtomicReader.ReadAsBoolean,
											AtomicBuilder.BuildAsIs<bool>)
				}
			);
		
		public static readonly bool IncludeAuxiliaryDrillToolDefault = true;
		public static readonly AtomicElement<bool> IncludeAuxiliaryDrillToolElement =
			new AtomicElement<bool>(
				"_includeAuxiliaryDrillTool",
				IncludeAuxiliaryDrillToolDefault,
				new[] {
					new AtomicVersion<bool>(1,
											GerberOptionsXmlConstants.V0001.IncludeAuxiliaryDrillTool,
											AtomicReader.ReadAsBoolean,
											AtomicBuilder.BuildAsIs<bool>)
				}
			);

		public static readonly bool ShowImportOptionsDialogDefault = true;
		public static readonly AtomicElement<bool> ShowImportOptionsDialogElement =
			new AtomicElement<bool>(
				"_showImportOptionsDialog",
				ShowImportOptionsDialogDefault,
				new[] {
					new AtomicVersion<bool>(1,
											GerberOptionsXmlConstants.V0001.ShowImportOptionsDialog,
											AtomicReader.ReadAsBoolean,
											AtomicBuilder.BuildAsIs<bool>)
				}
			);

		/// <summary>
		/// Unlike the other flags, inline notch cutting defaults to off.
		/// </summary>
		public static readonly bool CutNotchesInlineDefault = false;
		public static readonly AtomicElement<bool> CutNotchesInlineElement =
			new AtomicElement<bool>(
				"_cutNotchesInline",
				CutNotchesInlineDefault,
				new[] {
					new AtomicVersion<bool>(1,
											GerberOptionsXmlConstants.V0001.CutNotchesInline,
											AtomicReader.ReadAsBoolean,
											AtomicBuilder.BuildAsIs<bool>)
				}
			);

		/// <summary>
		/// Sets the units, the three offsets and the mark, cut and drill flags. The auxiliary
		/// drill, import dialog and inline notch flags keep their field initializer values.
		/// </summary>
		public GerberOptions()
		{
			_lengthUnits = GerberLengthUnits.InchHundredths;
			_markOffset = Point2d.Zero;
			_cutOffset = Point2d.Zero;
			_drillOffset = Point2d.Zero;
			_includeCutTool = true;
			_includeDrillTool = true;
			_includeMarkTool = true;
		}

		/// <summary>
		/// Picks the Audaces or the Gerber export options title from resources, depending on
		/// IsAudacesFormat.
		/// </summary>
		public string ExportTitle
		{
			get
			{
				return IsAudacesFormat ? Resources.AudacesExportOptions : Resources.GerberExportOptions;
			}
		}

		/// <summary>
		/// Returns true in every case.
		/// </summary>
		public bool ShowSettings
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// IsExporting and IsAudacesFormat are plain auto-properties. They bypass Set and have no
		/// AtomicElement here.
		/// </summary>
		public bool IsExporting { get; set; }

		public bool IsAudacesFormat { get; set; }

		public string DrillToolLabel
		{
			get
			{
				// For Audaces, a label L becomes "L (M43)". M43 is the Drill code from
				// GerberCommandStrings without its trailing asterisk.
				return IsAudacesFormat
					? Quaneren.Presentation.Core.Properties.Resources.GerberIncludeDrillToolLabel + " (" + "M43" + ")"
					: Quaneren.Presentation.Core.Properties.Resources.GerberIncludeDrillToolLabel;
			}
		}

		public bool ShowOffsets
		{
			// Offsets are hidden entirely when exporting the Audaces format.
			get
			{
				// Returns false only when both flags are true. For example, importing an Audaces
				// file (IsExporting false) still shows the offsets.
				return IsExporting == false || IsAudacesFormat == false;
			}
		}

		public GerberLengthUnits LengthUnits
		{
			get
			{
				return _lengthUnits;
			}
			set
			{
				// Writes go through the base class Set, which receives a property selector, the
				// field by reference and the new value, as every persisted setting here does.
				Set(() => LengthUnits, ref _lengthUnits, value);
			}
		}

		public Point2d MarkOffset
		{
			get
			{
				return _markOffset;
			}
			set
			{
				Set(() => MarkOffset, ref _markOffset, value);
			}
		}

		/// <summary>
		/// The X and Y properties each read one coordinate of the offset point.
		/// </summary>
		public double MarkOffsetX
		{
			get
			{
				return _markOffset.X;
			}
			set
			{
				// Builds a new Point2d that keeps the other coordinate, and passes MarkOffset to
				// Set rather than MarkOffsetX. For example, MarkOffset (2, 3) with MarkOffsetX = 5
				// becomes (5, 3).
				Set(() => MarkOffset, ref _markOffset, new Point2d(value, _markOffset.Y));
			}
		}

		public double MarkOffsetY
		{
			get
			{
				return _markOffset.Y;
			}
			set
			{
				Set(() => MarkOffset, ref _markOffset, new Point2d(_markOffset.X, value));
			}
		}

		public Point2d CutOffset
		{
			get
			{
				return _cutOffset;
			}
			set
			{
				Set(() => CutOffset, ref _cutOffset, value);
			}
		}

		public double CutOffsetX
		{
			get
			{
				return _cutOffset.X;
			}
			set
			{
				// Same pattern as MarkOffsetX: only X changes, and the write goes through
				// CutOffset.
				Set(() => CutOffset, ref _cutOffset, new Point2d(value, _cutOffset.Y));
			}
		}

		public double CutOffsetY
		{
			get
			{
				return _cutOffset.Y;
			}
			set
			{
				Set(() => CutOffset, ref _cutOffset, new Point2d(_cutOffset.X, value));
			}
		}

		public Point2d DrillOffset
		{
			get
			{
				return _drillOffset;
			}
			set
			{
				Set(() => DrillOffset, ref _drillOffset, value);
			}
		}

		public double DrillOffsetX
		{
			get
			{
				return _drillOffset.X;
			}
			set
			{
				// Only X changes, and the write goes through DrillOffset, as with the mark and cut
				// offsets.
				Set(() => DrillOffset, ref _drillOffset, new Point2d(value, _drillOffset.Y));
			}
		}

		public double DrillOffsetY
		{
			get
			{
				return _drillOffset.Y;
			}
			set
			{
				Set(() => DrillOffset, ref _drillOffset, new Point2d(_drillOffset.X, value));
			}
		}

		public bool IncludeMarkTool
		{
			get
			{
				return _includeMarkTool;
			}
			set
			{
				Set(() => IncludeMarkTool, ref _includeMarkTool, value);
			}
		}

		public bool IncludeCutTool
		{
			get
			{
				return _includeCutTool;
			}
			set
			{
				Set(() => IncludeCutTool, ref _includeCutTool, value);
			}
		}

		public bool IncludeDrillTool
		{
			get
			{
				return _includeDrillTool;
			}
			set
			{
				Set(() => IncludeDrillTool, ref _includeDrillTool, value);
			}
		}

		public bool IncludeAuxiliaryDrillTool
		{
			get
			{
				return _includeAuxiliaryDrillTool;
			}
			set
			{
				Set(() => IncludeAuxiliaryDrillTool, ref _includeAuxiliaryDrillTool, value);
			}
		}

		/// <summary>
		/// Returns the offset to apply to the tool used for the given process type.
		/// </summary>
		public Point2d OffsetForTool(ProcessType tool)
		{
			Point2d result = Point2d.Zero;
			// For Audaces, every tool gets the zero point. This return comes before the switch, so
			// even a process type the switch does not list yields zero instead of throwing.
			if (IsAudacesFormat)
			{
				return result;
			}
			switch (tool)
			{
				// All mark tools share one offset, as do all cut tools and all drill tools; inkjet
				// marks, crease and notches go with the tool that draws them.
				case ProcessType.Mark:
				case ProcessType.Inkjet:
					result = _markOffset;
					break;
				case ProcessType.Cut:
				case ProcessType.Crease:
				case ProcessType.Notch:
					result = _cutOffset;
					break;
				case ProcessType.Drill:
					result = _drillOffset;
					break;
				default:
					// Outside the Audaces format, any other process type throws, so a new
					// ProcessType value needs a case here.
					throw new ArgumentOutOfRangeException("tool", tool, null);
			}
			return result;
		}

		public bool ShowImportOptionsDialog
		{
			get
			{
				return _showImportOptionsDialog;
			}
			set
			{
				Set(() => ShowImportOptionsDialog, ref _showImportOptionsDialog, value);
			}
		}

		public bool CutNotchesInline
		{
			get
			{
				return _cutNotchesInline;
			}
			set
			{
				Set(() => CutNotchesInline, ref _cutNotchesInline, value);
			}
		}

	}
}
