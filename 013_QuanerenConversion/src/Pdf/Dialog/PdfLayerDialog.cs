/*
 * Decides how each PDF layer will be imported, using per-layer settings kept as XML in an app data
 * folder. ShowDialog loads the saved options and then takes one of two paths. If the import
 * options say not to show the dialog, it builds the mappings straight from the saved settings.
 * Otherwise it shows PdfLayerWindow bound to a PdfLayerWindowContext and, when the user confirms,
 * saves their choices and exposes them. LayerMappings is set only on those two paths, so it is
 * meaningful only after ShowDialog returned true. The loaded list always holds at least one entry
 * with an empty layer name, which gives the settings for content outside any layer.
 */
using Quaneren.Conversion.Properties;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Conversion.Pdf.Dialog
{
    public class PdfLayerDialog : Core.ObservableObject
    {
        private readonly List<string> _layerNamesInFile;
        private readonly Core.Plotting.ToolCollection _toolCollection;
        private readonly string _appDataDir;
        private readonly PdfImportOptions _importOptions;

        /// <summary>
        /// Rebuilt on each access from the data folder and the fixed file name.
        /// </summary>
        private string Path => System.IO.Path.Combine(_appDataDir, FileName);

        public const string FileName = "pdf_layer_map.xml";
        private List<PdfLayerOptions> _layerOptions;

        public IEnumerable<PdfLayerItem> LayerMappings { get; private set; }

        public PdfLayerDialog(IEnumerable<string> layerNamesInFile, Core.Plotting.ToolCollection toolCollection, PdfImportOptions options, string appDataDir)
        {
            _layerNamesInFile = new List<string>(layerNamesInFile);
            // A null tool collection throws at once, and a null appDataDir below falls back to the
            // shared data path.
            _toolCollection = new Core.Plotting.ToolCollection(toolCollection ?? throw new ArgumentNullException(nameof(toolCollection)));
            _importOptions = options;
            _appDataDir = appDataDir ?? Core.Constants.QuanerenPatternSmithDataPath;
        }

        public bool ShowDialog()
        {
            // Loaded anew on every call and kept in _layerOptions, which SaveOptionsToFile updates
            // in place, so SaveOptionsToFile must run after this.
            _layerOptions = ReadOptionsFromFile();

            // User did select not to change the settings -> convert directly with predefined options.
            if (!_importOptions.ShowImportOptionsDialog)
            {
                // The non-layered item comes first, the same order GetAllLayerItems yields on the
                // dialog path.
                var layerMappings = new List<PdfLayerItem>
                {
                    PdfLayerWindowContext.GetNonLayeredContentItem(_layerOptions, _toolCollection)
                };
                layerMappings.AddRange(PdfLayerWindowContext.GetLayerItems(_layerNamesInFile, _layerOptions, _toolCollection));
                LayerMappings = layerMappings;

                return true;
            }

            PdfLayerWindowContext context = new PdfLayerWindowContext(_layerNamesInFile, _layerOptions, _importOptions, _toolCollection);

            PdfLayerWindow dialog = new PdfLayerWindow
            {
                DataContext = context,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The override cursor is cleared while the modal window is open and restored after it
            // closes.
            Cursor oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            bool dialogResult = dialog.ShowDialog() ?? false;

            // Items are collected even on cancel but are used only when the result is true.
            List<PdfLayerItem> layerMappingsFromUser = context.GetAllLayerItems().ToList();

            if (dialogResult)
            {
                // Shows the message when no named layer is set to import, even if content outside
                // layers is; the choice is still accepted and saved.
                if (layerMappingsFromUser.TrueForAll(p => p.LayerName.Length == 0 || !p.IsImporting))
                {
                    UniformMessageBox.ShowInformation(Resources.NoFoundLayersSelected);
                }
            }

            Mouse.OverrideCursor = oldCursor;

            if (dialogResult)
            {
                SaveOptionsToFile(layerMappingsFromUser);
                LayerMappings = layerMappingsFromUser;
            }

            return dialogResult;
        }

        public List<PdfLayerOptions> ReadOptionsFromFile()
        {
            var layerOptions = new List<PdfLayerOptions>();

            try
            {
                if (File.Exists(Path))
                {
                    // Any exception, such as a malformed file, is swallowed and leaves the empty
                    // list.
                    layerOptions = Operations.Read<List<PdfLayerOptions>>(Path);
                }
            }
            catch
            {                
            }

            // Ensures an entry with no layer name exists so GetNonLayeredContentItem finds default
            // settings; an absent file ends up as a list holding only that default entry.
            PdfLayerOptions defaultLayerOptions = layerOptions.FirstOrDefault(i => string.IsNullOrEmpty(i.LayerName));

            if (defaultLayerOptions == null)
            {
                defaultLayerOptions = PdfLayerOptions.DefaultLayerOptions();
                layerOptions.Add(defaultLayerOptions);
            }

            return layerOptions;
        }

        public void SaveOptionsToFile(IEnumerable<PdfLayerItem> layerMappingsFromUser)
        {
            foreach (PdfLayerItem layerMapping in layerMappingsFromUser)
            {
                // Entries are matched by exact ordinal layer name and updated, and unknown layers
                // get a new entry; entries for layers not in this PDF are kept, so saved settings
                // build up across files.
                PdfLayerOptions options = _layerOptions.FirstOrDefault(l => string.Equals(l.LayerName, layerMapping.LayerName, StringComparison.Ordinal));

                if (options == null)
                {
                    _layerOptions.Add(new PdfLayerOptions
                                      {
                                          LayerName = layerMapping.LayerName,
                                          ToolName = layerMapping.SelectedTool.Name,
                                          IsFiducial = layerMapping.IsFiducial,
                                          ShouldImport = layerMapping.IsImporting
                                      });
                }
                else
                {
                    options.IsFiducial = layerMapping.IsFiducial;
                    options.ShouldImport = layerMapping.IsImporting;
                    options.ToolName = layerMapping.SelectedTool.Name;
                }
            }

            try
            {
                // Creates the data folder on the first save if it does not exist yet.
                if (!Directory.Exists(_appDataDir))
                {
                    Core.IO.CommonFolderAccess.CreateAppDataFolder(_appDataDir);
                }

                Operations.Write(_layerOptions, Path);
            }
            catch (Exception)
            {
                // If the file can't be saved, we don't want to show an error message.
                // This is optional setting, when loading the file will just use default values.
            }
        }
    }
}
