/*
 * Holds the XML names for the settings file: the root element name, the Version attribute name
 * that AppSettingsXmlBuilder writes on the element it builds, and, in V0001, the element names of
 * format version 1. Each name is made once by XName.Get with no namespace, so it lives in the
 * empty namespace. XName atomization returns the same object for the same string, so these names
 * compare by reference.
 */
using System.Xml.Linq;

namespace Workflow {
  /// <summary>
  /// Changing any string here changes the name that is written or matched, so settings files saved
  /// under the old name would no longer match it.
  /// </summary>
  public static class AppSettingsXmlConstants {
    /// <summary>
    /// Name of the root element of the XML file
    /// </summary>
    public static readonly XName Root = XName.Get("Settings");

    /// <summary>
    /// Name of the version attribute of each element
    /// </summary>
    public static readonly XName Version = XName.Get("Version");

    /// <summary>
    /// Names grouped under format version 1, the only version that the builder and reader in this
    /// document register; the class holds only names, with no values or defaults.
    /// </summary>
    public static class V0001 {
      /// <summary>
      /// Culture and UiCulture are separate names, so the two settings live in distinct elements.
      /// </summary>
      public static readonly XName Culture = XName.Get("Culture");
      public static readonly XName UiCulture = XName.Get("UiCulture");
      public static readonly XName LengthUnits = XName.Get("LengthUnits");
      /// <summary>
      /// Starts with the same text as LengthUnits, but XName equality compares whole names, so the
      /// two never match each other.
      /// </summary>
      public static readonly XName LengthUnitsDigitCount = XName.Get("LengthUnitsDigitCount");
      public static readonly XName AreaUnits = XName.Get("AreaUnits");
      public static readonly XName AngleUnits = XName.Get("AngleUnits");
      /// <summary>
      /// Location, size and maximized state of the main window each get their own name.
      /// </summary>
      public static readonly XName MainWindowLocation = XName.Get("MainWindowLocation");
      public static readonly XName MainWindowSize = XName.Get("MainWindowSize");
      public static readonly XName MainWindowMaximized = XName.Get("MainWindowMaximized");
      public static readonly XName SelectedThemeIndex = XName.Get("SelectedThemeIndex");
      public static readonly XName ShowPatternTooltips = XName.Get("ShowPatternTooltips");
      public static readonly XName HideUnlockDialog = XName.Get("HideUnlockDialog");
      public static readonly XName QueryUpdateFrequency = XName.Get("QueryUpdateFrequency");
      /// <summary>
      /// Spelled ToolTip with a capital T, while ShowPatternTooltips above uses Tooltips; XName
      /// comparison is case-sensitive, so the exact spelling matters.
      /// </summary>
      public static readonly XName ToolTipInitialShowDelay = XName.Get("ToolTipInitialShowDelay");
      public static readonly XName ColumnConfigurationName = XName.Get("ColumnConfigurationName");
      public static readonly XName ShowLoadWorkflowEnvironmentButton = XName.Get("ShowLoadWorkflowEnvironmentButton");
      public static readonly XName DestinationRootFolder = XName.Get("DestinationRootFolder");
      /// <summary>
      /// AutonestSettings has a lower-case n, unlike AutoNestingInterCopySpacing and
      /// AutoNestingEdgeSpacing below; each name must be used exactly as spelled here.
      /// </summary>
      public static readonly XName AutonestSettings = XName.Get("AutonestSettings");
      public static readonly XName ForgeSettings = XName.Get("ForgeSettings");
      public static readonly XName AutoNestingInterCopySpacing = XName.Get("AutoNestingInterCopySpacing");
      public static readonly XName AutoNestingEdgeSpacing = XName.Get("AutoNestingEdgeSpacing");
      public static readonly XName SelectedPlotterId = XName.Get("SelectedPlotterId");
      public static readonly XName DefaultPlotterLength = XName.Get("DefaultPlotterLength");
      public static readonly XName AlignmentLayer = XName.Get("AlignmentLayer");
      public static readonly XName AlignmentDirection = XName.Get("AlignmentDirection");
      public static readonly XName SnapHorizontal = XName.Get("SnapHorizontal");
      public static readonly XName SnapVertical = XName.Get("SnapVertical");
      public static readonly XName EnableAutonesting = XName.Get("EnableAutonesting");
      public static readonly XName ProcessOrdersAutomatically = XName.Get("ProcessOrdersAutomatically");
      public static readonly XName MoveOrdersToDestinationAutomatically = XName.Get("MoveOrdersToDestinationAutomatically");
      public static readonly XName OpenCreatedFilesAutomatically = XName.Get("OpenCreatedFilesAutomatically");
      public static readonly XName CreateProductLabelPattern = XName.Get("CreateProductLabelPattern");
      public static readonly XName ShowNestingOptions = XName.Get("ShowNestingOptions");
      public static readonly XName IncludeEnvironmentInDiagnosticFile = XName.Get("IncludeEnvironmentInDiagnosticFile");
      public static readonly XName IncludeMaterialLibraryInDiagnosticFile = XName.Get("IncludeMaterialLibraryInDiagnosticFile");
      public static readonly XName DefaultTargetBiteSize = XName.Get("DefaultTargetBiteSize");
      public static readonly XName PatternViewMode = XName.Get("PatternViewMode");
      public static readonly XName NestViewMode = XName.Get("NestViewMode");
      /// <summary>
      /// MaterialLibraryServerNames and MaterialLibraryServerName differ only by the trailing s,
      /// and picking the wrong one yields a different element name.
      /// </summary>
      public static readonly XName MaterialLibraryServerNames = XName.Get("MaterialLibraryServerNames");
      public static readonly XName MaterialLibraryServerName = XName.Get("MaterialLibraryServerName");
      public static readonly XName IsTerminatingMaterialLibraryServer = XName.Get("IsTerminatingMaterialLibraryServer");
      public static readonly XName AssignSameColorToOrderIds = XName.Get("AssignSameColorToOrderIds");
      /// <summary>
      /// From here on, each panel has a pair of names, one ending in GridWidth and one in
      /// GridUnitType, and both members of a pair share the panel prefix.
      /// </summary>
      public static readonly XName ProjectFilesPanelGridWidth = XName.Get("ProjectFilesPanelGridWidth");
      public static readonly XName ProjectFilesPanelGridUnitType = XName.Get("ProjectFilesPanelGridUnitType");
      public static readonly XName PatternsPanelGridWidth = XName.Get("PatternsPanelGridWidth");
      public static readonly XName PatternsPanelGridUnitType = XName.Get("PatternsPanelGridUnitType");
      public static readonly XName MaterialsPanelGridWidth = XName.Get("MaterialsPanelGridWidth");
      public static readonly XName MaterialsPanelGridUnitType = XName.Get("MaterialsPanelGridUnitType");
      public static readonly XName ProductPatternsPanelGridWidth = XName.Get("ProductPatternsPanelGridWidth");
      public static readonly XName ProductPatternsPanelGridUnitType = XName.Get("ProductPatternsPanelGridUnitType");
      public static readonly XName ProductPropertiesPanelGridWidth = XName.Get("ProductPropertiesPanelGridWidth");
      public static readonly XName ProductPropertiesPanelGridUnitType = XName.Get("ProductPropertiesPanelGridUnitType");
      public static readonly XName PackageItemsPanelGridWidth = XName.Get("PackageItemsPanelGridWidth");
      public static readonly XName PackageItemsPanelGridUnitType = XName.Get("PackageItemsPanelGridUnitType");
      public static readonly XName PackageDestinationsPanelGridWidth = XName.Get("PackageDestinationsPanelGridWidth");
      public static readonly XName PackageDestinationsPanelGridUnitType = XName.Get("PackageDestinationsPanelGridUnitType");
      public static readonly XName PackageOperationsPanelGridWidth = XName.Get("PackageOperationsPanelGridWidth");
      public static readonly XName PackageOperationsPanelGridUnitType = XName.Get("PackageOperationsPanelGridUnitType");
      public static readonly XName PackageDetailsPanelGridWidth = XName.Get("PackageDetailsPanelGridWidth");
      public static readonly XName PackageDetailsPanelGridUnitType = XName.Get("PackageDetailsPanelGridUnitType");
      /// <summary>
      /// PackageItemPanel here and PackageItemsPanel above are distinct names that differ by one
      /// letter.
      /// </summary>
      public static readonly XName PackageItemPanelGridWidth = XName.Get("PackageItemPanelGridWidth");
      public static readonly XName PackageItemPanelGridUnitType = XName.Get("PackageItemPanelGridUnitType");
      public static readonly XName OrderFilesPanelGridWidth = XName.Get("OrderFilesPanelGridWidth");
      public static readonly XName OrderFilesPanelGridUnitType = XName.Get("OrderFilesPanelGridUnitType");
      public static readonly XName OrderPropertiesPanelGridWidth = XName.Get("OrderPropertiesPanelGridWidth");
      public static readonly XName OrderPropertiesPanelGridUnitType = XName.Get("OrderPropertiesPanelGridUnitType");
      public static readonly XName OrderActionsPanelGridWidth = XName.Get("OrderActionsPanelGridWidth");
      public static readonly XName OrderActionsPanelGridUnitType = XName.Get("OrderActionsPanelGridUnitType");
      /// <summary>
      /// The OrderHistory panels form their own group of five pairs, separate from the OrderFiles,
      /// OrderProperties and OrderActions pairs above.
      /// </summary>
      public static readonly XName OrderHistoryFilesPanelGridWidth = XName.Get("OrderHistoryFilesPanelGridWidth");
      public static readonly XName OrderHistoryFilesPanelGridUnitType = XName.Get("OrderHistoryFilesPanelGridUnitType");
      public static readonly XName OrderHistoryOrdersPanelGridWidth = XName.Get("OrderHistoryOrdersPanelGridWidth");
      public static readonly XName OrderHistoryOrdersPanelGridUnitType = XName.Get("OrderHistoryOrdersPanelGridUnitType");
      public static readonly XName OrderHistoryProductsPanelGridWidth = XName.Get("OrderHistoryProductsPanelGridWidth");
      public static readonly XName OrderHistoryProductsPanelGridUnitType = XName.Get("OrderHistoryProductsPanelGridUnitType");
      public static readonly XName OrderHistoryMaterialsPanelGridWidth = XName.Get("OrderHistoryMaterialsPanelGridWidth");
      public static readonly XName OrderHistoryMaterialsPanelGridUnitType = XName.Get("OrderHistoryMaterialsPanelGridUnitType");
      public static readonly XName OrderHistoryDestinationFilesPanelGridWidth = XName.Get("OrderHistoryDestinationFilesPanelGridWidth");
      public static readonly XName OrderHistoryDestinationFilesPanelGridUnitType = XName.Get("OrderHistoryDestinationFilesPanelGridUnitType");
      /// <summary>
      /// ShowAdditionalColumnTypeConfirmation and the next name share the AdditionalColumnType
      /// wording but are separate elements.
      /// </summary>
      public static readonly XName ShowAdditionalColumnTypeConfirmation = XName.Get("ShowAdditionalColumnTypeConfirmation");
      public static readonly XName AddAdditionalColumnTypeWhenSwitching = XName.Get("AddAdditionalColumnTypeWhenSwitching");
      public static readonly XName OnlyShowOrderPropertyIssues = XName.Get("OnlyShowOrderPropertyIssues");
      public static readonly XName PlacePatternsByProjectLocation = XName.Get("PlacePatternsByProjectLocation");
      public static readonly XName SelectedGroupColumnType = XName.Get("SelectedGroupColumnType");
      public static readonly XName ShowRemoveAllMaterialTreesConfirmation = XName.Get("ShowRemoveAllMaterialTreesConfirmation");
    }
  }
}
