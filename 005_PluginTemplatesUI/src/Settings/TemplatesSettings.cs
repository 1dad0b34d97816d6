/*
 * Holds the Templates plug-in's user interface preferences as one settings object whose values can
 * be stored, loaded and copied. Every setting is described twice. A static default and a static
 * AtomicElement tie a field name, that default, and a version 1 XML key with its reader and
 * builder. An instance field starts at the default and is exposed through a property. Property
 * setters go through the inherited Set helper, and three of them also raise change events.
 * CopyFrom takes values from another TemplatesSettings instance and then raises a single general
 * property change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Quaneren.Common.UI;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Templates.Engine.Utilities;

namespace Plugin.Templates.UI.Settings
{
    /// <summary>
    /// Sealed settings class built on UiSettingsBase, which supplies Set and RaisePropertyChanged
    /// since neither is declared here. It implements IAtomicObject through CopyFrom and the
    /// AtomicResolve-marked SettingsSource. Adding a setting follows the same four-part pattern: a
    /// default, an element, a field initialised from the default, and a property whose setter calls
    /// Set with that field.
    /// </summary>
    public sealed class TemplatesSettings : UiSettingsBase, IAtomicObject
    {
        //******************************************************************
        // Fields
        //******************************************************************

        //==================================================================
        // General Settings
        //==================================================================
        public static readonly bool ShowTooltipsDefault = true;
        /// <summary>
        /// Each element's first argument repeats its backing field's name exactly, and the second
        /// supplies the default through a lambda. The AtomicVersion pairs version number 1 with a
        /// key from TemplatesSettingsXml.Constants.V0001, ReadAsBoolean as the reader for this bool
        /// value, and BuildAsIs as the builder.
        /// </summary>
        public static readonly AtomicElement<bool> ShowTooltipsElement = new AtomicElement<bool>("_showToolTips", () => ShowTooltipsDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowTooltips, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
		public static readonly bool EnableAutoSuggestionDefault = true;
        public static readonly AtomicElement<bool> EnableAutoSuggestionElement = new AtomicElement<bool>("_enableAutoSuggestion", () => EnableAutoSuggestionDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.EnableAutoSuggestion, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool SuggestFunctionsDefault = true;
        public static readonly AtomicElement<bool> SuggestFunctionsElement = new AtomicElement<bool>("_suggestFunctions", () => SuggestFunctionsDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.SuggestFunctions, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
		public static readonly bool SuggestVariablesDefault = true;
        public static readonly AtomicElement<bool> SuggestVariablesElement = new AtomicElement<bool>("_suggestVariables", () => SuggestVariablesDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.SuggestVariables, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
		public static readonly bool ContinuousCheckDefault = true;
        public static readonly AtomicElement<bool> ContinuousCheckElement = new AtomicElement<bool>("_continuousCheck", () => ContinuousCheckDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ContinuousCheck, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
		public static readonly bool ShowControlsDefault = true;
        public static readonly AtomicElement<bool> ShowControlsElement = new AtomicElement<bool>("_showControls", () => ShowControlsDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowControls, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool UseCloserDistanceToDistanceDefault = true;
        /// <summary>
        /// The element name here is "_userCloserDistanceToDistance", matching the field of that
        /// spelling rather than the property name UseCloserDistanceToDistance. The vertical and
        /// horizontal variants below follow the same field spelling.
        /// </summary>
        public static readonly AtomicElement<bool> UseCloserDistanceToDistanceElement = new AtomicElement<bool>("_userCloserDistanceToDistance", () => UseCloserDistanceToDistanceDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.UseCloserDistanceToDistance, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ShowControlInfoDefault = true;
        public static readonly AtomicElement<bool> ShowControlInfoElement = new AtomicElement<bool>("_showControlInfo", () => ShowControlInfoDefault,
          new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowControlInfo, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool UseCloserDistanceToVerticalDefault = true;
        public static readonly AtomicElement<bool> UseCloserDistanceToVerticalElement = new AtomicElement<bool>("_userCloserDistanceToVertical", () => UseCloserDistanceToVerticalDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.UseCloserDistanceToVertical, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool UseCloserDistanceToHorizontalDefault = true;
        public static readonly AtomicElement<bool> UseCloserDistanceToHorizontalElement = new AtomicElement<bool>("_userCloserDistanceToHorizontal", () => UseCloserDistanceToHorizontalDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.UseCloserDistanceToHorizontal, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        /// <summary>
        /// The float default of 15 lies inside the 5 to 50 range that MinimumControlArrowSize and
        /// MaximumControlArrowSize report further down.
        /// </summary>
        public static readonly float ControlArrowSizeDefault = 15;
        /// <summary>
        /// The element name is "_controlArrowSizeToHorizontal", which is the field that backs
        /// ControlArrowSize, and ReadAsFloat is used to match the float type.
        /// </summary>
        public static readonly AtomicElement<float> ControlArrowSizeElement = new AtomicElement<float>("_controlArrowSizeToHorizontal", () => ControlArrowSizeDefault,
           new AtomicVersion<float>(1, TemplatesSettingsXml.Constants.V0001.ControlArrowSize, AtomicReader.ReadAsFloat, AtomicBuilder.BuildAsIs)
        );
        /// <summary>
        /// The default label size of 25 lies between the 15 minimum and 40 maximum, and between the
        /// small (15) and medium (30) presets.
        /// </summary>
        public static readonly float ControlLabelSizeDefault = 25;
        /// <summary>
        /// The element name "_controlLabelSizeToHorizontal" is the field that backs
        /// ControlLabelSize.
        /// </summary>
        public static readonly AtomicElement<float> ControlLabelSizeElement = new AtomicElement<float>("_controlLabelSizeToHorizontal", () => ControlLabelSizeDefault,
           new AtomicVersion<float>(1, TemplatesSettingsXml.Constants.V0001.ControlLabelSize, AtomicReader.ReadAsFloat, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ShowCancelConfirmationDefault = true;
        public static readonly AtomicElement<bool> ShowCancelConfirmationElement = new AtomicElement<bool>("_showCancelConfirmation", () => ShowCancelConfirmationDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowCancelConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ShowRemoveVariableConfirmationDefault = true;
        public static readonly AtomicElement<bool> ShowRemoveVariableConfirmationElement = new AtomicElement<bool>("_showRemoveVariableConfirmation", () => ShowRemoveVariableConfirmationDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowRemoveVariableConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        /// <summary>
        /// This is one of only two General defaults that start false; the other is
        /// ConsecutiveControlCreationDefault.
        /// </summary>
        public static readonly bool RemoveControlsWithVariablesDefault = false;
        public static readonly AtomicElement<bool> RemoveControlsWithVariablesElement = new AtomicElement<bool>("_removeControlsWithVariables", () => RemoveControlsWithVariablesDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.RemoveControlsWithVariables, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ConsecutiveControlCreationDefault = false;
        public static readonly AtomicElement<bool> ConsecutiveControlCreationElement = new AtomicElement<bool>("_consecutiveControlCreation", () => ConsecutiveControlCreationDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ConsecutiveControlCreation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ShowRemoveInteriorPointsConfirmationDefault = true;
        public static readonly AtomicElement<bool> ShowRemoveInteriorPointsConfirmationElement = new AtomicElement<bool>("_showRemoveInteriorPointsConfirmation", () => ShowRemoveInteriorPointsConfirmationDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowRemoveInteriorPointsConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ShowOriginalsDefault = true;
        public static readonly AtomicElement<bool> ShowOriginalsElement = new AtomicElement<bool>("_showOriginals", () => ShowOriginalsDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowOriginals, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ShowSeamsDefault = true;
        public static readonly AtomicElement<bool> ShowSeamsElement = new AtomicElement<bool>("_showSeams", () => ShowSeamsDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowSeams, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );
		/// <summary>
		/// Value is the label format used until a saved preference is loaded.
		/// </summary>
		public static readonly ControlLabelFormat ControlLabelFormatDefault = ControlLabelFormat.Value;
        /// <summary>
        /// This is the enum setting, so it uses the generic ReadAsEnum reader closed over
        /// ControlLabelFormat instead of the Boolean or float readers used above.
        /// </summary>
        public static readonly AtomicElement<ControlLabelFormat> ControlLabelFormatElement = new AtomicElement<ControlLabelFormat>(
			"_controlLabelFormat", () => ControlLabelFormatDefault,
           new AtomicVersion<ControlLabelFormat>(1, TemplatesSettingsXml.Constants.V0001.ControlLabelFormat, AtomicReader.ReadAsEnum<ControlLabelFormat>, AtomicBuilder.BuildAsIs)
        );
        public static readonly bool ShowControlLabelUnitsDefault = true;
        public static readonly AtomicElement<bool> ShowControlLabelUnitsElement = new AtomicElement<bool>("_showControlLabelUnits", () => ShowControlLabelUnitsDefault,
           new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.ShowControlLabelUnits, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
		);
        public static readonly bool EnableComplexControlRenderingDefault = true;
        /// <summary>
        /// From here on the elements receive the default value itself rather than a lambda
        /// returning it, so these calls resolve to a different AtomicElement constructor overload
        /// than the ones above.
        /// </summary>
        public static readonly AtomicElement<bool> EnableComplexControlRenderingElement = new AtomicElement<bool>("_enableComplexControlRendering", EnableComplexControlRenderingDefault,
            new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.EnableComplexControlRendering, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		// CreateSetLabel Settings
        public static readonly bool CreateSetLabelDefault = false;
        /// <summary>
        /// The four set-label and placement-group settings all default to false and keep their
        /// backing fields beside their properties rather than in the private members block.
        /// </summary>
        public static readonly AtomicElement<bool> CreateSetLabelElement = new AtomicElement<bool>("_createSetLabel", CreateSetLabelDefault,
			new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.CreateSetLabel, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        public static readonly bool AddVariablesToSetLabelDefault = false;
        public static readonly AtomicElement<bool> AddVariablesToSetLabelElement = new AtomicElement<bool>("_addVariablesToSetLabel", AddVariablesToSetLabelDefault,
			new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.AddVariablesToSetLabel, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        /// <summary>
        /// CreatePlacementGroup and UseSetNameAsGroup read as a pair, but nothing in this class
        /// makes one depend on the other.
        /// </summary>
        public static readonly bool CreatePlacementGroupDefault = false;
        public static readonly AtomicElement<bool> CreatePlacementGroupElement = new AtomicElement<bool>("_createPlacementGroup", CreatePlacementGroupDefault,
			new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.CreatePlacementGroup, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        public static readonly bool UseSetNameAsGroupDefault = false;
        public static readonly AtomicElement<bool> UseSetNameAsGroupElement = new AtomicElement<bool>("_useSetNameAsGroup", UseSetNameAsGroupDefault,
			new AtomicVersion<bool>(1, TemplatesSettingsXml.Constants.V0001.UseSetNameAsGroup, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        //******************************************************************
        // Private Members
        //******************************************************************

        //==================================================================
        // General Settings
        //==================================================================
        private bool _showToolTips = ShowTooltipsDefault;
		/// <summary>
		/// Each backing field starts at its public default, so a fresh instance holds exactly the
		/// defaults until something is assigned, loaded or copied into it.
		/// </summary>
		private bool _enableAutoSuggestion = EnableAutoSuggestionDefault;
		private bool _suggestFunctions = SuggestFunctionsDefault;
		private bool _suggestVariables = SuggestVariablesDefault;
		private bool _continuousCheck = ContinuousCheckDefault;
		private bool _showControls = ShowControlsDefault;
        private bool _userCloserDistanceToDistance = UseCloserDistanceToDistanceDefault;
        private bool _showControlInfo = ShowControlInfoDefault;
        private bool _userCloserDistanceToVertical = UseCloserDistanceToVerticalDefault;
        private bool _userCloserDistanceToHorizontal = UseCloserDistanceToHorizontalDefault;
        private float _controlArrowSizeToHorizontal = ControlArrowSizeDefault;
        private float _controlLabelSizeToHorizontal = ControlLabelSizeDefault;
        private bool _showCancelConfirmation = ShowCancelConfirmationDefault;
        private bool _showRemoveVariableConfirmation = ShowRemoveVariableConfirmationDefault;
		private bool _removeControlsWithVariables = RemoveControlsWithVariablesDefault;
        private bool _consecutiveControlCreation = ConsecutiveControlCreationDefault;
        private bool _showRemoveInteriorPointsConfirmation = ShowRemoveInteriorPointsConfirmationDefault;
        private bool _showOriginals = ShowOriginalsDefault;
        private bool _showSeams = ShowSeamsDefault;
		private ControlLabelFormat _controlLabelFormat = ControlLabelFormatDefault;
        private bool _showControlLabelUnits = ShowControlLabelUnitsDefault;
        private bool _enableComplexControlRendering = EnableComplexControlRenderingDefault;

        //******************************************************************
        // Public Members
        //******************************************************************

        //==================================================================
        // IAtomicObject Implementation
        //==================================================================
        [AtomicResolve]
        public IPresentationSettingsSource SettingsSource
        {
            get { return _settingsSource; }
            // SettingsSource carries the AtomicResolve attribute and has no AtomicElement or
            // default of its own. It still goes through Set like the stored settings.
            set { Set(() => SettingsSource, ref _settingsSource, value); }
        }
        /// <summary>
        /// This is the backing field for SettingsSource, declared after its property and null until
        /// assigned.
        /// </summary>
        private IPresentationSettingsSource _settingsSource;

        //==================================================================
        // General Settings
        //==================================================================
        public bool ShowToolTips
        {
            get { return _showToolTips; }
            set { Set(() => ShowToolTips, ref _showToolTips, value); }
        }
		public bool EnableAutoSuggestion
        {
            get { return _enableAutoSuggestion; }
            // Unlike most setters, this one calls OnEnableAutoSuggestionChanged after Set on every
            // assignment, with no comparison against the previous value. Assigning true when the
            // value is already true still raises EnableAutoSuggestionChanged.
            set { Set(() => EnableAutoSuggestion, ref _enableAutoSuggestion, value); OnEnableAutoSuggestionChanged(); }
        }
        public event EventHandler EnableAutoSuggestionChanged;
        /// <summary>
        /// Raises the event only when at least one handler is attached, passing this instance as
        /// sender and a new EventArgs.
        /// </summary>
        private void OnEnableAutoSuggestionChanged()
        {
            if (EnableAutoSuggestionChanged != null)
                EnableAutoSuggestionChanged(this, new EventArgs());
        }
        public bool SuggestFunctions
        {
            get { return _suggestFunctions; }
            set { Set(() => SuggestFunctions, ref _suggestFunctions, value); }
        }
		public bool SuggestVariables
        {
            get { return _suggestVariables; }
            set { Set(() => SuggestVariables, ref _suggestVariables, value); }
        }
		public bool ContinuousCheck
        {
            get { return _continuousCheck; }
            set { Set(() => ContinuousCheck, ref _continuousCheck, value); }
        }
        public bool ShowControls
        {
            get { return _showControls; }
            set { Set(() => ShowControls, ref _showControls, value); }
        }
        public bool UseCloserDistanceToDistance
        {
            get { return _userCloserDistanceToDistance; }
            set { Set(() => UseCloserDistanceToDistance, ref _userCloserDistanceToDistance, value); }
        }
        public bool ShowControlInfo
        {
            get { return _showControlInfo; }
            set { Set(() => ShowControlInfo, ref _showControlInfo, value); }
        }
        public bool UseCloserDistanceToVertical
        {
            get { return _userCloserDistanceToVertical; }
            set { Set(() => UseCloserDistanceToVertical, ref _userCloserDistanceToVertical, value); }
        }
        public bool UseCloserDistanceToHorizontal
        {
            get { return _userCloserDistanceToHorizontal; }
            set { Set(() => UseCloserDistanceToHorizontal, ref _userCloserDistanceToHorizontal, value); }
        }
        public float ControlArrowSize
        {
            get { return _controlArrowSizeToHorizontal; }
            set { Set(() => ControlArrowSize, ref _controlArrowSizeToHorizontal, value); }
        }
        /// <summary>
        /// These are the bounds for ControlArrowSize, returned as constants. The setter above
        /// stores whatever value it receives and applies no range of its own, so callers must read
        /// these bounds.
        /// </summary>
        public float MinimumControlArrowSize { get { return 5; } }
        public float MaximumControlArrowSize { get { return 50; } }
        /// <summary>
        /// The static presets 10, 25 and 45 all fall inside the 5 to 50 range, and the default of
        /// 15 matches none of them.
        /// </summary>
        public static float ControlArrowSmallSize { get{return 10;} }
        public static float ControlArrowMediumSize { get { return 25; } }
        public static float ControlArrowLargeSize { get { return 45; } }
        public float ControlLabelSize
        {
            get { return _controlLabelSizeToHorizontal; }
            set { Set(() => ControlLabelSize, ref _controlLabelSizeToHorizontal, value); }
        }
        /// <summary>
        /// The label bounds are 15 to 40, and the default of 25 lies inside them. As with the arrow
        /// size, the setter does not enforce this range itself.
        /// </summary>
        public float MinimumControlLabelSize { get { return 15; } }
        public float MaximumControlLabelSize { get { return 40; } }
        /// <summary>
        /// The presets are 15, 30 and 40, so the small preset equals the minimum and the large
        /// preset equals the maximum.
        /// </summary>
        public static float ControlLabelSmallSize { get { return 15; } }
        public static float ControlLabelMediumSize { get { return 30; } }
        public static float ControlLabelLargeSize { get { return 40; } }
        public bool ShowCancelConfirmation
        {
            get { return _showCancelConfirmation; }
            set { Set(() => ShowCancelConfirmation, ref _showCancelConfirmation, value); }
        }
        public bool ShowRemoveVariableConfirmation
        {
            get { return _showRemoveVariableConfirmation; }
            set { Set(() => ShowRemoveVariableConfirmation, ref _showRemoveVariableConfirmation, value); }
        }
		public bool RemoveControlsWithVariables
        {
            get { return _removeControlsWithVariables; }
            set { Set(() => RemoveControlsWithVariables, ref _removeControlsWithVariables, value); }
        }
        public bool ConsecutiveControlCreation
        {
            get { return _consecutiveControlCreation; }
            set { Set(() => ConsecutiveControlCreation, ref _consecutiveControlCreation, value); }
        }
		public bool ShowRemoveInteriorPointsConfirmation
        {
            get { return _showRemoveInteriorPointsConfirmation; }
            set { Set(() => ShowRemoveInteriorPointsConfirmation, ref _showRemoveInteriorPointsConfirmation, value); }
        }
        public bool ShowOriginals
        {
            get { return _showOriginals; }
            set { Set(() => ShowOriginals, ref _showOriginals, value); }
        }
        public bool ShowSeams
        {
            get { return _showSeams; }
            set { Set(() => ShowSeams, ref _showSeams, value); }
        }
        public ControlLabelFormat ControlLabelFormat
        {
            get { return _controlLabelFormat; }
            set
            {
				// Captures the old format before Set, which receives the field by reference. After
				// that call the field alone can no longer show whether the value moved.
				var orig = _controlLabelFormat;
                Set(() => ControlLabelFormat, ref _controlLabelFormat, value);
				// Raises ControlLabelFormatChanged only for a real change. Assigning Value while
				// the setting is already Value raises nothing, and moving from Value to another
				// member raises the event once.
				if (orig != value) OnControlLabelFormatChanged();
			}
        }
		/// <summary>
		/// This event is shared by two properties: ControlLabelFormat raises it on change, and
		/// ShowControlLabelUnits raises it on every assignment.
		/// </summary>
		public event EventHandler ControlLabelFormatChanged;
		private void OnControlLabelFormatChanged()
        {
            if (ControlLabelFormatChanged != null)
                ControlLabelFormatChanged(this, new EventArgs());
        }
		public bool ShowControlLabelUnits
        {
            get { return _showControlLabelUnits; }
            // Also raises ControlLabelFormatChanged, on every assignment and with no change check.
            // A single event therefore tells listeners that either the label format or the unit
            // display may now differ.
            set { Set(() => ShowControlLabelUnits, ref _showControlLabelUnits, value); OnControlLabelFormatChanged(); }
        }
		public bool EnableComplexControlRendering
        {
            get { return _enableComplexControlRendering; }
            set { Set(() => EnableComplexControlRendering, ref _enableComplexControlRendering, value); }
        }

		// CreateSetLabel Settings
        private bool _createSetLabel = CreateSetLabelDefault;
        public bool CreateSetLabel
        {
            get { return _createSetLabel; }
            set { Set(() => CreateSetLabel, ref _createSetLabel, value); }
        }
        private bool _addVariablesToSetLabel = AddVariablesToSetLabelDefault;
        public bool AddVariablesToSetLabel
        {
            get { return _addVariablesToSetLabel; }
            set { Set(() => AddVariablesToSetLabel, ref _addVariablesToSetLabel, value); }
        }
        private bool _createPlacementGroup = CreatePlacementGroupDefault;
        public bool CreatePlacementGroup
        {
            get { return _createPlacementGroup; }
            set { Set(() => CreatePlacementGroup, ref _createPlacementGroup, value); }
        }
        private bool _useSetNameAsGroup = UseSetNameAsGroupDefault;
        public bool UseSetNameAsGroup
        {
            get { return _useSetNameAsGroup; }
            set { Set(() => UseSetNameAsGroup, ref _useSetNameAsGroup, value); }
        }
        //******************************************************************
        // Public Methods
        //******************************************************************

        //==================================================================
        // IAtomicObject Implementation
        //==================================================================
        public void CopyFrom<T>(T dataSource)
        {
            // The as cast yields null when dataSource is not a TemplatesSettings, and that null is
            // passed on, since T carries no constraint. The arguments go dataSource first and this
            // instance second.
            AtomicReflectionUtilities.CopyFrom(dataSource as TemplatesSettings, this);

            // Runs only after the copy has finished, so anything it notifies can already read the
            // copied values.
            RaisePropertyChanged();
        }
    }
}
