/*
 * Stores the plotting, pickup and label-printing preferences as one object that raises change
 * notifications and can be read from and written to XML. Every preference follows the same
 * pattern: a static default, a static AtomicElement that pairs a name string and that default with
 * a version-1 entry holding an XML key, a reader and a builder, and a private field whose property
 * setter goes through the base class's Set helper. The two view-mode flags are computed from
 * PlottingViewMode rather than stored, so its setter announces them as well. Reset writes the
 * defaults back through the same setters, apart from the pickup settings, which are replaced
 * directly on the field.
 */
using System.Collections.Generic;

using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.LabelPrinting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Core.Plotting.CustomData;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Plotting.UI.Pickup;

using PlottingSettingsXml = Quaneren.Plotting.UI.Settings.PlottingSettingsXml;

namespace Quaneren.Plotting.UI
{
    /////////////////////////////////////////////////////////////////

    public class PlottingSettings
        : SettingsBase, IPlottingSettings, ILabelPrintingSettings, IPlottingCommandSettings
    {
        /////////////////////////////////////////////////////////////

        public static readonly bool IsPlacementGroupsVisibleDefault = false;

        /// <summary>
        /// Static readonly fields initialise in textual order, so each Default must stay above the
        /// Element that reads it. Moved above its default, an element would capture the field's
        /// zero value instead: harmless for this false, but the same move for
        /// ProjectedPerimeterScaling would capture 0f instead of 1f. The first argument repeats the
        /// backing field's name exactly.
        /// </summary>
        public static readonly AtomicElement<bool> IsPlacementGroupsVisibleElement = new AtomicElement<bool>
        (
            "_isPlacementGroupsVisible",
            IsPlacementGroupsVisibleDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.IsPlacementGroupsVisible,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        /// <summary>
        /// Instance fields start from the static defaults, which are already set because static
        /// initialisers finish before any instance is built, so a new object holds the same stored
        /// values Reset assigns.
        /// </summary>
        private bool _isPlacementGroupsVisible = IsPlacementGroupsVisibleDefault;
        
        public bool IsPlacementGroupsVisible
        {
            get
            {
                return _isPlacementGroupsVisible;
            }
            set
            {
                // The ref passes the backing field itself, so any write Set makes lands directly
                // in it. The lambda names the property as an expression rather than a string, so
                // renaming the property keeps the two in step.
                Set(() => IsPlacementGroupsVisible, ref _isPlacementGroupsVisible, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly float ProjectedPerimeterScalingDefault = 1f;

        /// <summary>
        /// A value read with ReadAsFloat replaces the 1f default; the setter below stores any float
        /// unchecked, including zero, negatives or NaN.
        /// </summary>
        public static readonly AtomicElement<float> ProjectedPerimeterScalingElement = new AtomicElement<float>
        (
            "_projectedPerimeterScaling",
            ProjectedPerimeterScalingDefault,
            new AtomicVersion<float>
            (
                1,
                PlottingSettingsXml.Constants.V0001.ProjectedPerimeterScaling,
                AtomicReader.ReadAsFloat,
                AtomicBuilder.BuildAsIs
            )
        );

        private float _projectedPerimeterScaling = ProjectedPerimeterScalingDefault;

        public float ProjectedPerimeterScaling
        {
            get
            {
                return _projectedPerimeterScaling;
            }
            set
            {
                Set(() => ProjectedPerimeterScaling, ref _projectedPerimeterScaling, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly bool RecutAllIncompleteCopiesAfterFailedPlotDefault = false;

        /// <summary>
        /// Same single-version layout as the other boolean preferences: version 1, a key from the
        /// V0001 constants, ReadAsBoolean to parse and BuildAsIs to write back.
        /// </summary>
        public static readonly AtomicElement<bool> RecutAllIncompleteCopiesAfterFailedPlotElement = new AtomicElement<bool>
        (
            "_recutAllIncompleteCopiesAfterFailedPlot",
            RecutAllIncompleteCopiesAfterFailedPlotDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.RecutAllIncompleteCopiesAfterFailedPlot,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _recutAllIncompleteCopiesAfterFailedPlot = RecutAllIncompleteCopiesAfterFailedPlotDefault;

        public bool RecutAllIncompleteCopiesAfterFailedPlot
        {
            get
            {
                return _recutAllIncompleteCopiesAfterFailedPlot;
            }
            set
            {
                Set(() => RecutAllIncompleteCopiesAfterFailedPlot, ref _recutAllIncompleteCopiesAfterFailedPlot, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly bool AutoscrollPlottingViewDefault = true;

        /// <summary>
        /// The public static names spell it Autoscroll while the property and the name string spell
        /// it AutoScroll; the string follows the backing field's spelling, not the constant's, so a
        /// search for one spelling misses the other.
        /// </summary>
        public static readonly AtomicElement<bool> AutoscrollPlottingViewElement = new AtomicElement<bool>
        (
            "_autoScrollPlottingView",
            AutoscrollPlottingViewDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.AutoscrollPlottingView,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _autoScrollPlottingView = AutoscrollPlottingViewDefault;

        public bool AutoScrollPlottingView
        {
            get
            {
                return _autoScrollPlottingView;
            }
            set
            {
                Set(() => AutoScrollPlottingView, ref _autoScrollPlottingView, value);
            }
        }

        /// <summary>
        /// With Scrollable as the default, a fresh object reports IsPlottingViewScrollable true and
        /// IsPlottingViewZoomable false.
        /// </summary>
        public static readonly PlottingViewMode PlottingViewModeDefault = PlottingViewMode.Scrollable;

        /// <summary>
        /// ReadAsEnum is generic over the enum type, so the same reader serves NozzleRowOption
        /// further down with its own type argument.
        /// </summary>
        public static readonly AtomicElement<PlottingViewMode> PlottingViewModeElement = new AtomicElement<PlottingViewMode>
        (
            "_plottingViewMode",
            PlottingViewModeDefault,
            new AtomicVersion<PlottingViewMode>
            (
                1,
                PlottingSettingsXml.Constants.V0001.PlottingViewMode,
                AtomicReader.ReadAsEnum<PlottingViewMode>,
                AtomicBuilder.BuildAsIs
            )
        );

        private PlottingViewMode _plottingViewMode = PlottingViewModeDefault;

        public PlottingViewMode PlottingViewMode
        {
            get
            {
                return _plottingViewMode;
            }
            set
            {
                Set(() => PlottingViewMode, ref _plottingViewMode, value);
                // IsPlottingViewScrollable and IsPlottingViewZoomable have no fields or setters of
                // their own, so nothing else announces them; without these two calls, bindings to
                // them would keep showing the old mode after PlottingViewMode changes. Both are
                // raised on every set, after the call to Set.
                RaisePropertyChanged(() => IsPlottingViewScrollable);
                RaisePropertyChanged(() => IsPlottingViewZoomable);
            }
        }

        public bool IsPlottingViewZoomable
        {
            get
            {
                // True only for Zoomable. A mode that is neither Zoomable nor Scrollable leaves both this
                // flag and IsPlottingViewScrollable false.
                return _plottingViewMode == PlottingViewMode.Zoomable;
            }
        }

        public bool IsPlottingViewScrollable
        {
            get
            {
                // True only for Scrollable. This flag depends only on PlottingViewMode, never on
                // the separate AutoScrollPlottingView setting.
                return _plottingViewMode == PlottingViewMode.Scrollable;
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly bool ShowRemoveRecutNestWarningDefault = true;

        /// <summary>
        /// ShowRemoveRecutNestWarning and RemoveRecutNest are separate stored flags, both
        /// defaulting to true; this class does not tie one to the other, so setting either leaves
        /// the other unchanged.
        /// </summary>
        public static readonly AtomicElement<bool> ShowRemoveRecutNestWarningElement = new AtomicElement<bool>
        (
            "_showRemoveRecutNestWarning",
            ShowRemoveRecutNestWarningDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.ShowRemoveRecutNestWarning,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _showRemoveRecutNestWarning = ShowRemoveRecutNestWarningDefault;

        public bool ShowRemoveRecutNestWarning
        {
            get
            {
                return _showRemoveRecutNestWarning;
            }
            set
            {
                Set(() => ShowRemoveRecutNestWarning, ref _showRemoveRecutNestWarning, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly bool RemoveRecutNestDefault = true;

        public static readonly AtomicElement<bool> RemoveRecutNestElement = new AtomicElement<bool>
        (
            "_removeRecutNest",
            RemoveRecutNestDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.RemoveRecutNest,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _removeRecutNest = RemoveRecutNestDefault;

        public bool RemoveRecutNest
        {
            get
            {
                return _removeRecutNest;
            }
            set
            {
                Set(() => RemoveRecutNest, ref _removeRecutNest, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly AtomicElement<List<CustomDataTemplate>> CustomDataElement = new AtomicElement<List<CustomDataTemplate>>
        (
            "_customData",
            () => new List<CustomDataTemplate>(),
            new AtomicVersion<List<CustomDataTemplate>>
            (
                1,
                PlottingSettingsXml.Constants.V0001.CustomData,
                CustomDataXml.Reader.BuildList,
                CustomDataXml.Builder.BuildFromList
            )
        );
        
        /// <summary>
        /// Each instance gets its own new list, matching the factory lambda that CustomDataElement
        /// passes as its default where the other elements pass a single value. The list is read by
        /// CustomDataXml.Reader.BuildList and written by CustomDataXml.Builder.BuildFromList
        /// instead of the atomic reader and builder.
        /// </summary>
        private List<CustomDataTemplate> _customData = new List<CustomDataTemplate>();

        
        /////////////////////////////////////////////////////////////

        
        public List<CustomDataTemplate> CustomData
        {
            get
            {
                return _customData;
            }
            set
            {
                // Replacing the whole list goes through Set, but the getter hands out the live
                // list, so adding or removing items on it changes this object's data without
                // passing through Set.
                Set(() => CustomData, ref _customData, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly CanvasStatisticsSettings PlottingViewCanvasStatisticsSettingsDefault = new CanvasStatisticsSettings();

        /// <summary>
        /// Canvas statistics use their own XML object and element builders instead of the atomic
        /// ones. The plotting view and the pickup view each have a separate default instance,
        /// created once for the type.
        /// </summary>
        public static readonly AtomicElement<CanvasStatisticsSettings> PlottingViewCanvasStatisticsSettingsElement = new AtomicElement<CanvasStatisticsSettings>
        (
            "_plottingViewCanvasStatisticsSettings",
            PlottingViewCanvasStatisticsSettingsDefault,
            new AtomicVersion<CanvasStatisticsSettings>
            (
                1,
                PlottingSettingsXml.Constants.V0001.PlottingViewCanvasStatisticsSettings,
                CanvasStatisticsSettingsXml.ObjectBuilder.BuildObject,
                CanvasStatisticsSettingsXml.ElementBuilder.BuildElement
            )
        );

        /// <summary>
        /// If CanvasStatisticsSettings is a reference type, this field and Reset both point at the
        /// single static default, so every instance not given its own value shares that one object.
        /// </summary>
        private CanvasStatisticsSettings _plottingViewCanvasStatisticsSettings = PlottingViewCanvasStatisticsSettingsDefault;

        public CanvasStatisticsSettings PlottingViewCanvasStatisticsSettings
        {
            get
            {
                return _plottingViewCanvasStatisticsSettings;
            }
            set
            {
                Set(() => PlottingViewCanvasStatisticsSettings, ref _plottingViewCanvasStatisticsSettings, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly CanvasStatisticsSettings PickupViewCanvasStatisticsSettingsDefault = new CanvasStatisticsSettings();

        public static readonly AtomicElement<CanvasStatisticsSettings> PickupViewCanvasStatisticsSettingsElement = new AtomicElement<CanvasStatisticsSettings>
        (
            "_pickupViewCanvasStatisticsSettings",
            PickupViewCanvasStatisticsSettingsDefault,
            new AtomicVersion<CanvasStatisticsSettings>
            (
                1,
                PlottingSettingsXml.Constants.V0001.PickupViewCanvasStatisticsSettings,
                CanvasStatisticsSettingsXml.ObjectBuilder.BuildObject,
                CanvasStatisticsSettingsXml.ElementBuilder.BuildElement
            )
        );

        /// <summary>
        /// Kept apart from the plotting-view statistics, so assigning one view's settings leaves
        /// the other view's settings as they are.
        /// </summary>
        private CanvasStatisticsSettings _pickupViewCanvasStatisticsSettings = PickupViewCanvasStatisticsSettingsDefault;

        public CanvasStatisticsSettings PickupViewCanvasStatisticsSettings
        {
            get
            {
                return _pickupViewCanvasStatisticsSettings;
            }
            set
            {
                Set(() => PickupViewCanvasStatisticsSettings, ref _pickupViewCanvasStatisticsSettings, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public static readonly PickupSettings PickupSettingsDefault = new PickupSettings();

        /// <summary>
        /// The element and field use the concrete PickupSettings type, while the public property
        /// below exposes only IPickupSettings and has no setter.
        /// </summary>
        public static readonly AtomicElement<PickupSettings> PickupSettingsElement = new AtomicElement<PickupSettings>
        (
            "_pickupSettings",
            PickupSettingsDefault,
            new AtomicVersion<PickupSettings>
            (
                1,
                PlottingSettingsXml.Constants.V0001.PickupSettings,
                PickupSettingsXml.ObjectBuilder.BuildObject,
                PickupSettingsXml.ElementBuilder.BuildElement
            )
        );

        private PickupSettings _pickupSettings = PickupSettingsDefault;

        /// <summary>
        /// Callers receive the held object through the interface and cannot swap it, so the private
        /// field changes only inside this class, as Reset does.
        /// </summary>
        public IPickupSettings PickupSettings
        {
            get
            {
                return _pickupSettings;
            }
        }

        public static readonly bool ShowPostPlotDialogDefault = true;

        public static readonly AtomicElement<bool> ShowPostPlotDialogElement = new AtomicElement<bool>
        (
            "_showPostPlotDialog",
            ShowPostPlotDialogDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.ShowPostPlotDialog,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _showPostPlotDialog = ShowPostPlotDialogDefault;

        public bool ShowPostPlotDialog
        {
            get
            {
                return _showPostPlotDialog;
            }
            set
            {
                Set(() => ShowPostPlotDialog, ref _showPostPlotDialog, value);
            }
        }

        /// <summary>
        /// Unlike ShowPostPlotDialog, this flag defaults to false, so both a fresh object and a
        /// Reset leave ShowPlotLog false until it is set.
        /// </summary>
        public static readonly bool ShowPlotLogDefault = false;

        public static readonly AtomicElement<bool> ShowPlotLogElement = new AtomicElement<bool>
        (
            "_showPlotLog",
            ShowPlotLogDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.ShowPlotLog,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _showPlotLog = ShowPlotLogDefault;

        public bool ShowPlotLog
        {
            get
            {
                return _showPlotLog;
            }
            set
            {
                Set(() => ShowPlotLog, ref _showPlotLog, value);
            }
        }

        public static readonly bool CheckForEntitiesTooShortForUndercutDefault = true;

        public static readonly AtomicElement<bool> CheckForEntitiesTooShortForUndercutElement = new AtomicElement<bool>
        (
            "_checkForEntitiesTooShortForUndercut",
            CheckForEntitiesTooShortForUndercutDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.CheckForEntitiesTooShortForUndercut,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _checkForEntitiesTooShortForUndercut = CheckForEntitiesTooShortForUndercutDefault;

        public bool CheckForEntitiesTooShortForUndercut
        {
            get
            {
                return _checkForEntitiesTooShortForUndercut;
            }
            set
            {
                Set(() => CheckForEntitiesTooShortForUndercut, ref _checkForEntitiesTooShortForUndercut, value);
            }
        }

        public static readonly bool ShowTimeToPlotDefault = true;

        public static readonly AtomicElement<bool> ShowTimeToPlotElement = new AtomicElement<bool>
        (
            "_showTimeToPlot",
            ShowTimeToPlotDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.ShowTimeToPlot,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _showTimeToPlot = ShowTimeToPlotDefault;

        public bool ShowTimeToPlot
        {
            get
            {
                return _showTimeToPlot;
            }
            set
            {
                Set(() => ShowTimeToPlot, ref _showTimeToPlot, value);
            }
        }

        /// <summary>
        /// Evaluated once when the type initialises, taking whatever is first in
        /// LabelPrintingUtilities.AvailableTemplates at that moment. If that collection were empty,
        /// the indexing would throw and the type initialiser would fail, leaving the class
        /// unusable; later changes to the collection do not update this default.
        /// </summary>
        public static readonly LabelTemplate SelectedLabelTemplateDefault = LabelPrintingUtilities.AvailableTemplates[0];

        /// <summary>
        /// Label templates are read and written by LabelTemplateXml's own reader and builder rather
        /// than AtomicReader and AtomicBuilder.
        /// </summary>
        public static readonly AtomicElement<LabelTemplate> SelectedLabelTemplateElement = new AtomicElement<LabelTemplate>
        (
            "_selectedLabelTemplate",
            SelectedLabelTemplateDefault,
            new AtomicVersion<LabelTemplate>
            (
                1,
                PlottingSettingsXml.Constants.V0001.SelectedLabelTemplate,
                LabelTemplateXml.Reader.BuildObject,
                LabelTemplateXml.Builder.BuildElement
            )
        );

        private LabelTemplate _selectedLabelTemplate = SelectedLabelTemplateDefault;

        public LabelTemplate SelectedLabelTemplate
        {
            get
            {
                return _selectedLabelTemplate;
            }
            set
            {
                Set(() => SelectedLabelTemplate, ref _selectedLabelTemplate, value);
            }
        }

        /// <summary>
        /// Read with ReadAsInteger; the setter stores any int, so zero or negative values pass
        /// through unchanged.
        /// </summary>
        public static readonly int LastLabelConveyDelayDefault = 5;

        public static readonly AtomicElement<int> LastLabelConveyDelayElement = new AtomicElement<int>
        (
            "_lastLabelConveyDelay",
            LastLabelConveyDelayDefault,
            new AtomicVersion<int>
            (
                1,
                PlottingSettingsXml.Constants.V0001.LastLabelConveyDelay,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs
            )
        );

        private int _lastLabelConveyDelay = LastLabelConveyDelayDefault;

        public int LastLabelConveyDelay
        {
            get
            {
                return _lastLabelConveyDelay;
            }
            set
            {
                Set(() => LastLabelConveyDelay, ref _lastLabelConveyDelay, value);
            }
        }

        public static readonly bool DropGripperWhenPlottingVerticalLinesDefault = false;

        public static readonly AtomicElement<bool> DropGripperWhenPlottingVerticalLinesElement = new AtomicElement<bool>
        (
            "_dropGripperWhenPlottingVerticalLines",
            DropGripperWhenPlottingVerticalLinesDefault,
            new AtomicVersion<bool>
            (
                1,
                PlottingSettingsXml.Constants.V0001.DropGripperWhenPlottingVerticalLines,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _dropGripperWhenPlottingVerticalLines = DropGripperWhenPlottingVerticalLinesDefault;

        public bool DropGripperWhenPlottingVerticalLines
        {
            get
            {
                return _dropGripperWhenPlottingVerticalLines;
            }
            set
            {
                Set(() => DropGripperWhenPlottingVerticalLines, ref _dropGripperWhenPlottingVerticalLines, value);
            }
        }

        /// <summary>
        /// Both is the default row option, so a fresh or reset object selects Both until a value
        /// read through ReadAsEnum replaces it.
        /// </summary>
        public static readonly NozzleRowOption SelectedPrinterNozzleRowDefault = NozzleRowOption.Both;

        public static readonly AtomicElement<NozzleRowOption> SelectedPrinterNozzleRowElement = new AtomicElement<NozzleRowOption>
        (
            "_selectedPrinterNozzleRow",
            SelectedPrinterNozzleRowDefault,
            new AtomicVersion<NozzleRowOption>
            (
                1,
                PlottingSettingsXml.Constants.V0001.SelectedPrinterNozzleRow,
                AtomicReader.ReadAsEnum<NozzleRowOption>,
                AtomicBuilder.BuildAsIs
            )
        );

        private NozzleRowOption _selectedPrinterNozzleRow = SelectedPrinterNozzleRowDefault;

        public NozzleRowOption SelectedPrinterNozzleRow
        {
            get
            {
                return _selectedPrinterNozzleRow;
            }
            set
            {
                Set(() => SelectedPrinterNozzleRow, ref _selectedPrinterNozzleRow, value);
            }
        }

        /////////////////////////////////////////////////////////////

        public void Reset()
        {
            // Assigns through the public setters rather than the fields, so each change goes
            // through Set and the properties' notifications. CustomData is not assigned here, so
            // its list and any templates in it survive a Reset.
            IsPlacementGroupsVisible = IsPlacementGroupsVisibleDefault;
            ProjectedPerimeterScaling = ProjectedPerimeterScalingDefault;
            RecutAllIncompleteCopiesAfterFailedPlot = RecutAllIncompleteCopiesAfterFailedPlotDefault;
            AutoScrollPlottingView = AutoscrollPlottingViewDefault;
            // Resetting the mode also raises IsPlottingViewScrollable and IsPlottingViewZoomable
            // through the setter. With the Scrollable default, scrollable becomes true and
            // zoomable false.
            PlottingViewMode = PlottingViewModeDefault;
            ShowRemoveRecutNestWarning = ShowRemoveRecutNestWarningDefault;
            RemoveRecutNest = RemoveRecutNestDefault;
            // These two assign the shared static default objects back, not new instances.
            PlottingViewCanvasStatisticsSettings = PlottingViewCanvasStatisticsSettingsDefault;
            PickupViewCanvasStatisticsSettings = PickupViewCanvasStatisticsSettingsDefault;
            ShowPostPlotDialog = ShowPostPlotDialogDefault;
            ShowPlotLog = ShowPlotLogDefault;
            CheckForEntitiesTooShortForUndercut = CheckForEntitiesTooShortForUndercutDefault;
            ShowTimeToPlot = ShowTimeToPlotDefault;
            SelectedLabelTemplate = SelectedLabelTemplateDefault;
            LastLabelConveyDelay = LastLabelConveyDelayDefault;
            DropGripperWhenPlottingVerticalLines = DropGripperWhenPlottingVerticalLinesDefault;
            SelectedPrinterNozzleRow = SelectedPrinterNozzleRowDefault;

            // PickupSettings has no setter, so it is restored by writing the field directly; this
            // bypasses Set, and this line raises no change notification for PickupSettings.
            _pickupSettings = PickupSettingsDefault;
        }
    }

}
