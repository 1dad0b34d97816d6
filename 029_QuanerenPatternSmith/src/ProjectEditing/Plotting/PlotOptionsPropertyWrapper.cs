/*
 * Presents three sorting flags as bindable boolean properties that read from and write through the
 * sorting options source of a DataSourcesService. Getters query the source's current options on
 * every access and keep no cached copy. Setters push a modified options object back to the source.
 * Updates from that source, or a plotting options change signalled by SettingsManager, raise a
 * property change notification with no property name given.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Data;
using System;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting
{
    public class PlotOptionsPropertyWrapper : ObservableObject
    {
        private readonly DataSourcesService _sourcesService;

        public PlotOptionsPropertyWrapper(DataSourcesService sourcesService)
        {
            // Every property reads and writes through this service's SortingOptionsSource.
            _sourcesService = sourcesService;

            _sourcesService.SortingOptionsSource.Updated += SortingOptionsSource_Updated;

            SettingsManager.PlottingOptionsChanged += SettingsManager_OnPlottingOptionsChanged;
        }

        private void SettingsManager_OnPlottingOptionsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        public bool HorizontalVerticalSortingEnabled
        {
            get { return _sourcesService.SortingOptionsSource.GetOptions().HorizontalVerticalSortingEnabled; }
            set
            {
                // Only the one flag is replaced through With, so the other two keep the values
                // just read; setting this to true leaves RemoveCommonLines and
                // OmitLinesOnMaterialEdge as they were.
                _sourcesService.SortingOptionsSource.Update(_sourcesService.SortingOptionsSource.GetOptions()
                    .With(horizontalVerticalSortingEnable: value));
            }
        }
        public bool RemoveCommonLines
        {
            get { return _sourcesService.SortingOptionsSource.GetOptions().RemoveCommonLines; }
            set
            {
                _sourcesService.SortingOptionsSource.Update(_sourcesService.SortingOptionsSource.GetOptions()
                    .With(removeCommonLines: value));
            }
        }
        public bool OmitLinesOnMaterialEdge
        {
            get { return _sourcesService.SortingOptionsSource.GetOptions().OmitLinesOnMaterialEdge; }
            set
            {
                _sourcesService.SortingOptionsSource.Update(_sourcesService.SortingOptionsSource.GetOptions()
                    .With(omitLinesOnMaterialEdge: value));
            }
        }

        /// <summary>
        /// Reacts to any update of the source, including one made by another holder of the same
        /// service.
        /// </summary>
        private void SortingOptionsSource_Updated(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }
    }
}
