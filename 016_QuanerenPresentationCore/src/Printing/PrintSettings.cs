/*
 * Holds the options that drive printing (paper, margin, orientation, image quality, label styling
 * and which summary, pattern and nest content appears) as properties, along with static metadata
 * for persisting each one. Every instance field starts from a matching static Default value, and
 * every property setter hands its new value and its backing field, by reference, to the inherited
 * Set helper. Each option also has a static AtomicElement that pairs the field's name and default
 * with a version-1 reader and builder tied to a PrintSettingsXml constant. EqualsOther compares
 * two instances option by option, leaving out the five Is...Expanded flags.
 */
namespace Quaneren.Presentation.Core.Printing {
	using System;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using Quaneren.Core;
	using Quaneren.Core.Serialization;
	using Quaneren.Presentation.Core.Controls;
	using Microsoft.Win32;

	/// <summary>
	/// Only LabelFontSize changes its input before storing it. Every other setter hands the value
	/// to Set without checking it, so this class enforces no range for PageMargin or for the enum
	/// options.
	/// </summary>
	public class PrintSettings : ObservableObject {
		/// <summary>
		/// Nothing runs here; all state comes from the field initializers. They copy the static
		/// Default values, which are set when the type initializes and so before any instance can
		/// be built. A new instance therefore starts at the defaults for every property.
		/// </summary>
		public PrintSettings() {
		}

		/// <summary>
		/// These five flags are persisted like the rest but are not compared by EqualsOther, so
		/// changing one never makes two instances compare unequal.
		/// </summary>
		public bool IsPageSetupExpanded {
			get {
				return _isPageSetupExpanded;
			}
			set {
				// Set gets the property through the lambda and the field by reference. If a setter
				// is copied and left pointing at the wrong lambda or field, nothing in this class
				// catches the mismatch.
				Set(() => IsPageSetupExpanded, ref _isPageSetupExpanded, value);
			}
		}

		public bool IsGeneralExpanded {
			get {
				return _isGeneralExpanded;
			}
			set {
				Set(() => IsGeneralExpanded, ref _isGeneralExpanded, value);
			}
		}

		public bool IsSummaryExpanded {
			get {
				return _isSummaryExpanded;
			}
			set {
				Set(() => IsSummaryExpanded, ref _isSummaryExpanded, value);
			}
		}

		public bool IsPatternsExpanded {
			get {
				return _isPatternsExpanded;
			}
			set {
				Set(() => IsPatternsExpanded, ref _isPatternsExpanded, value);
			}
		}

		public bool IsMaterialsAndNestsExpanded {
			get {
				return _isMaterialsAndNestsExpanded;
			}
			set {
				Set(() => IsMaterialsAndNestsExpanded, ref _isMaterialsAndNestsExpanded, value);
			}
		}


		/// <summary>
		/// The System.Drawing.Printing enum is written fully qualified here, and likewise in its
		/// field, default and element. The default is Letter.
		/// </summary>
		public System.Drawing.Printing.PaperKind PaperKind {
			get {
				return _paperKind;
			}
			set {
				Set(() => PaperKind, ref _paperKind, value);
			}
		}

		/// <summary>
		/// Unlike LabelFontSize, the setter applies no bound. EqualsOther treats two margins as
		/// equal when they differ by less than 0.001: 0.25 and 0.2505 match, but 0.25 and 0.252 do
		/// not.
		/// </summary>
		public double PageMargin {
			get {
				return _pageMargin;
			}
			set {
				Set(() => PageMargin, ref _pageMargin, value);
			}
		}

		public PageOrientation PageOrientation {
			get {
				return _pageOrientation;
			}
			set {
				Set(() => PageOrientation, ref _pageOrientation, value);
			}
		}

		public ImageQuality ImageQuality {
			get {
				return _imageQuality;
			}
			set {
				Set(() => ImageQuality, ref _imageQuality, value);
			}
		}

		public bool IsShowingFullPaths {
			get {
				return _isShowingFullPaths;
			}
			set {
				Set(() => IsShowingFullPaths, ref _isShowingFullPaths, value);
			}
		}

		public bool ShowDataGridRowLines {
			get {
				return _showDataGridRowLines;
			}
			set {
				Set(() => ShowDataGridRowLines, ref _showDataGridRowLines, value);
			}
		}

		public bool ShowDataGridColumnLines {
			get {
				return _showDataGridColumnLines;
			}
			set {
				Set(() => ShowDataGridColumnLines, ref _showDataGridColumnLines, value);
			}
		}

		/// <summary>
		/// The same 0.001 tolerance as PageMargin applies here in EqualsOther: a size of 12 matches
		/// 12.0004 but not 12.002.
		/// </summary>
		public double LabelFontSize {
			get {
				return _labelFontSize;
			}
			set {
				// The value goes through MinMax with MinimumLabelFontSize (8) and
				// MaximumLabelFontSize (72) before it reaches Set. What is stored is MinMax's
				// result, not the raw input, so a caller must not assume the property reads back
				// exactly what was assigned.
				Set(() => LabelFontSize, ref _labelFontSize, value.MinMax(MinimumLabelFontSize, MaximumLabelFontSize));
			}
		}

		public Alignment LabelAlignment {
			get {
				return _labelAlignment;
			}
			set {
				Set(() => LabelAlignment, ref _labelAlignment, value);
			}
		}

		public bool ForceProjectSummaryToPortrait {
			get {
				return _forceProjectSummaryToPortrait;
			}
			set {
				Set(() => ForceProjectSummaryToPortrait, ref _forceProjectSummaryToPortrait, value);
			}
		}

		public bool IncludePatternsInProjectSummary {
			get {
				return _includePatternsInProjectSummary;
			}
			set {
				Set(() => IncludePatternsInProjectSummary, ref _includePatternsInProjectSummary, value);
			}
		}

		public bool IncludeMaterialsInProjectSummary {
			get {
				return _includeMaterialsInProjectSummary;
			}
			set {
				Set(() => IncludeMaterialsInProjectSummary, ref _includeMaterialsInProjectSummary, value);
			}
		}

		public bool IncludeNestsInProjectSummary {
			get {
				return _includeNestsInProjectSummary;
			}
			set {
				Set(() => IncludeNestsInProjectSummary, ref _includeNestsInProjectSummary, value);
			}
		}

		public bool IncludePatterns {
			get {
				return _includePatterns;
			}
			set {
				Set(() => IncludePatterns, ref _includePatterns, value);
			}
		}

		public bool ShowPatternPageHeader {
			get {
				return _showPatternPageHeader;
			}
			set {
				Set(() => ShowPatternPageHeader, ref _showPatternPageHeader, value);
			}
		}

		public bool ShowPatternPageFooter {
			get {
				return _showPatternPageFooter;
			}
			set {
				Set(() => ShowPatternPageFooter, ref _showPatternPageFooter, value);
			}
		}

		public bool UsePatternFill {
			get {
				return _usePatternFill;
			}
			set {
				Set(() => UsePatternFill, ref _usePatternFill, value);
			}
		}

		public bool ShowPatternNames {
			get {
				return _showPatternNames;
			}
			set {
				Set(() => ShowPatternNames, ref _showPatternNames, value);
			}
		}

		public bool IncludeNests {
			get {
				return _includeNests;
			}
			set {
				Set(() => IncludeNests, ref _includeNests, value);
			}
		}

		public bool ShowNestPageHeader {
			get {
				return _showNestPageHeader;
			}
			set {
				Set(() => ShowNestPageHeader, ref _showNestPageHeader, value);
			}
		}

		public bool ShowNestPageFooter {
			get {
				return _showNestPageFooter;
			}
			set {
				Set(() => ShowNestPageFooter, ref _showNestPageFooter, value);
			}
		}


		public bool UseCopyFill {
			get {
				return _useCopyFill;
			}
			set {
				Set(() => UseCopyFill, ref _useCopyFill, value);
			}
		}

		public bool ShowCopyNames {
			get {
				return _showCopyNames;
			}
			set {
				Set(() => ShowCopyNames, ref _showCopyNames, value);
			}
		}

		/// <summary>
		/// ShowPlacementGroups and ShowDataGridColumnLines are the only options whose defaults are
		/// false; every other boolean default is true.
		/// </summary>
		public bool ShowPlacementGroups {
			get {
				return _showPlacementGroups;
			}
			set {
				Set(() => ShowPlacementGroups, ref _showPlacementGroups, value);
			}
		}

		/// <summary>
		/// Compares the 24 properties other than the five Is...Expanded flags. A null argument
		/// gives false rather than throwing. This is a separately named method, not an override, so
		/// Equals, GetHashCode and collection lookups on this class never use it.
		/// </summary>
		public bool EqualsOther(PrintSettings other) {
			if (other == null) {
				return false;
			}
			// Enums and booleans must match exactly, while the two doubles use an absolute
			// tolerance of 0.001. That tolerance is not transitive: with 0.2500, 0.2508 and
			// 0.2516, each neighbouring pair matches but the outer two differ by 0.0016 and do
			// not. Any new option has to be added to this chain as well, or changes to it will go
			// unnoticed here.
			return
				other.PaperKind == PaperKind &&
				Math.Abs(other.PageMargin - PageMargin) < 0.001 &&
				other.PageOrientation == PageOrientation &&
				other.ImageQuality == ImageQuality &&
				other.IsShowingFullPaths == IsShowingFullPaths &&
				other.ShowDataGridRowLines == ShowDataGridRowLines &&
				other.ShowDataGridColumnLines == ShowDataGridColumnLines &&
				Math.Abs(other.LabelFontSize - LabelFontSize) < 0.001 &&
				other.LabelAlignment == LabelAlignment &&
				other.ForceProjectSummaryToPortrait == ForceProjectSummaryToPortrait &&
				other.IncludePatternsInProjectSummary == IncludePatternsInProjectSummary &&
				other.IncludeMaterialsInProjectSummary == IncludeMaterialsInProjectSummary &&
				other.IncludeNestsInProjectSummary == IncludeNestsInProjectSummary &&
				other.IncludePatterns == IncludePatterns &&
				other.ShowPatternPageHeader == ShowPatternPageHeader &&
				other.ShowPatternPageFooter == ShowPatternPageFooter &&
				other.UsePatternFill == UsePatternFill &&
				other.ShowPatternNames == ShowPatternNames &&
				other.IncludeNests == IncludeNests &&
				other.ShowNestPageHeader == ShowNestPageHeader &&
				other.ShowNestPageFooter == ShowNestPageFooter &&
				other.UseCopyFill == UseCopyFill &&
				other.ShowCopyNames == ShowCopyNames &&
				other.ShowPlacementGroups == ShowPlacementGroups;
		}

		#region Private and protected

		/// <summary>
		/// Instance field initializers run at construction, after the type's static initializers
		/// have finished. So each field reads its assigned Default and never a zero value.
		/// </summary>
		private bool				_isPageSetupExpanded			= IsPageSetupExpandedDefault;
		private bool				_isGeneralExpanded				= IsGeneralExpandedDefault;
		private bool				_isSummaryExpanded				= IsSummaryExpandedDefault;
		private bool				_isPatternsExpanded				= IsPatternsExpandedDefault;
		private bool				_isMaterialsAndNestsExpanded	= IsMaterialsAndNestsExpandedDefault;

		private System.Drawing.Printing.PaperKind _paperKind		= PaperKindDefault;
		private double				_pageMargin						= PageMarginDefault;
		private PageOrientation		_pageOrientation				= PageOrientationDefault;
		private ImageQuality		_imageQuality					= ImageQualityDefault;

		private bool				_isShowingFullPaths				= IsShowingFullPathsDefault;
		private bool				_showDataGridRowLines			= ShowDataGridRowLinesDefault;
		private bool				_showDataGridColumnLines		= ShowDataGridColumnLinesDefault;
		/// <summary>
		/// This initializer bypasses the LabelFontSize setter, so the default is stored without
		/// MinMax. It falls within the bounds only because LabelFontSizeDefault, 8, lies between 8
		/// and 72.
		/// </summary>
		private double				_labelFontSize					= LabelFontSizeDefault;
		private Alignment			_labelAlignment					= LabelAlignmentDefault;

		private bool				_forceProjectSummaryToPortrait	= ForceProjectSummaryToPortraitDefault;
		private bool				_includePatternsInProjectSummary= IncludePatternsInProjectSummaryDefault;
		private bool				_includeMaterialsInProjectSummary = IncludeMaterialsInProjectSummaryDefault;
		private bool				_includeNestsInProjectSummary	= IncludeNestsInProjectSummaryDefault;

		private bool				_includePatterns				= IncludePatternsDefault;
		private bool				_showPatternPageHeader			= ShowPatternPageHeaderDefault;
		private bool				_showPatternPageFooter			= ShowPatternPageFooterDefault;
		private bool				_usePatternFill					= UsePatternFillDefault;
		private bool				_showPatternNames				= ShowPatternNamesDefault;

		private bool				_includeNests					= IncludeNestsDefault;
		private bool				_showNestPageHeader				= ShowNestPageHeaderDefault;
		private bool				_showNestPageFooter				= ShowNestPageFooterDefault;
		private bool				_useCopyFill					= UseCopyFillDefault;
		private bool				_showCopyNames					= ShowCopyNamesDefault;
		private bool				_showPlacementGroups			= ShowPlacementGroupsDefault;

		/// <summary>
		/// Each option is described by a Default followed directly by its AtomicElement. Static
		/// readonly initializers run in textual order, so an element must stay below the default it
		/// captures. If it were moved above, it would capture false, 0 or the enum's zero value
		/// instead.
		/// </summary>
		public static readonly bool			IsPageSetupExpandedDefault		= true;
		/// <summary>
		/// The arguments are the backing field's name via nameof, here the string
		/// _isPageSetupExpanded; the default; and one AtomicVersion numbered 1. That version links
		/// the PrintSettingsXml V0001 constant to the reader and builder methods for the value's
		/// type. Renaming the field changes the string passed as the first argument.
		/// </summary>
		public static readonly AtomicElement<bool> IsPageSetupExpandedElement = new AtomicElement<bool>(
			nameof(_isPageSetupExpanded),
			IsPageSetupExpandedDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IsPageSetupExpanded,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool			IsGeneralExpandedDefault		= true;
		public static readonly AtomicElement<bool> IsGeneralExpandedElement = new AtomicElement<bool>(
			nameof(_isGeneralExpanded),
			IsGeneralExpandedDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IsGeneralExpanded,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool			IsSummaryExpandedDefault		= true;
		public static readonly AtomicElement<bool> IsSummaryExpandedElement = new AtomicElement<bool>(
			nameof(_isSummaryExpanded),
			IsSummaryExpandedDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IsSummaryExpanded,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool			IsPatternsExpandedDefault		= true;
		public static readonly AtomicElement<bool> IsPatternsExpandedElement = new AtomicElement<bool>(
			nameof(_isPatternsExpanded),
			IsPatternsExpandedDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IsPatternsExpanded,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					IsMaterialsAndNestsExpandedDefault	= true;
		public static readonly AtomicElement<bool> IsMaterialsAndNestsExpandedElement = new AtomicElement<bool>(
			nameof(_isMaterialsAndNestsExpanded),
			IsMaterialsAndNestsExpandedDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IsMaterialsAndNestsExpanded,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		/// <summary>
		/// Enum-typed elements give ReadAsEnum and BuildAsIs an explicit type argument. The boolean
		/// and double elements name ReadAsBoolean, ReadAsDouble and BuildAsIs without one.
		/// </summary>
		public static readonly System.Drawing.Printing.PaperKind PaperKindDefault		= System.Drawing.Printing.PaperKind.Letter;
		public static readonly AtomicElement<System.Drawing.Printing.PaperKind> PaperKindElement = new AtomicElement<System.Drawing.Printing.PaperKind>(
			nameof(_paperKind),
			PaperKindDefault,
			new AtomicVersion<System.Drawing.Printing.PaperKind>(
				1,
				PrintSettingsXml.Constants.V0001.PaperKind,
				AtomicReader.ReadAsEnum<System.Drawing.Printing.PaperKind>,
				AtomicBuilder.BuildAsIs<System.Drawing.Printing.PaperKind>
			)
		);

		public static readonly double PageMarginDefault		= 0.25;
		public static readonly AtomicElement<double> PageMarginElement = new AtomicElement<double>(
			nameof(_pageMargin),
			PageMarginDefault,
			new AtomicVersion<double>(
				1,
				PrintSettingsXml.Constants.V0001.PageMargin,
				AtomicReader.ReadAsDouble,
				AtomicBuilder.BuildAsIs
			)
		);

		/// <summary>
		/// The default orientation is Landscape. ForceProjectSummaryToPortrait is a separate
		/// option, true by default, and EqualsOther compares the two independently.
		/// </summary>
		public static readonly PageOrientation PageOrientationDefault		= PageOrientation.Landscape;
		public static readonly AtomicElement<PageOrientation> PageOrientationElement = new AtomicElement<PageOrientation>(
			nameof(_pageOrientation),
			PageOrientationDefault,
			new AtomicVersion<PageOrientation>(
				1,
				PrintSettingsXml.Constants.V0001.PageOrientation,
				AtomicReader.ReadAsEnum<PageOrientation>,
				AtomicBuilder.BuildAsIs<PageOrientation>
			)
		);

		public static readonly ImageQuality ImageQualityDefault		= ImageQuality.High;
		public static readonly AtomicElement<ImageQuality> ImageQualityElement = new AtomicElement<ImageQuality>(
			nameof(_imageQuality),
			ImageQualityDefault,
			new AtomicVersion<ImageQuality>(
				1,
				PrintSettingsXml.Constants.V0001.ImageQuality,
				AtomicReader.ReadAsEnum<ImageQuality>,
				AtomicBuilder.BuildAsIs<ImageQuality>
			)
		);

		public static readonly bool					IsShowingFullPathsDefault		= true;
		public static readonly AtomicElement<bool> IsShowingFullPathsElement = new AtomicElement<bool>(
			nameof(_isShowingFullPaths),
			IsShowingFullPathsDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IsShowingFullPaths,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool			ShowDataGridRowLinesDefault		= true;
		public static readonly AtomicElement<bool> ShowDataGridRowLinesElement = new AtomicElement<bool>(
			nameof(_showDataGridRowLines),
			ShowDataGridRowLinesDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowDataGridRowLines,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool			ShowDataGridColumnLinesDefault	= false;
		public static readonly AtomicElement<bool> ShowDataGridColumnLinesElement = new AtomicElement<bool>(
			nameof(_showDataGridColumnLines),
			ShowDataGridColumnLinesDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowDataGridColumnLines,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		/// <summary>
		/// The LabelFontSize setter reads these two bounds on every assignment, not only at
		/// initialization. The default of 8 equals the minimum, so a new instance starts at the
		/// lower bound.
		/// </summary>
		public static readonly double MinimumLabelFontSize			= 8;
		public static readonly double MaximumLabelFontSize			= 72;
		public static readonly double LabelFontSizeDefault			= 8;
		/// <summary>
		/// This element's default is LabelFontSizeDefault, 8, and it refers to neither bound. The 8
		/// to 72 limits therefore exist only in the property setter.
		/// </summary>
		public static readonly AtomicElement<double> LabelFontSizeElement = new AtomicElement<double>(
			nameof(_labelFontSize),
			LabelFontSizeDefault,
			new AtomicVersion<double>(
				1,
				PrintSettingsXml.Constants.V0001.LabelFontSize,
				AtomicReader.ReadAsDouble,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly Alignment LabelAlignmentDefault			= Alignment.Center;
		public static readonly AtomicElement<Alignment> LabelAlignmentElement = new AtomicElement<Alignment>(
			nameof(_labelAlignment),
			LabelAlignmentDefault,
			new AtomicVersion<Alignment>(
				1,
				PrintSettingsXml.Constants.V0001.LabelAlignment,
				AtomicReader.ReadAsEnum<Alignment>,
				AtomicBuilder.BuildAsIs<Alignment>
			)
		);

		public static readonly bool ForceProjectSummaryToPortraitDefault	= true;
		public static readonly AtomicElement<bool> ForceProjectSummaryToPortraitElement = new AtomicElement<bool>(
			nameof(_forceProjectSummaryToPortrait),
			ForceProjectSummaryToPortraitDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ForceProjectSummaryToPortrait,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool IncludePatternsInProjectSummaryDefault	= true;
		public static readonly AtomicElement<bool> IncludePatternsInProjectSummaryElement = new AtomicElement<bool>(
			nameof(_includePatternsInProjectSummary),
			IncludePatternsInProjectSummaryDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IncludePatternsInProjectSummary,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool IncludeMaterialsInProjectSummaryDefault	= true;
		public static readonly AtomicElement<bool> IncludeMaterialsInProjectSummaryElement = new AtomicElement<bool>(
			nameof(_includeMaterialsInProjectSummary),
			IncludeMaterialsInProjectSummaryDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IncludeMaterialsInProjectSummary,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool		IncludeNestsInProjectSummaryDefault	= true;
		public static readonly AtomicElement<bool> IncludeNestsInProjectSummaryElement = new AtomicElement<bool>(
			nameof(_includeNestsInProjectSummary),
			IncludeNestsInProjectSummaryDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IncludeNestsInProjectSummary,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					IncludePatternsDefault			= true;
		public static readonly AtomicElement<bool> IncludePatternsElement = new AtomicElement<bool>(
			nameof(_includePatterns),
			IncludePatternsDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IncludePatterns,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					ShowPatternPageHeaderDefault	= true;
		public static readonly AtomicElement<bool> ShowPatternPageHeaderElement = new AtomicElement<bool>(
			nameof(_showPatternPageHeader),
			ShowPatternPageHeaderDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowPatternPageHeader,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					ShowPatternPageFooterDefault	= true;
		public static readonly AtomicElement<bool> ShowPatternPageFooterElement = new AtomicElement<bool>(
			nameof(_showPatternPageFooter),
			ShowPatternPageFooterDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowPatternPageFooter,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					UsePatternFillDefault			= true;
		public static readonly AtomicElement<bool> UsePatternFillElement = new AtomicElement<bool>(
			nameof(_usePatternFill),
			UsePatternFillDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.UsePatternFill,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					ShowPatternNamesDefault			= true;
		public static readonly AtomicElement<bool> ShowPatternNamesElement = new AtomicElement<bool>(
			nameof(_showPatternNames),
			ShowPatternNamesDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowPatternNames,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					IncludeNestsDefault				= true;
		public static readonly AtomicElement<bool> IncludeNestsElement = new AtomicElement<bool>(
			nameof(_includeNests),
			IncludeNestsDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.IncludeNests,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					ShowNestPageHeaderDefault		= true;
		public static readonly AtomicElement<bool> ShowNestPageHeaderElement = new AtomicElement<bool>(
			nameof(_showNestPageHeader),
			ShowNestPageHeaderDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowNestPageHeader,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					ShowNestPageFooterDefault		= true;
		public static readonly AtomicElement<bool> ShowNestPageFooterElement = new AtomicElement<bool>(
			nameof(_showNestPageFooter),
			ShowNestPageFooterDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowNestPageFooter,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					UseCopyFillDefault				= true;
		public static readonly AtomicElement<bool> UseCopyFillElement = new AtomicElement<bool>(
			nameof(_useCopyFill),
			UseCopyFillDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.UseCopyFill,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool					ShowCopyNamesDefault			= true;
		public static readonly AtomicElement<bool> ShowCopyNamesElement = new AtomicElement<bool>(
			nameof(_showCopyNames),
			ShowCopyNamesDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowCopyNames,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		/// <summary>
		/// The last element follows the same version-1 pattern. An option added later needs its own
		/// field, Default, element, property and EqualsOther clause, with the element placed after
		/// its Default.
		/// </summary>
		public static readonly bool					ShowPlacementGroupsDefault		= false;
		public static readonly AtomicElement<bool> ShowPlacementGroupsElement = new AtomicElement<bool>(
			nameof(_showPlacementGroups),
			ShowPlacementGroupsDefault,
			new AtomicVersion<bool>(
				1,
				PrintSettingsXml.Constants.V0001.ShowPlacementGroups,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		#endregion
	}
}
