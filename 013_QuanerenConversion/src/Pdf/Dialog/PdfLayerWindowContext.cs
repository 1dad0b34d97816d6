/*
 * View model for the layer dialog. It builds one PdfLayerItem per layer name in sorted order, plus
 * a separate item for content outside any layer, each seeded from saved PdfLayerOptions. It
 * handles IsImportingChanged from these items so the view re-reads IsAnyLayerEnabled and the
 * three-state IsAllPdfLayersChecked. The bulk commands act only on items marked IsSelected and use
 * SetIsImporting, raising the two notifications once afterwards. Two import settings are read and
 * written straight through to the shared PdfImportOptions. PdfLayerDialog also uses the static
 * builders to make the same items without a window, and Cleanup detaches the handlers.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Conversion.Pdf.Dialog
{
    public class PdfLayerWindowContext : Core.ObservableObject
    {
        private readonly PdfImportOptions _importOptions;
        private readonly List<PdfLayerItem> _pdfLayerItems = new List<PdfLayerItem>();
        public static readonly object NonLayeredContentSizingGroup = new object();

        public PdfLayerWindowContext(IEnumerable<string> layerNames, IList<PdfLayerOptions> layerOptions, PdfImportOptions importOptions, ToolCollection toolCollection)
        {
            ToolCollection = toolCollection ?? throw new ArgumentNullException(nameof(toolCollection));
            _importOptions = importOptions;
          
            // GetLayerItems is lazy, so items are created here one by one in sorted name order.
            foreach (PdfLayerItem item in GetLayerItems(layerNames, layerOptions, toolCollection))
            {
                item.IsImportingChanged += PdfLayerItem_IsImportingChanged;
                _pdfLayerItems.Add(item);
            }

            // Created after the named items but yielded first by GetAllLayerItems.
            NonLayeredContentItem = GetNonLayeredContentItem(layerOptions, toolCollection);
			NonLayeredContentItem.IsImportingChanged += PdfLayerItem_IsImportingChanged;
        }

        public override void Cleanup()
        {
            // Detaches the handler from every item, including the non-layered one, so the items no
            // longer reference this context.
            _pdfLayerItems.ForEach(i => i.IsImportingChanged -= PdfLayerItem_IsImportingChanged);
            NonLayeredContentItem.IsImportingChanged -= PdfLayerItem_IsImportingChanged;
            base.Cleanup();
        }

        public bool ShowImportOptionsDialog
        {
            get { return _importOptions.ShowImportOptionsDialog; }
            set { _importOptions.ShowImportOptionsDialog = value; }
        }

        /// <summary>
        /// Gets the tool collection for the specific mode.
        /// </summary>
        public ToolCollection ToolCollection { get; }

        public bool GroupPdfPaths
        {
            get { return _importOptions.GroupPdfPaths; }
            set { _importOptions.GroupPdfPaths = value; }
        }

        private static Tool GetToolFromName(ToolCollection toolCollection, PdfLayerOptions defaultOptions)
        {
            // Matches the saved tool name exactly and case-sensitively. A name that matches no
            // tool, such as the empty name given to new layers, falls back to the first Reference
            // tool, then the first Mark tool. A collection with neither kind of tool throws.
            Tool selectedTool = toolCollection.FirstOrDefault(t => t.Name.Equals(defaultOptions.ToolName, StringComparison.Ordinal));

            if (selectedTool == null)
            {
                selectedTool = toolCollection.FirstOrDefault(t => t.ProcessType == ProcessType.Reference)
                               ?? toolCollection.FirstOrDefault(t => t.ProcessType == ProcessType.Mark)
                               ?? throw new InvalidOperationException("Tool collection has no Reference or Mark tool.");
            }

            return selectedTool;
        }

        public IEnumerable<PdfLayerItem> PdfLayerItems => _pdfLayerItems;

        public PdfLayerItem NonLayeredContentItem { get; }

        private void PdfLayerItem_IsImportingChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsAnyLayerEnabled);
            RaisePropertyChanged(() => IsAllPdfLayersChecked);
        }

        public IEnumerable<PdfLayerItem> GetAllLayerItems()
        {
            yield return NonLayeredContentItem;

            foreach (PdfLayerItem item in _pdfLayerItems)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Includes content outside layers, unlike IsAllPdfLayersChecked, which looks only at named
        /// layers.
        /// </summary>
        public bool IsAnyLayerEnabled => NonLayeredContentItem.IsImporting || _pdfLayerItems.Any(i => i.IsImporting);

        public bool? IsAllPdfLayersChecked
        {
            get
            {
                // Returns true when all named layers import, false when none do, and null for a
                // mix; with no named layers, All holds for the empty sequence, so the result is
                // true.
                if (PdfLayerItems.All(i => i.IsImporting))
                {
                    return true;
                }

                if (PdfLayerItems.All(i => !i.IsImporting))
                {
                    return false;
                }

                return null;
            }

            set
            {
                // An indeterminate value counts as unchecked. SetIsImporting raises no event per
                // item, so the two notifications are raised once below.
                PdfLayerItems.ForEach(i => i.SetIsImporting(value ?? false));
                RaisePropertyChanged(() => IsAnyLayerEnabled);
                RaisePropertyChanged(() => IsAllPdfLayersChecked);
            }
        }

        private void ChangeSelectedPdfLayersAsImporting(bool state)
        {
            // Uses SetIsImporting for the same reason as the IsAllPdfLayersChecked setter, then
            // refreshes both summaries.
            PdfLayerItems.Where(i => i.IsSelected).ForEach(i => i.SetIsImporting(state));
            RaisePropertyChanged(() => IsAnyLayerEnabled);
            RaisePropertyChanged(() => IsAllPdfLayersChecked);
        }

        private RelayCommand<bool> _changeSelectedPdfLayersAsImportingCommand;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public RelayCommand<bool> ChangeSelectedPdfLayersAsImportingCommand => _changeSelectedPdfLayersAsImportingCommand ?? (_changeSelectedPdfLayersAsImportingCommand = new RelayCommand<bool>(ChangeSelectedPdfLayersAsImporting));

        private void ChangeSelectedPdfLayersAsFiducials(bool state)
        {
            // Fiducial changes raise no IsImportingChanged, so neither summary property needs
            // refreshing.
            PdfLayerItems.Where(i => i.IsSelected).ForEach(i => i.IsFiducial = state);
        }

        private RelayCommand<bool> _changeSelectedPdfLayersAsFiducialsCommand;

        public RelayCommand<bool> ChangeSelectedPdfLayersAsFiducialsCommand => _changeSelectedPdfLayersAsFiducialsCommand ?? (_changeSelectedPdfLayersAsFiducialsCommand = new RelayCommand<bool>(ChangeSelectedPdfLayersAsFiducials));

        private void ChangeSelectedPdfLayerTool(Tool tool)
        {
            // Assigns the same Tool instance to each selected item.
            PdfLayerItems.Where(i => i.IsSelected).ForEach(i => i.SelectedTool = tool);
        }

        private RelayCommand<Tool> _changeSelectedPdfLayerToolCommand;

        public RelayCommand<Tool> ChangeSelectedPdfLayerToolCommand => _changeSelectedPdfLayerToolCommand ?? (_changeSelectedPdfLayerToolCommand = new RelayCommand<Tool>(ChangeSelectedPdfLayerTool));

        public static PdfLayerItem GetNonLayeredContentItem(IList<PdfLayerOptions> layerOptions, ToolCollection toolCollection)
        {
            // The default entry is the first one whose name is null, empty or whitespace; a list
            // without one throws, which is why ReadOptionsFromFile always adds one.
            PdfLayerOptions defaultOptions = layerOptions.FirstOrDefault(o => string.IsNullOrWhiteSpace(o.LayerName)) ?? throw new InvalidOperationException("No default layer options defined.");
            Tool selectedTool = GetToolFromName(toolCollection, defaultOptions);
            return new PdfLayerItem(defaultOptions.ShouldImport, string.Empty, defaultOptions.IsFiducial, toolCollection, selectedTool);
        }

        public static IEnumerable<PdfLayerItem> GetLayerItems(IEnumerable<string> layerNames, IList<PdfLayerOptions> layerOptions, ToolCollection toolCollection)
        {
            // Names use the default culture-aware string ordering, so the dialog lists layers
            // alphabetically whatever their order in the file.
            foreach (string layerName in layerNames.OrderBy(s => s))
            {
                // The first saved entry with that exact name wins. An unsaved layer defaults to
                // not imported and not fiducial, with an empty tool name that resolves through the
                // Reference or Mark fallback.
                PdfLayerOptions options = layerOptions.FirstOrDefault(o => string.Equals(o.LayerName, layerName, StringComparison.Ordinal)) ?? new PdfLayerOptions
                {
                    LayerName = layerName, ToolName = "", IsFiducial = false, ShouldImport = false
                };

                Tool selectedTool = GetToolFromName(toolCollection, options);
                var item = new PdfLayerItem(options.ShouldImport, options.LayerName, options.IsFiducial, toolCollection, selectedTool);

                yield return item;
            }
        }
    }
}
