/*
 * Represents a selectable, observable entry that pairs a layer with a plotting tool for a source
 * collection. Setting IsSelected to true tells the source through AssignPlottingTool, while
 * SetSelectedStateOnly changes the flag without telling it. This lets the source update items'
 * flags without calling back into itself.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Pattern
{
    public class PlottingToolItem : ObservableObject
    {
        #region Variables
        private bool _isSelected;
        /// <summary>
        /// Items start enabled and unselected.
        /// </summary>
        private bool _isEnabled = true;
        #endregion

        #region Constructor
        public PlottingToolItem(IPlottingToolCollectionSource source, Quaneren.Core.Layer layer, Tool tool)
        {
            // The source, layer and tool are all required; a null for any of them throws
            // ArgumentNullException.
            Source = source ?? throw new ArgumentNullException(nameof(source));
            Layer = layer ?? throw new ArgumentNullException(nameof(layer));
            Tool = tool ?? throw new ArgumentNullException(nameof(tool));
        }
        #endregion

        #region Properties
        public IPlottingToolCollectionSource Source { get; }

        public Quaneren.Core.Layer Layer { get; }

        public Tool Tool { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => Set(() => IsEnabled, ref _isEnabled, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                Set(() => IsSelected, ref _isSelected, value);
                // The source is told on every assignment of true, even if the item was already
                // selected; setting false never tells it.
                if (value)
                    Source.AssignPlottingTool(this);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the state but does not perform any action against the Source
        /// </summary>
        /// <param name="state"></param>
        public void SetSelectedStateOnly(bool state)
        {
            // Raises the same change notification as the setter but skips AssignPlottingTool.
            Set(() => IsSelected, ref _isSelected, state);
        }
        #endregion
    }
}
