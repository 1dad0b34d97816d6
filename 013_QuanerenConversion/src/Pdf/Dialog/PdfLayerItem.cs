/*
 * Holds one row of the layer dialog: a layer name, whether the layer is imported, whether it is a
 * fiducial, and the tool chosen from a shared tool list. Setters go through ObservableObject.Set
 * so the view is notified. IsImporting also raises IsImportingChanged, which PdfLayerWindowContext
 * uses to refresh its summary properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion.Pdf.Dialog
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PdfLayerItem : Core.ObservableObject
    {
        public PdfLayerItem(bool isImporting, string layerName, bool isFiducial, Core.Plotting.ToolCollection toolCollection, Tool selectedTool)
        {
            IsImporting = isImporting;
            LayerName = layerName;
            Tools = toolCollection ?? throw new ArgumentNullException(nameof(toolCollection));
            // A null tool falls back to the first tool in the collection, and First throws when
            // the collection is empty.
            SelectedTool = selectedTool ?? toolCollection.First();
            IsFiducial = isFiducial;
        }

        private bool _isImporting;
        public bool IsImporting
        {
            get => _isImporting;
            set
            {
                Set(() => IsImporting, ref _isImporting, value);
                // Raised on every assignment, even when the value did not change.
                IsImportingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the IsImporting property without raising the IsImportingChanged event.
        /// This should be used when setting multiple items at once.
        /// </summary>
        public void SetIsImporting(bool value)
        {
            Set(() => IsImporting, ref _isImporting, value);
        }

        public event EventHandler IsImportingChanged;

        /// <summary>
        /// Empty for the item that stands for content outside any layer.
        /// </summary>
        public string LayerName { get; }

        private bool _isFiducial;
        public bool IsFiducial
        {
            get => _isFiducial;
            set => Set(() => IsFiducial, ref _isFiducial, value);
        }

        public IEnumerable<Tool> Tools { get; }

        private Tool _selectedTool;
        public Tool SelectedTool
        {
            get => _selectedTool;
            set => Set(() => SelectedTool, ref _selectedTool, value);
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }
    }
}
