/*
 * Holds the printed-graphics options as one settings object. Each option has a private backing
 * field, a static default and a static AtomicElement. The element records the backing field's
 * name, its default, and a version-1 reader and builder pair for XML persistence. The static
 * constructor builds most elements after the defaults exist, and each instance starts its fields
 * from those same defaults. Public properties read the fields directly and write through Set from
 * SettingsBase, several of them first forcing the value into a fixed range.
 */
using System;
using System.Windows;

namespace Quaneren.PrintedGraphics.Settings
{
	using System.Collections.Generic;

	using Quaneren.Core;
	using Quaneren.Core.Serialization;
	using Quaneren.Plotting;
	using Quaneren.Presentation.Core;
	using Quaneren.Presentation.Core.Data;

	using static PrintedGraphicsSettingsXml;

	using static Quaneren.PrintedGraphics.Settings.PrintedGraphicsSettingsXml.Constants;

	/// <summary>
	/// Bound to IPrintedGraphicsSettings. All per-option state lives in the private fields below,
	/// and the static members describe how each option is named, defaulted, read and written.
	/// </summary>
	public class PrintedGraphicsSettings : SettingsBase, IPrintedGraphicsSettings
	{
		#region Default Values
		/// <summary>
		/// Each option follows the same pairing. A Default value seeds the instance field, and an
		/// Element is assigned in the static constructor unless it has its own initializer, as the
		/// two separator lists do.
		/// </summary>
		public static readonly bool					HasLocationMarkersDefault					= true;
		public static readonly AtomicElement<bool>		HasLocationMarkersElement					;

		public static readonly MaterialType			MaterialTypeDefault							= MaterialType.Flexible;
		public static readonly AtomicElement<MaterialType>	MaterialTypeElement						;
			
		public static readonly bool					ShowUserNestWarningDefault					= true;
		public static readonly AtomicElement<bool>		ShowUserNestWarningElement					;
			
		public static readonly bool					RemoveNestAfterPlottingDefault				= true;
		public static readonly AtomicElement<bool>		RemoveNestAfterPlottingElement				;
			
		public static readonly int					AllowedPercentageMissedDefault				= 0;
		public static readonly AtomicElement<int>		AllowedPercentageMissedElement				;
		
		public static readonly int					RepeatedPrintRowsDefault					= 1;
		public static readonly AtomicElement<int>		RepeatedPrintRowsElement					;
			
		public static readonly int					RepeatedPrintColumnsDefault					= 1;
		public static readonly AtomicElement<int>		RepeatedPrintColumnsElement					;
			
		public static readonly int					MaterialRigidityDefault						= 10;
		public static readonly AtomicElement<int>		MaterialRigidityElement						;
			
		public static readonly bool					AutomaticallySetMaterialWidthToTableWidthDefault		= false;
		public static readonly AtomicElement<bool>		AutomaticallySetMaterialWidthToTableWidthElement		;
			
		public static readonly bool					ShowMaterialWidthConfirmationDefault		= true;
		public static readonly AtomicElement<bool>		ShowMaterialWidthConfirmationElement		;
			
		/// <summary>
		/// An expression-bodied property, not a field, so every read returns a new empty list. A
		/// single static list would be handed to every instance, and one instance's edits would
		/// show up in the others' defaults.
		/// </summary>
		public static List<double>					VerticalSeparatorLocationsDefault			=> new List<double>();
		/// <summary>
		/// Built inline rather than in the static constructor. It gets a lambda instead of a value,
		/// so the element also receives a fresh list each time it needs the default. Version 1
		/// pairs the V0001 key with list-specific read and build methods instead of the atomic ones
		/// used for scalars.
		/// </summary>
		public static readonly AtomicElement<List<double>> VerticalSeparatorLocationsElement
			= new AtomicElement<List<double>>(
				nameof(_verticalSeparatorLocations),
				() => VerticalSeparatorLocationsDefault,
				new AtomicVersion<List<double>>(1, V0001.VerticalSeparatorLocations, Reader.BuildList, Builder.BuildFromList));

		/// <summary>
		/// Same fresh-list pattern as the vertical separators. The two lists are independent, and
		/// neither is sorted or checked in this class.
		/// </summary>
		public static List<double>					HorizontalSeparatorLocationsDefault			=> new List<double>();
		public static readonly AtomicElement<List<double>> HorizontalSeparatorLocationsElement
			= new AtomicElement<List<double>>(
				nameof(_horizontalSeparatorLocations),
				() => HorizontalSeparatorLocationsDefault,
				new AtomicVersion<List<double>>(1, V0001.HorizontalSeparatorLocations, Reader.BuildList, Builder.BuildFromList));

		public static readonly Point				MarginStartPointDefault						= new Point(0, 0);
		public static readonly int					RunCountDefault								= 1;
		public static readonly AtomicElement<Point>		MarginStartPointElement						;
		public static readonly AtomicElement<int>		RunCountElement								;

		public static readonly Point				MarginEndPointDefault						= new Point(0, 0);
		public static readonly AtomicElement<Point>		MarginEndPointElement						;

		public static readonly bool					IncludeMarginDefault						= false;
		public static readonly AtomicElement<bool>		IncludeMarginElement						;
			
		public static readonly bool					RemoveFalsePositivesOnStartDefault			= true;
		public static readonly AtomicElement<bool>		RemoveFalsePositivesOnStartElement			;
			
		public static readonly bool					AddMissingMarkersOnStartDefault				= false;
		public static readonly AtomicElement<bool>		AddMissingMarkersOnStartElement				;

		/// <summary>
		/// The default of 25 sits inside the 10 to 50 range that the MaximumTolerancePercentage
		/// setter applies. Field initializers do not go through setters, so a default moved outside
		/// that range would reach new instances unbounded.
		/// </summary>
		public static readonly int					MaximumTolerancePercentageDefault			= 25;
		public static readonly AtomicElement<int>		MaximumTolerancePercentageElement			;
			
		public static readonly bool					AlwaysShowEditorDuringAutomationDefault		= false;
		public static readonly AtomicElement<bool>		AlwaysShowEditorDuringAutomationElement		;

		public static readonly bool					ShowWelcomeDialogDefault					= true;
		public static readonly AtomicElement<bool>		ShowWelcomeDialogElement					;

		public static readonly bool						PlaceLargeSinglePatternUsingSingleImageDefault
			= false;
		public static readonly AtomicElement<bool>		PlaceLargeSinglePatternUsingSingleImageElement;

		public static readonly bool					OverridePatternSliceLengthDefault			= false;
		public static readonly AtomicElement<bool>		OverridePatternSliceLengthElement			;

		/// <summary>
		/// Stored as a double and read back with ReadAsDouble. No range is applied to it anywhere
		/// in this class.
		/// </summary>
		public static readonly double				PatternSliceLengthDefault					= 140;
		public static readonly AtomicElement<double>	PatternSliceLengthElement					;

		#endregion
		#region Constructors
		/// <summary>
		/// Static field initializers, including the defaults and the two list elements, run before
		/// this body, so every Default referenced here already holds its value. Each element gets
		/// its backing field's name through nameof, so renaming a private field changes the name
		/// the element carries.
		/// </summary>
		static PrintedGraphicsSettings()
		{
			// Boolean options all use ReadAsBoolean to parse and BuildAsIs to write the value
			// unchanged.
			HasLocationMarkersElement					= new AtomicElement<bool>(
															nameof(_hasLocationMarkers),
															HasLocationMarkersDefault,
															new AtomicVersion<bool>(1, V0001.HasLocationMarkers,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			// The reader is the generic ReadAsEnum closed over MaterialType, the only enum-typed
			// option in this class.
			MaterialTypeElement							= new AtomicElement<MaterialType>(
															nameof(_materialType),
															MaterialTypeDefault,
															new AtomicVersion<MaterialType>(1, V0001.MaterialType,
																AtomicReader.ReadAsEnum<MaterialType>,
																AtomicBuilder.BuildAsIs));

			ShowUserNestWarningElement					= new AtomicElement<bool>(
															nameof(_showUserNestWarning),
															ShowUserNestWarningDefault,
															new AtomicVersion<bool>(1, V0001.ShowUserNestWarning,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			RemoveNestAfterPlottingElement				= new AtomicElement<bool>(
															nameof(_removeNestAfterPlotting),
															RemoveNestAfterPlottingDefault,
															new AtomicVersion<bool>(1, V0001.RemoveNestAfterPlotting,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			AllowedPercentageMissedElement				= new AtomicElement<int>(
															nameof(_allowedPercentageMissed),
															AllowedPercentageMissedDefault,
															new AtomicVersion<int>(1, V0001.AllowedPercentageMissed,
																AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

			RepeatedPrintRowsElement					= new AtomicElement<int>(
															nameof(_repeatedPrintRows),
															RepeatedPrintRowsDefault,
															new AtomicVersion<int>(1, V0001.RepeatedPrintRows,
																AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

			RepeatedPrintColumnsElement					= new AtomicElement<int>(
															nameof(_repeatedPrintColumns),
															RepeatedPrintColumnsDefault,
															new AtomicVersion<int>(1, V0001.RepeatedPrintColumns,
																AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

			MaterialRigidityElement						= new AtomicElement<int>(
															nameof(_materialRigidity),
															MaterialRigidityDefault,
															new AtomicVersion<int>(1, V0001.MaterialRigidity,
																AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

			AutomaticallySetMaterialWidthToTableWidthElement		= new AtomicElement<bool>(
																		nameof(_automaticallySetMaterialWidthToTableWidth),
																		AutomaticallySetMaterialWidthToTableWidthDefault,
																		new AtomicVersion<bool>(1, V0001.AutomaticallySetMaterialWidthToTableWidth,
																			AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			ShowMaterialWidthConfirmationElement		= new AtomicElement<bool>(
															nameof(_showMaterialWidthConfirmation),
															ShowMaterialWidthConfirmationDefault,
															new AtomicVersion<bool>(1, V0001.ShowMaterialWidthConfirmation,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			// Point options use ReadAsPoint. MarginStartPoint and MarginEndPoint are kept as
			// separate elements, each under its own V0001 key.
			MarginStartPointElement						= new AtomicElement<Point>(
															nameof(_marginStartPoint),
															MarginStartPointDefault,
															new AtomicVersion<Point>(1, V0001.MarginStartPoint,
																AtomicReader.ReadAsPoint, AtomicBuilder.BuildAsIs));

			// RunCount is declared among the margin points but is an ordinary integer element,
			// read with ReadAsInteger like the others.
			RunCountElement								= new AtomicElement<int>(
															nameof(_runCount),
															RunCountDefault,
															new AtomicVersion<int>(1, V0001.RunCount,
																AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

			MarginEndPointElement						= new AtomicElement<Point>(
															nameof(_marginEndPoint),
															MarginEndPointDefault,
															new AtomicVersion<Point>(1, V0001.MarginEndPoint,
																AtomicReader.ReadAsPoint, AtomicBuilder.BuildAsIs));

			IncludeMarginElement						= new AtomicElement<bool>(
															nameof(_includeMargin),
															IncludeMarginDefault,
															new AtomicVersion<bool>(1, V0001.IncludeMargin,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			RemoveFalsePositivesOnStartElement			= new AtomicElement<bool>(
															nameof(_removeFalsePositivesOnStart),
															RemoveFalsePositivesOnStartDefault,
															new AtomicVersion<bool>(1, V0001.RemoveFalsePositivesOnStart,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			AddMissingMarkersOnStartElement				= new AtomicElement<bool>(
															nameof(_addMissingMarkersOnStart),
															AddMissingMarkersOnStartDefault,
															new AtomicVersion<bool>(1, V0001.AddMissingMarkersOnStart,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			MaximumTolerancePercentageElement			= new AtomicElement<int>(
															nameof(_maximumTolerancePercentage),
															MaximumTolerancePercentageDefault,
															new AtomicVersion<int>(1, V0001.MaximumTolerancePercentage,
																AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

			AlwaysShowEditorDuringAutomationElement		= new AtomicElement<bool>(
															nameof(_alwaysShowEditorDuringAutomation),
															AlwaysShowEditorDuringAutomationDefault,
															new AtomicVersion<bool>(1, V0001.AlwaysShowEditorDuringAutomation,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			ShowWelcomeDialogElement					= new AtomicElement<bool>(
															nameof(_showWelcomeDialog),
															ShowWelcomeDialogDefault,
															new AtomicVersion<bool>(1, V0001.ShowWelcomeDialog,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			PlaceLargeSinglePatternUsingSingleImageElement	= new AtomicElement<bool>(
																nameof(_placeLargeSinglePatternUsingSingleImage),
																PlaceLargeSinglePatternUsingSingleImageDefault,
																new AtomicVersion<bool>(1, V0001.PlaceLargeSinglePatternUsingSingleImage,
																	AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			OverridePatternSliceLengthElement			= new AtomicElement<bool>(
															nameof(_overridePatternSliceLength),
															OverridePatternSliceLengthDefault,
															new AtomicVersion<bool>(1, V0001.OverridePatternSliceLength,
																AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

			// The only double-typed atomic element, and so the only one using ReadAsDouble.
			PatternSliceLengthElement					= new AtomicElement<double>(
															nameof(_patternSliceLength),
															PatternSliceLengthDefault,
															new AtomicVersion<double>(1, V0001.PatternSliceLength,
																AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
		}
		#region Local Variables
		/// <summary>
		/// Each field starts at its static default. Statics are initialized before the first
		/// instance exists, so these are always the values set above. Every type here except the
		/// lists is a value type, so each instance holds its own copy.
		/// </summary>
		private bool				_hasLocationMarkers								= HasLocationMarkersDefault;
		private MaterialType		_materialType									= MaterialTypeDefault;
		private bool				_showUserNestWarning							= ShowUserNestWarningDefault;
		private bool				_removeNestAfterPlotting						= RemoveNestAfterPlottingDefault;
		private int					_allowedPercentageMissed						= AllowedPercentageMissedDefault;
		private int					_repeatedPrintRows								= RepeatedPrintRowsDefault;
		private int					_repeatedPrintColumns							= RepeatedPrintColumnsDefault;
		private int					_materialRigidity								= MaterialRigidityDefault;
		private bool				_automaticallySetMaterialWidthToTableWidth		= AutomaticallySetMaterialWidthToTableWidthDefault;
		private bool				_showMaterialWidthConfirmation					= ShowMaterialWidthConfirmationDefault;
		/// <summary>
		/// Each read of the default property yields a new list, so two instances created one after
		/// another hold different list objects.
		/// </summary>
		private List<double>		_verticalSeparatorLocations						= VerticalSeparatorLocationsDefault;
		private List<double>		_horizontalSeparatorLocations					= HorizontalSeparatorLocationsDefault;
		private Point				_marginStartPoint								= MarginStartPointDefault;
		private int					_runCount										= RunCountDefault;
		private Point				_marginEndPoint									= MarginEndPointDefault;
		private bool				_includeMargin									= IncludeMarginDefault;
		private bool				_removeFalsePositivesOnStart					= RemoveFalsePositivesOnStartDefault;
		private bool				_addMissingMarkersOnStart						= AddMissingMarkersOnStartDefault;
		private int					_maximumTolerancePercentage						= MaximumTolerancePercentageDefault;
		private bool				_alwaysShowEditorDuringAutomation				= AlwaysShowEditorDuringAutomationDefault;
		private bool				_showWelcomeDialog								= ShowWelcomeDialogDefault;
		private bool				_placeLargeSinglePatternUsingSingleImage		= PlaceLargeSinglePatternUsingSingleImageDefault;
		private bool				_overridePatternSliceLength						= OverridePatternSliceLengthDefault;
		private double				_patternSliceLength								= PatternSliceLengthDefault;
		#endregion
		#endregion
        #region Public Properties
        /// <summary>
        /// Reads the length units from SettingsSource cast to IUnitSettings. If the source does not
        /// implement that interface, the cast throws InvalidCastException. A null source throws
        /// NullReferenceException on the LengthUnits access. The label is recomputed on every read.
        /// </summary>
        public string LengthUnitsLabel => UnitsLabels.UnitsLabelFromUnits(((IUnitSettings)this.SettingsSource).LengthUnits);

        /// <summary>
        /// Same cast and preconditions as LengthUnitsLabel, but turns the units into tooltip text.
        /// </summary>
        public string LengthUnitsToolTip => UnitsLabels.LengthUnitsTooltipFromUnits(((IUnitSettings)this.SettingsSource).LengthUnits);

        public bool					HasLocationMarkers
        {
            get => true;
			set => Set(() => HasLocationMarkers, ref _hasLocationMarkers, true);
        }
			
		public MaterialType			MaterialType
		{
			get => _materialType;
			set => Set(() => MaterialType, ref _materialType, value);
		}
			
		public bool					ShowUserNestWarning
		{
			get => _showUserNestWarning;
			set => Set(() => ShowUserNestWarning, ref _showUserNestWarning, value);
		}
			
		public bool					RemoveNestAfterPlotting
		{
			get => _removeNestAfterPlotting;
			set => Set(() => RemoveNestAfterPlotting, ref _removeNestAfterPlotting, value);
		}
			
		public int					AllowedPercentageMissed
		{
			get => _allowedPercentageMissed;
			// Clamped to 0 through MaxAllowedPercentageMissed. For 40, Min(40, 25) gives 25 and
			// Max(0, 25) keeps 25. For -5, Min(-5, 25) gives -5 and Max(0, -5) gives 0.
			set => Set(() => AllowedPercentageMissed, ref _allowedPercentageMissed, Math.Max(0, Math.Min(value, MaxAllowedPercentageMissed)));
		}
			
		/// <summary>
		/// Upper bound read by the AllowedPercentageMissed setter on every write, so changing it
		/// moves the clamp for all later assignments.
		/// </summary>
		public int					MaxAllowedPercentageMissed				=> 25;
			
		public int					RepeatedPrintRows
		{
			get => _repeatedPrintRows;
			// Lower-bounded at 1 with no upper limit, so 0 or -3 is stored as 1 and 500 is kept as
			// 500. RepeatedPrintColumns below applies the same rule.
			set => Set(() => RepeatedPrintRows, ref _repeatedPrintRows, Math.Max(1, value));
		}
			
		public int					RepeatedPrintColumns
		{
			get => _repeatedPrintColumns;
			set => Set(() => RepeatedPrintColumns, ref _repeatedPrintColumns, Math.Max(1, value));
		}
			
		public int					MaxMaterialRigidity						=> 20;
		public int					MaterialRigidity
		{
			get => _materialRigidity;
			// Clamped to 0 through MaxMaterialRigidity, so 30 becomes 20, -1 becomes 0, and the
			// default of 10 passes unchanged.
			set => Set(() => MaterialRigidity, ref _materialRigidity, Math.Max(0, Math.Min(value, MaxMaterialRigidity)));
		}
			
		public bool					AutomaticallySetMaterialWidthToTableWidth
		{
			get => _automaticallySetMaterialWidthToTableWidth;
			set => Set(() => AutomaticallySetMaterialWidthToTableWidth, ref _automaticallySetMaterialWidthToTableWidth, value);
		}
			
		public bool					ShowMaterialWidthConfirmation
		{
			get => _showMaterialWidthConfirmation;
			set => Set(() => ShowMaterialWidthConfirmation, ref _showMaterialWidthConfirmation, value);
		}
			
		/// <summary>
		/// The getter returns the stored list itself. A caller that adds to or removes from it
		/// changes this object's state without going through Set. The same holds for
		/// HorizontalSeparatorLocations.
		/// </summary>
		public List<double>			VerticalSeparatorLocations
		{
			get => _verticalSeparatorLocations;
			set => Set(() => VerticalSeparatorLocations, ref _verticalSeparatorLocations, value);
		}

		public List<double>			HorizontalSeparatorLocations
		{
			get => _horizontalSeparatorLocations;
			set => Set(() => HorizontalSeparatorLocations, ref _horizontalSeparatorLocations, value);
		}

		public Point				MarginStartPoint
		{
			get => _marginStartPoint;
			set => Set(() => MarginStartPoint, ref _marginStartPoint, value);
		}
			
		/// <summary>
		/// Written as given, without the lower bound the repeat counts use.
		/// </summary>
		public int					RunCount
		{
			get => _runCount;
			set => Set(() => RunCount, ref _runCount, value);
		}
			
		public Point				MarginEndPoint
		{
			get => _marginEndPoint;
			set => Set(() => MarginEndPoint, ref _marginEndPoint, value);
		}
			
		public bool					IncludeMargin
		{
			get => _includeMargin;
			set => Set(() => IncludeMargin, ref _includeMargin, value);
		}
			
		public bool					RemoveFalsePositivesOnStart
		{
			get => _removeFalsePositivesOnStart;
			set => Set(() => RemoveFalsePositivesOnStart, ref _removeFalsePositivesOnStart, value);
		}
			
		public bool					AddMissingMarkersOnStart
		{
			get => _addMissingMarkersOnStart;
			set => Set(() => AddMissingMarkersOnStart, ref _addMissingMarkersOnStart, value);
		}
			
		/// <summary>
		/// Bounds passed to MinMax by the MaximumTolerancePercentage setter; the default of 25 lies
		/// between them.
		/// </summary>
		public int					MinimumMaximumTolerancePercentage		=> 10;
		public int					MaximumMaximumTolerancePercentage		=> 50;
		/// <summary>
		/// The setter passes the incoming value through the MinMax extension with the 10 and 50
		/// bounds above before handing it to Set.
		/// </summary>
		public int					MaximumTolerancePercentage
		{
			get => _maximumTolerancePercentage;
			// ReSharper disable once ImpureMethodCallOnReadonlyValueField
			set => Set(() => MaximumTolerancePercentage, ref _maximumTolerancePercentage,
				value.MinMax(MinimumMaximumTolerancePercentage, MaximumMaximumTolerancePercentage));
		}

		public bool					AlwaysShowEditorDuringAutomation
		{
			get => _alwaysShowEditorDuringAutomation;
			set => Set(() => AlwaysShowEditorDuringAutomation, ref _alwaysShowEditorDuringAutomation, value);
		}

		public bool					ShowWelcomeDialog
		{
			get => _showWelcomeDialog;
			set => Set(() => ShowWelcomeDialog, ref _showWelcomeDialog, value);
		}

		public bool					PlaceLargeSinglePatternUsingSingleImage
		{
			get => _placeLargeSinglePatternUsingSingleImage;
			set => Set(() => PlaceLargeSinglePatternUsingSingleImage, ref _placeLargeSinglePatternUsingSingleImage, value);
		}

		/// <summary>
		/// OverridePatternSliceLength and PatternSliceLength are separate settings. The length is
		/// stored whatever the flag's value, and neither setter reads the other.
		/// </summary>
		public bool					OverridePatternSliceLength
		{
			get => _overridePatternSliceLength;
			set => Set(() => OverridePatternSliceLength, ref _overridePatternSliceLength, value);
		}

		public double				PatternSliceLength
		{
			get => _patternSliceLength;
			set => Set(() => PatternSliceLength, ref _patternSliceLength, value);
		}
		#endregion
	}
}
