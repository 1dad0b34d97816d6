/*
 * Holds five options of the canvas statistics view as properties, each backed by a private field.
 * Each field starts from a public static default. Every setter goes through the inherited Set with
 * an expression naming the property. For persistence, each option also has a static AtomicElement.
 * The element pairs the backing field's name and its default with one version-1 entry. That entry
 * names a V0001 constant, a reader (boolean or string) and the as-is builder.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// The persisted options of the canvas statistics view (see <see cref="CanvasStatistics"/>),
    /// written and read by <see cref="CanvasStatisticsSettingsXml"/> through the atomic elements
    /// below.
    /// </summary>
    public class CanvasStatisticsSettings : ObservableObject
    {
        public bool IsRenderingCanvasStatisticsExpanded
        {
            get => _isRenderingCanvasStatisticsExpanded;
            set => Set(() => IsRenderingCanvasStatisticsExpanded, ref _isRenderingCanvasStatisticsExpanded, value);
        }

        public bool IsSpatialGridStatisticsExpanded
        {
            get => _isSpatialGridStatisticsExpanded;
            set => Set(() => IsSpatialGridStatisticsExpanded, ref _isSpatialGridStatisticsExpanded, value);
        }

        public bool IsCollectingProcessedPrecedingActions
        {
            get => _isCollectingProcessedPrecedingActions;
            set => Set(() => IsCollectingProcessedPrecedingActions, ref _isCollectingProcessedPrecedingActions, value);
        }

        public bool IsProcessedPrecedingActionsInOutputWindow
        {
            get => _isProcessedPrecedingActionsInOutputWindow;
            set => Set(() => IsProcessedPrecedingActionsInOutputWindow, ref _isProcessedPrecedingActionsInOutputWindow, value);
        }

        public string SelectedBreakOnPrecedingActionName
        {
            get => _selectedBreakOnPrecedingActionName;
            set => Set(() => SelectedBreakOnPrecedingActionName, ref _selectedBreakOnPrecedingActionName, value);
        }

        /// <summary>
        /// Instance fields can read the static defaults because all static initializers have run
        /// before any instance is constructed.
        /// </summary>
        private bool _isRenderingCanvasStatisticsExpanded = IsRenderingCanvasStatisticsExpandedDefault;
        private bool _isSpatialGridStatisticsExpanded = IsSpatialGridStatisticsExpandedDefault;
        private bool _isCollectingProcessedPrecedingActions = IsCollectingProcessedPrecedingActionsDefault;
        private bool _isProcessedPrecedingActionsInOutputWindow = IsProcessedPrecedingActionsInOutputWindowDefault;
        private string _selectedBreakOnPrecedingActionName = SelectedBreakOnPrecedingActionNameDefault;

        /// <summary>
        /// These defaults must stay above the element fields. Static initializers run in textual
        /// order, so an element declared first would capture the type default (false, or null for
        /// the string) instead of the value set here.
        /// </summary>
        public static readonly bool IsRenderingCanvasStatisticsExpandedDefault = false;
        public static readonly bool IsSpatialGridStatisticsExpandedDefault = false;
        public static readonly bool IsCollectingProcessedPrecedingActionsDefault = false;
        public static readonly bool IsProcessedPrecedingActionsInOutputWindowDefault = false;
        /// <summary>
        /// The selection starts as the canvas statistics' no-preceding-action name rather than
        /// null.
        /// </summary>
        public static readonly string SelectedBreakOnPrecedingActionNameDefault = CanvasStatistics.NoPrecedingActionName;

        /// <summary>
        /// The element carries the private field's name, not the property's, so renaming the field
        /// changes the name the element is built with.
        /// </summary>
        public static readonly AtomicElement<bool> IsRenderingCanvasStatisticsExpandedElement = new AtomicElement<bool>(
            nameof(_isRenderingCanvasStatisticsExpanded),
            IsRenderingCanvasStatisticsExpandedDefault,
            new AtomicVersion<bool>(1, CanvasStatisticsSettingsXml.Constants.V0001.IsRenderingCanvasStatisticsExpanded, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> IsSpatialGridStatisticsExpandedElement = new AtomicElement<bool>(
            nameof(_isSpatialGridStatisticsExpanded),
            IsSpatialGridStatisticsExpandedDefault,
            new AtomicVersion<bool>(1, CanvasStatisticsSettingsXml.Constants.V0001.IsSpatialGridStatisticsExpanded, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> IsCollectingProcessedPrecedingActionsElement = new AtomicElement<bool>(
            nameof(_isCollectingProcessedPrecedingActions),
            IsCollectingProcessedPrecedingActionsDefault,
            new AtomicVersion<bool>(1, CanvasStatisticsSettingsXml.Constants.V0001.IsCollectingProcessedPrecedingActions, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<bool> IsProcessedPrecedingActionsInOutputWindowElement = new AtomicElement<bool>(
            nameof(_isProcessedPrecedingActionsInOutputWindow),
            IsProcessedPrecedingActionsInOutputWindowDefault,
            new AtomicVersion<bool>(1, CanvasStatisticsSettingsXml.Constants.V0001.IsProcessedPrecedingActionsInOutputWindow, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// This is the only string option, so it is read with ReadAsString. Its element default is
        /// the same value the field starts with.
        /// </summary>
        public static readonly AtomicElement<string> SelectedBreakOnPrecedingActionNameElement = new AtomicElement<string>(
            nameof(_selectedBreakOnPrecedingActionName),
            SelectedBreakOnPrecedingActionNameDefault,
            new AtomicVersion<string>(1, CanvasStatisticsSettingsXml.Constants.V0001.SelectedBreakOnPrecedingActionName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
    }
}
