/*
 * Supplies sorting options, caching them in memory and storing them as XML in the app data folder.
 * GetOptions loads the file once, until SettingsManager.SortingOptionsChanged clears the cache,
 * and falls back to DefaultSortingOptions. Update replaces the cache, writes the file and raises
 * Updated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Sorters;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Data
{
    public class SortingOptionsFileSource : ISortingOptionsSource
    {
        public const string FileName = "sortingoptions.xml";

        /// <summary>
        /// Also serves as the sorting options of PriorityListFileSource's default priority list.
        /// </summary>
        public static readonly SortingOptions DefaultSortingOptions = new SortingOptions(SingleColumnSorter.DefaultColumnWidth, ElementOptimization.AllowReversal, CycleOptimization.EnforceInsideOut, MarkSortOrder.Normal, false, new List<HorizontalVerticalSortingOrder>(SortingOptions.DefaultHorizontalVerticalSortingOrder()), 0.001, false, 0.011, false, 118d, 0.5, false, 0.011);

        private SortingOptions _options;
        private readonly string _appDataDir;

        public SortingOptionsFileSource(string appDataDir)
        {
            _appDataDir = appDataDir ?? Quaneren.Core.Constants.QuanerenPatternSmithDataPath;
            SettingsManager.SortingOptionsChanged += SettingsManager_OnSortingOptionsChanged;
        }

        private void SettingsManager_OnSortingOptionsChanged(object sender, EventArgs e)
        {
            _options = null;
        }

        private string XmlFileName => Path.Combine(_appDataDir, FileName);

        public SortingOptions GetOptions()
        {
            if (_options != null)
            {
                return _options;
            }

            var existingFile = File.Exists(XmlFileName);
            if (existingFile)
            {
                try
                {
                    _options = Operations.Read<SortingOptions>(XmlFileName);
                }
                catch (Exception)
                {
                    // A file that cannot be read is deleted. Because the file existed when the
                    // call began, the defaults are not written in its place during this call.
                    _options = null;
                    FileUtilities.DeleteFile(XmlFileName);
                }
            }

            if (_options == null)
            {
                // This is the static instance itself, so the cache and every caller share one
                // object.
                _options = DefaultSortingOptions;
            }

            if (!existingFile)
            {
                Update(_options);
            }

            return _options;
        }

        public event EventHandler Updated;

        public void Update(SortingOptions newSortingOptions)
        {
            // Any exception from creating the folder or writing is swallowed, and Updated is then
            // not raised. The cache keeps the new options either way.
            try
            {
                _options = newSortingOptions;

                if (!Directory.Exists(_appDataDir))
                {
                    CommonFolderAccess.CreateAppDataFolder(_appDataDir);
                }

                Operations.Write(newSortingOptions, XmlFileName);

                Updated?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
            }

        }
    }
}
