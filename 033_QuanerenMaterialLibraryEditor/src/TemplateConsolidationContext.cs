/*
 * Edits one or more material template items as a single form: each getter shows one aggregated
 * value built from every loaded item, and each setter writes the edit to all of them.
 * ConsolidateItems loads the items and rebuilds the derived state: the pattern sub-context, the
 * texture and the change flag. The texture picker keeps a candidate image in
 * SelectedTextureSource, apart from the accepted TextureSource, until it is accepted or cancelled.
 * Accepting a changed texture sets _updateTextures, which AcceptChanges turns into an upload or a
 * removal on the server after pushing changed templates to the library or the workspace. The
 * pattern sub-context reports its edits back through HasChangesChanged.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.MaterialManagement;
using Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using Quaneren.MaterialLibrary.Server;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class TemplateConsolidationContext : MultiItemContext<TemplateItemBase>, ITemplateItem, IServiceProvider
    {
        #region Fields

        /// <summary>
        /// Required in the constructor. It supplies ServerApi, the selected workspace application
        /// item and the SaveTextureAs action used below.
        /// </summary>
        private readonly LibraryWindowContext _windowContext;

        /// <summary>
        /// Indicates whether textures have been modified and should be updated.
        /// </summary>
        private bool _updateTextures;

        #region Texture Picker

        /// <summary>
        /// The accepted texture. It is committed only by AcceptTexture, and reloaded from the items
        /// when they are consolidated or cancelled.
        /// </summary>
        private ImageSource _textureSource;
        /// <summary>
        /// The picker's candidate texture. It diverges from _textureSource while the picker is open
        /// and is reset to it on cancel or reload.
        /// </summary>
        private ImageSource _selectedTextureSource;
        private RelayCommand<ToolTipEventArgs> _toolTipOpeningCommand;
        private bool _isShowingTexturePicker;
        private ReadOnlyCollection<ColorFavorability> _favorableColors;
        private ColorFavorability _selectedFavorableColor;
        private RelayCommand _usePredominantTextureColorCommand;
        private RelayCommand _copyColorHexCodeToClipboardCommand;
        private RelayCommand _browseTextureCommand;
        private RelayCommand<DragEventArgs> _texturePickerDragOverCommand;
        private RelayCommand<DragEventArgs> _texturePickerDropCommand;
        private RelayCommand _clearTextureCommand;
        private RelayCommand _acceptTextureCommand;
        private RelayCommand _cancelTextureCommand;
        private RelayCommand _saveTextureAsCommand;

        #endregion

        #region Apply patterns tab properties

        /// <summary>
        /// Sub-context for the selected pattern type. The Pattern setter unsubscribes and cleans up
        /// the old context whenever this is replaced.
        /// </summary>
        private MultiItemContext _pattern;
        private MaterialPanelPatternItem _selectedPatternItem;

        #endregion

        #region Commands

        private RelayCommand _acceptChangesCommand;
        private RelayCommand _cancelChangesCommand;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateConsolidationContext" /> class.
        /// </summary>
        public TemplateConsolidationContext(LibraryWindowContext windowContext) : base(new List<TemplateItemBase>())
        {
            // Fails fast here, because several commands and AcceptChanges dereference the window
            // context without a null check.
            _windowContext = windowContext ?? throw new ArgumentNullException(nameof(windowContext));

            // AppSettings.Default keeps a reference to this context through this handler until
            // Cleanup removes it.
            AppSettings.Default.LengthUnitsChanged += AppSettings_LengthUnitsChanged;

            // Holds five entries, each pairing a display name and key with a pattern type.
            // SetPropertiesFromItems and GetPatternContext match entries by PatternType, so a new
            // pattern type needs an entry here and a branch in GetPatternContext.
            PatternItems = new List<MaterialPanelPatternItem>
            {
                new MaterialPanelPatternItem(Presentation.Core.Properties.Resources.MaterialPatternSolid,
                    "PatternSolid",
                    typeof(SolidMaterialPattern)),
                new MaterialPanelPatternItem(Presentation.Core.Properties.Resources.MaterialPatternSingleStripes,
                    "PatternStriped",
                    typeof(SingleStripeMaterialPattern)),
                new MaterialPanelPatternItem(Presentation.Core.Properties.Resources.MaterialPatternAlternatingStripes,
                    "PatternAltStriped",
                    typeof(AlternatingStripeMaterialPattern)),
                new MaterialPanelPatternItem(Presentation.Core.Properties.Resources.MaterialPatternVerticalStripes,
                    "PatternVerticalStriped",
                    typeof(VerticalStripeMaterialPattern)),
                new MaterialPanelPatternItem(Presentation.Core.Properties.Resources.MaterialPatternPlaids,
                    "PatternPlaid",
                    typeof(PlaidMaterialPattern))
            }.AsReadOnly();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Undoes the constructor's subscription and cleans up the pattern sub-context before the
        /// base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            AppSettings.Default.LengthUnitsChanged -= AppSettings_LengthUnitsChanged;
            ((ObservableObject) Pattern)?.Cleanup();

            base.Cleanup();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only raises a change notification. No item values are converted here when the length
        /// units change.
        /// </summary>
        protected virtual void AppSettings_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Order matters. Stale validation registrations are dropped first, then the base loads the
        /// items, then the derived state is rebuilt. HasChanges is reset afterwards because
        /// SetPropertiesFromItems sets it to true whenever a known pattern is found.
        /// </summary>
        public override void ConsolidateItems(IReadOnlyList<TemplateItemBase> items = null)
        {
            DisableOnInvalidText.UnregisterTextboxes(TemplateItemBase.MaterialItemValidationKey);

            base.ConsolidateItems(items);

            SetPropertiesFromItems();

            HasChanges = false;

            // ItemType comes from the first item only. A null or empty list gives null.
            ItemType = items?.FirstOrDefault()?.GetType();

            RaisePropertyChanged();
        }

        /// <summary>
        /// Does nothing when no items are loaded. Otherwise it consolidates an empty set and closes
        /// the picker.
        /// </summary>
        public void ClearItems()
        {
            if (ItemCount == 0)
                return;

            ConsolidateItems(null);

            IsShowingTexturePicker = false;
        }

        #endregion

        #region Properties

        public AppSettings SettingsSource => AppSettings.Default;

        #region General Tab Properties

        public string MaterialName
        {
            get => GetAggregatedProperty(i => i.MaterialName, "", "");
            set => SetMultipleProperties(i => i.MaterialName, value);
        }

        /// <summary>
        /// The id can be edited only when exactly one item is loaded.
        /// </summary>
        public bool CanSetMaterialId => ItemCount == 1;

        public string MaterialId
        {
            get => GetAggregatedProperty(i => i.MaterialId, "", "");
            // Blank or whitespace input is ignored, and so is any value while several items are
            // loaded.
            set
            {
                if(string.IsNullOrWhiteSpace(value))
                    return;

                if (CanSetMaterialId)
                {
                    SetMultipleProperties(i => i.MaterialId, value);
                    // Renaming an item that has a texture flags a texture update. AcceptChanges
                    // then maps the old id to the new id when it uploads the texture.
                    _updateTextures |= TextureSource != null;
                }
            }
        }

        public Type ItemType { get; private set; }

        public ImageSource TextureSource
        {
            get => _textureSource;
            set
            {
                Set(() => TextureSource, ref _textureSource, value);
                // IsShowingTexturePreview depends on TextureSource, so its binding is refreshed as
                // well.
                RaisePropertyChanged(() => IsShowingTexturePreview);
            }
        }

        public ImageSource SelectedTextureSource
        {
            get => _selectedTextureSource;
            set
            {
                // Also refreshes HasNoSelectedTexture and the Clear command's enabled state, since
                // both depend on the candidate.
                Set(() => SelectedTextureSource, ref _selectedTextureSource, value);
                RaisePropertyChanged(() => HasNoSelectedTexture);
                ClearTextureCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Loads the texture lazily. It returns early once a texture is loaded; otherwise it takes
        /// the image of the item whose id matches, but only when IsSingularValue accepts the
        /// aggregated id. The picker candidate is then reset to the same image.
        /// </summary>
        private void LoadTexture()
        {
            if (TextureSource != null)
                return;

            string id = MaterialId;
            TextureSource = IsSingularValue(id) ? GetItem(i => i.MaterialId.Equals(id))?.TextureImage : null;
            SelectedTextureSource = TextureSource;
        }

        /// <summary>
        /// Runs when a tooltip opens, so the texture is loaded only when it is first shown.
        /// </summary>
        private void ToolTipOpening(ToolTipEventArgs args)
        {
            LoadTexture();
        }

        public RelayCommand<ToolTipEventArgs> ToolTipOpeningCommand =>
            _toolTipOpeningCommand ?? (_toolTipOpeningCommand = new RelayCommand<ToolTipEventArgs>(ToolTipOpening));

        #region Texture Picker

        public bool HasNoSelectedTexture => _selectedTextureSource == null;

        public bool IsShowingTexturePicker
        {
            get => _isShowingTexturePicker;
            set
            {
                // Opening the picker with no candidate queues BrowseTexture on the dispatcher
                // instead of calling it inline, so the file dialog opens after this setter has
                // finished.
                Set(() => IsShowingTexturePicker, ref _isShowingTexturePicker, value);

                if (!value)
                    return;

                if (SelectedTextureSource == null)
                    Application.Current.Dispatcher?.BeginInvoke(new Action(BrowseTexture));
                else
                {
                    // ColorFavorability.None is always added last. LastOrDefault in
                    // UpdateFavorableColors therefore falls back to "no colour suggestion" when
                    // nothing is within 0.05 of the current colour.
                    UpdateFavorableColors();
                }
            }
        }

        /// <summary>
        /// The preview is hidden while the picker is open, even when a texture is accepted.
        /// </summary>
        public bool IsShowingTexturePreview => TextureSource != null && !_isShowingTexturePicker;

        /// <summary>   Gets or sets the selected color for the template. </summary>
        ///
        /// <value> The selected color. </value>
        public Color SelectedColor
        {
            // A Media color view over Color. The setter converts the value through
            // HSLColor.FromMediaColor, so the Color setter writes it to every item.
            get => Color.Color;
            set
            {
                Color = HSLColor.FromMediaColor(value);
                RaisePropertyChanged(() => SelectedColor);
            }
        }

        public HSLColor Color
        {
            // When the items disagree or none are loaded, the aggregation falls back to
            // transparent values.
            get => GetAggregatedProperty(i => i.Color, HSLColor.Transparent, HSLColor.Transparent);
            set
            {
                SetMultipleProperties(i => i.Color, value);
                RaisePropertyChanged(() => Color);
            }
        }

        public ReadOnlyCollection<ColorFavorability> FavorableColors
        {
            get => _favorableColors;
            set => Set(() => FavorableColors, ref _favorableColors, value);
        }

        public ColorFavorability SelectedFavorableColor
        {
            get => _selectedFavorableColor;
            set => Set(() => SelectedFavorableColor, ref _selectedFavorableColor, value);
        }

        /// <summary>
        /// Reads the accepted TextureSource, not the picker candidate. A null result from the
        /// helper leaves the colour unchanged.
        /// </summary>
        private void UsePredominantTextureColor()
        {
            if (!CanUsePredominantTextureColor() ||
                !(TextureSource is BitmapSource bmpSource))
            {
                return;
            }

            var newColor = ColorFromImageHelper.GetColorFromTexture(bmpSource);

            if (newColor != null)
                SelectedColor = (Color)newColor;
        }

        /// <summary>
        /// Enabled only when the accepted texture is a BitmapSource, which excludes both null and
        /// non-bitmap sources.
        /// </summary>
        private bool CanUsePredominantTextureColor()
        {
            return TextureSource is BitmapSource;
        }

        public RelayCommand UsePredominantTextureColorCommand => _usePredominantTextureColorCommand ??
            (_usePredominantTextureColorCommand = new RelayCommand(UsePredominantTextureColor, CanUsePredominantTextureColor));

        private void CopyColorHexCodeToClipboard()
        {
            // Copies the aggregated colour as an RGB hex string.
            ClipboardEx.SetText(Color.ToRGBHexString());
        }

        public RelayCommand CopyColorHexCodeToClipboardCommand => _copyColorHexCodeToClipboardCommand ??
            (_copyColorHexCodeToClipboardCommand = new RelayCommand(CopyColorHexCodeToClipboard));

        #region Browse Texture

        /// <summary>
        /// Requires SelectedTextureSource to be a BitmapSource. The candidates are the texture's
        /// colours followed by None. The first candidate within 0.05 of the current Color is
        /// selected, or else the trailing None. For example, a current colour close to the
        /// texture's second colour selects that entry.
        /// </summary>
        private void UpdateFavorableColors()
        {
            FavorableColors = ColorFromImageHelper.GetColorsFromTexture((BitmapSource)SelectedTextureSource).Concat(new[] {ColorFavorability.None}).ToList().AsReadOnly();

            SelectedFavorableColor = FavorableColors.FirstOrDefault(f => f.Color.Equals(Color, .05)) ?? FavorableColors.LastOrDefault();
        }

        /// <summary>
        /// Returns null when the file can't be loaded as an image. Formats the predominant-colour
        /// algorithm doesn't support are wrapped as a Bgra32 conversion with a 0.0 alpha threshold.
        /// IgnoreImageCache makes a file at the same path be read again rather than served from the
        /// cache.
        /// </summary>
        private static ImageSource LoadImage(string filePath)
        {
            var imageResult = ImageExtensions.LoadAsImage(filePath,
                BitmapCreateOptions.IgnoreImageCache);

            if (imageResult.Image == null)
                return null;

            if (!MaterialLibraryArchiveManager.IsSupportedFormatForPredominantAlgorithm(imageResult.Image))
            {
                return new FormatConvertedBitmap(imageResult.Image, PixelFormats.Bgra32, imageResult.Image.Palette,
                    0.0);
            }

            return imageResult.Image;
        }

        private void BrowseTexture()
        {
            // The filter lists the extensions that WPF bitmap decoders handle.
            System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog
            {
                #region Supported Extensions

                // Format file filters are listed at: https://msdn.microsoft.com/en-us/library/system.windows.media.imaging.bitmapencoder.aspx#Anchor_0

                Filter =
                    $@"{Properties.Resources.ImageFiles}|*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.wmp;*.gif;*.ico",

                #endregion
                FilterIndex = 1,
                Title = Properties.Resources.OpenImageTitle,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".png"
            };

            // The picker is closed while the dialog is shown. A cancelled dialog leaves it closed.
            IsShowingTexturePicker = false;
            if (openFileDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            try
            {
                SelectedTextureSource = LoadImage(openFileDlg.FileName);

                // Builds the candidates directly instead of calling UpdateFavorableColors, so that
                // the selection rule can differ below.
                FavorableColors = ColorFromImageHelper.GetColorsFromTexture((BitmapSource)SelectedTextureSource).Concat(new[] {ColorFavorability.None})
                    .ToList().AsReadOnly();

                // Runs at Background priority, after the synchronous UpdateFavorableColors
                // triggered by reopening the picker, and overwrites that selection. A white
                // current colour picks the first texture colour; any other colour picks the
                // trailing None.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SelectedFavorableColor = Color == HSLColor.White
                        ? FavorableColors.FirstOrDefault()
                        : FavorableColors.Last();
                }), DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                // On a load failure the error is reported and the previous candidate is kept. The
                // picker is still reopened below.
                UniformMessageBox.ShowError(
                    string.Format(Properties.Resources.FailedLoadingImageFile, openFileDlg.FileName, ex.Message),
                    MessageBoxButton.OK, null);
            }

            // Reopening with a non-null candidate refreshes the favourable colours. If the
            // candidate is still null, the setter queues another browse.
            IsShowingTexturePicker = true;
        }

        /// <summary>
        /// Browsing is allowed only when the aggregated id is a single value, matching the
        /// single-id lookup in LoadTexture.
        /// </summary>
        private bool CanBrowseTexture()
        {
            return IsSingularValue(MaterialId);
        }

        public RelayCommand BrowseTextureCommand =>
            _browseTextureCommand ?? (_browseTextureCommand = new RelayCommand(BrowseTexture, CanBrowseTexture));

        #endregion

        #region Texture Picker

        /// <summary>
        /// Marks the event handled and refuses the drop by default. It is accepted only when the
        /// first dropped path is an existing file, and then every allowed Link, Copy or Move effect
        /// is echoed. File format is not checked here; load errors surface on drop.
        /// </summary>
        private static void TexturePickerDragOver(DragEventArgs e)
        {
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            if (!(e.Data.GetData(DataFormats.FileDrop) is string[] files) || files.Length < 1) return;
            if (!File.Exists(files[0])) return;

            if (e.AllowedEffects.HasFlag(DragDropEffects.Link)) e.Effects |= DragDropEffects.Link;
            if (e.AllowedEffects.HasFlag(DragDropEffects.Copy)) e.Effects |= DragDropEffects.Copy;
            if (e.AllowedEffects.HasFlag(DragDropEffects.Move)) e.Effects |= DragDropEffects.Move;
        }

        public RelayCommand<DragEventArgs> TexturePickerDragOverCommand => _texturePickerDragOverCommand ?? 
        (_texturePickerDragOverCommand = new RelayCommand<DragEventArgs>(TexturePickerDragOver));

        /// <summary>
        /// Uses only the first dropped file. If LoadImage or UpdateFavorableColors throws, the
        /// picker is hidden while the error box is shown, then reopened, which re-runs the reopen
        /// logic for whatever candidate remains.
        /// </summary>
        private void TexturePickerDrop(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            if (!(e.Data.GetData(DataFormats.FileDrop) is string[] files) || files.Length == 0) return;
            if (!File.Exists(files[0])) return;

            try
            {
                SelectedTextureSource = LoadImage(files[0]);

                UpdateFavorableColors();
            }
            catch (Exception ex)
            {
                IsShowingTexturePicker = false;
                UniformMessageBox.ShowError(
                    string.Format(Properties.Resources.FailedLoadingImageFile, files[0], ex.Message),
                    MessageBoxButton.OK, null);

                IsShowingTexturePicker = true;
            }
        }

        public RelayCommand<DragEventArgs> TexturePickerDropCommand => _texturePickerDropCommand ?? 
        (_texturePickerDropCommand = new RelayCommand<DragEventArgs>(TexturePickerDrop));

        #endregion

        #region Clear Texture

        /// <summary>
        /// Clears only the candidate. Accepting afterwards commits a null texture, which
        /// AcceptChanges turns into a texture removal when a single item is loaded.
        /// </summary>
        private void ClearTexture()
        {
            SelectedTextureSource = null;
        }

        /// <summary>
        /// Enabled only while a candidate exists. The SelectedTextureSource setter refreshes this
        /// state.
        /// </summary>
        private bool CanClearTexture()
        {
            return SelectedTextureSource != null;
        }

        public RelayCommand ClearTextureCommand => _clearTextureCommand ??
                                                        (_clearTextureCommand = new RelayCommand(ClearTexture, CanClearTexture));

        #endregion

        #region Accept/Cancel Texture

        private void AcceptTexture()
        {
            IsShowingTexturePicker = false;

            // The texture is flagged for upload only when the picker result is a different object
            // from the current texture. Accepting without a change leaves HasChanges and a pending
            // upload as they were.
            _updateTextures |= TextureSource.References(SelectedTextureSource) == false;
            
            // Once a texture update is flagged, the form counts as changed. An earlier HasChanges
            // is never cleared here.
            HasChanges |= _updateTextures;

            // Committed after the comparison above, which needs the old TextureSource.
            TextureSource = SelectedTextureSource;

            // The picked colour is applied only when the setting is on and the chosen entry has a
            // positive Frequency.
            if (AppSettings.Default.IsAssigningTextureColorToMaterial &&
                SelectedFavorableColor != null &&
                SelectedFavorableColor.Frequency > 0)
            {
                SelectedColor = (Color)SelectedFavorableColor.Color;
            }
        }

        /// <summary>   Gets the accept texture command. </summary>
        ///
        /// <value> The accept texture command. </value>
        public RelayCommand AcceptTextureCommand => 
            _acceptTextureCommand ?? (_acceptTextureCommand = new RelayCommand(AcceptTexture));

        /// <summary>
        /// Discards the candidate by resetting it to the accepted texture. The favourable colours
        /// are left as they were.
        /// </summary>
        private void CancelTexture()
        {
            IsShowingTexturePicker = false;
            SelectedTextureSource = TextureSource;
        }

        /// <summary>   Gets the cancel texture command. </summary>
        ///
        /// <value> The cancel texture command. </value>
        public RelayCommand CancelTextureCommand => 
            _cancelTextureCommand ?? (_cancelTextureCommand = new RelayCommand(CancelTexture));

        #endregion

        #region Save Texture As

        private void SaveTextureAs()
        {
            // Delegates to the window context using the aggregated id. The command is enabled only
            // while a texture is accepted.
            _windowContext.SaveTextureAs(MaterialId);
        }

        private bool CanSaveTextureAs()
        {
            return TextureSource != null;
        }

        public RelayCommand SaveTextureAsCommand =>
            _saveTextureAsCommand ?? (_saveTextureAsCommand = new RelayCommand(SaveTextureAs, CanSaveTextureAs));

        #endregion

        #endregion

        #endregion

        #region Settings Tab Properties

        public string Cost
        {
            // Displayed in the current culture's currency format. Parsing with NumberStyles.Any
            // accepts currency text, so "$12.50" in an en-US culture stores 12.5. Unparsable input
            // is ignored silently.
            get => GetAggregatedString(GetAggregatedProperty(i => i.Cost, -1.0, -1.0), "C", CultureInfo.CurrentCulture);
            set
            {
                if(double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out double cost))
                {
                    SetMultipleProperties(i => i.Cost, cost);
                }
            }
        }

        public MaterialUnit Unit
        {
            get => GetAggregatedProperty(i => i.Unit, MaterialUnit.LinearYards, MaterialUnit.LinearYards);
            set => SetMultipleProperties(i => i.Unit, value);
        }

        public string CopySpacing
        {
            // Spacing and speed values are parsed with the invariant culture through
            // DoubleExtensions.TryParse. Input that fails to parse leaves every item unchanged.
            // The same rule holds for the three properties that follow.
            get => GetAggregatedString(GetAggregatedProperty(i => i.CopySpacing, -1.0, -1.0), null, null);
            set
            {
                if (DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out double spacing))
                {
                    SetMultipleProperties(i => i.CopySpacing, spacing);
                }
            }
        }

        public string EdgeSpacing
        {
            get => GetAggregatedString(GetAggregatedProperty(i => i.EdgeSpacing, -1.0, -1.0), null, null);
            set
            {
                if (DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out double spacing))
                {
                    SetMultipleProperties(i => i.EdgeSpacing, spacing);
                }
            }
        }

        public string MaxCutSpeed
        {
            get => GetAggregatedString(GetAggregatedProperty(i => i.MaxCutSpeed, -1.0, -1.0), null, null);
            set
            {
                if (DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out double speed))
                {
                    SetMultipleProperties(i => i.MaxCutSpeed, speed);
                }
            }
        }

        public string MaxPlotSpeed
        {
            get => GetAggregatedString(GetAggregatedProperty(i => i.MaxPlotSpeed, -1.0, -1.0), null, null);
            set
            {
                if (DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out double speed))
                {
                    SetMultipleProperties(i => i.MaxPlotSpeed, speed);
                }
            }
        }

        #endregion  Settings Tab Properties

        #region Power Settings Tab Properties

        public bool EnablePowerSettings
        {
            // Raises its own change notification so that bindings depending on the toggle refresh.
            get => GetAggregatedProperty(i => i.EnablePowerSettings, false, false);
            set
            {
                SetMultipleProperties(i => i.EnablePowerSettings, value);
                RaisePropertyChanged(() => EnablePowerSettings);
            }
        }

        public string MinimumPower
        {
            // Power is stored as an int but read through a double so it can share the numeric
            // string aggregation.
            get => GetAggregatedString(GetAggregatedProperty(i => (double)i.MinimumPower, -1.0, -1.0), null, null);
            set
            {
                // Values are clamped to 0..100, so "150" stores 100 and "-5" stores 0.
                // int.TryParse rejects "12.5", and such input is ignored. Nothing keeps the
                // minimum below the maximum.
                if (int.TryParse(value, out int minPower))
                {
                    minPower = Math.Max(0, Math.Min(minPower, 100));
                    SetMultipleProperties(i => i.MinimumPower, minPower);
                }
            }
        }

        public string MaximumPower
        {
            // Follows the same clamp and parse rules as MinimumPower.
            get => GetAggregatedString(GetAggregatedProperty(i => (double)i.MaximumPower, -1.0, -1.0), null, null);
            set
            {
                if (int.TryParse(value, out int maxPower))
                {
                    maxPower = Math.Max(0, Math.Min(maxPower, 100));
                    SetMultipleProperties(i => i.MaximumPower, maxPower);
                }
            }
        }

        #endregion Power Settings Tab Properties

        #region Apply Patterns Tab Properties

        public bool PatternHasHorizontalStripes
        {
            get
            {
                // True for single stripes, alternating stripes and plaid. False for solid,
                // vertical stripes or no selection.
                return _selectedPatternItem?.PatternType == typeof(SingleStripeMaterialPattern) ||
                       _selectedPatternItem?.PatternType == typeof(AlternatingStripeMaterialPattern) ||
                       _selectedPatternItem?.PatternType == typeof(PlaidMaterialPattern);
            }
        }

        public MultiItemContext Pattern
        {
            get => _pattern;
            set
            {
                // The old sub-context is unsubscribed and cleaned up before the new one is stored,
                // so only the current context can raise HasChanges.
                if(_pattern != null)
                {
                    _pattern.HasChangesChanged -= PatternHasChangesChanged;
                    _pattern.Cleanup();
                }

                Set(() => Pattern, ref _pattern, value);

                if(_pattern != null)
                {
                    // Edits inside the new sub-context propagate to this context's HasChanges.
                    _pattern.HasChangesChanged += PatternHasChangesChanged;
                }
            }
        }

        private void PatternHasChangesChanged(object sender, bool e)
        {
            // ORs the flag in, so a sub-context reporting false never clears this context's
            // HasChanges.
            HasChanges |= e;
        }

        /// <summary>
        /// Returns null when no pattern is selected. Each item's Pattern is cast to the concrete
        /// class for the selected type, and Cast throws InvalidCastException if any item still
        /// holds another class. For that reason SelectedPatternItem calls UpdatePattern on every
        /// item before building this.
        /// </summary>
        private MultiItemContext GetPatternContext()
        {
            if (_selectedPatternItem == null)
                return null;

            // To force conversion to the correct MultiPatternsContext we'll list the proper pattern subclass
            List<PatternBase> patterns = new List<PatternBase>(GetProperties(i => i.Pattern));

            if (_selectedPatternItem.PatternType == typeof(SolidMaterialPattern))
            {
                return new MultiSolidPatternsContext(this, new List<Solid>(patterns.Cast<Solid>()));
            }
            else if (_selectedPatternItem.PatternType == typeof(SingleStripeMaterialPattern))
            {
                return new MultiSingleStripesPatternsContext(this, new List<SingleStripes>(patterns.Cast<SingleStripes>()));
            }
            else if (_selectedPatternItem.PatternType == typeof(AlternatingStripeMaterialPattern))
            {
                return new MultiAlternatingStripesPatternsContext(this, new List<AlternatingStripes>(patterns.Cast<AlternatingStripes>()));
            }
            else if (_selectedPatternItem.PatternType == typeof(VerticalStripeMaterialPattern))
            {
                return new MultiVerticalStripesPatternsContext(this, new List<VerticalStripes>(patterns.Cast<VerticalStripes>()));
            }
            else if (_selectedPatternItem.PatternType == typeof(PlaidMaterialPattern))
            {
                return new MultiPlaidPatternsContext(this, new List<Plaids>(patterns.Cast<Plaids>()));
            }
            else
            {
                // Should never hit this; a fail-safe
                throw new InvalidOperationException($"Unknown Material Pattern type: {_selectedPatternItem.PatternType}");
            }
        }

        /// <summary>
        /// Every template must be a RollTemplate, or the cast throws. The selection is stored in
        /// the field directly rather than through the SelectedPatternItem setter, so the items'
        /// existing patterns are not replaced.
        /// </summary>
        private void SetPropertiesFromItems()
        {
            Type patternType = GetAggregatedProperty(i => ((RollTemplate)i.Template).Pattern.GetType(), null, null);
            
            MaterialPanelPatternItem selectedPattern = PatternItems.FirstOrDefault(i => i.PatternType == patternType);
            Set(() => SelectedPatternItem, ref _selectedPatternItem, selectedPattern);

            if (_selectedPatternItem != null)
            {
                // Horizontal-stripe patterns force edge spacing to 0 on every item, here as well
                // as in the SelectedPatternItem setter.
                if (PatternHasHorizontalStripes)
                {
                    SetMultipleProperties(i => i.EdgeSpacing, 0);
                    RaisePropertyChanged(() => EdgeSpacing);
                }
                RaisePropertyChanged(() => PatternHasHorizontalStripes);

                Pattern = GetPatternContext();
 
                // Callers such as ConsolidateItems and CancelChanges reset HasChanges to false
                // after this runs.
                HasChanges = true;
            }
            else
            {
                Pattern = null;
            }

            string id = MaterialId;
            // Reloads the texture the same way LoadTexture does, but without its early return, so
            // a stale texture from earlier items is replaced.
            TextureSource = IsSingularValue(id) ? GetItem(i => i.MaterialId.Equals(id))?.TextureImage : null;
            SelectedTextureSource = TextureSource;
        }

        /// <summary>
        /// Fixed at construction and read-only afterwards.
        /// </summary>
        public ReadOnlyCollection<MaterialPanelPatternItem> PatternItems { get; }

        public MaterialPanelPatternItem SelectedPatternItem
        {
            get => _selectedPatternItem;
            set
            {
                // Edge spacing and the stripe flag are updated before the null check, so clearing
                // the selection still refreshes them but leaves Pattern unchanged.
                Set(() => SelectedPatternItem, ref _selectedPatternItem, value);
                if (PatternHasHorizontalStripes)
                {
                    SetMultipleProperties(i => i.EdgeSpacing, 0);
                    RaisePropertyChanged(() => EdgeSpacing);
                }
                RaisePropertyChanged(() => PatternHasHorizontalStripes);

                if (_selectedPatternItem == null)
                    return;

                // Every item switches to the new pattern type before the sub-context is built,
                // which GetPatternContext's casts depend on.
                DoForEach(i => i.UpdatePattern(_selectedPatternItem.PatternType), true);

                Pattern = GetPatternContext();

                HasChanges = true;
            }
        }

        #endregion Apply Patterns Tab Properties

        #endregion

        #region Methods

        #region Texture Picker

        /// <summary>
        /// Recognises a BitmapImage backed by an existing local file, or a FormatConvertedBitmap
        /// wrapping one as LoadImage produces. Any other source, including null, gives false and an
        /// empty path.
        /// </summary>
        private static bool HasBitmapWithLocalPath(ImageSource source, out string localPath)
        {
            switch (source)
            {
                case BitmapImage b when b.UriSource != null && File.Exists(b.UriSource.LocalPath):
                    {
                        localPath = b.UriSource.LocalPath;
                        return true;
                    }
                case FormatConvertedBitmap fcb1 when fcb1.Source is BitmapImage b && b.UriSource != null &&
                                                     File.Exists(b.UriSource.LocalPath):
                    {
                        localPath = b.UriSource.LocalPath;
                        return true;
                    }
            }

            localPath = string.Empty;
            return false;
        }

        /// <summary>
        /// HasChanges is cleared first. Only items whose HasChanges() is true are written back.
        /// </summary>
        public void AcceptChanges()
        {
            HasChanges = false;

            // Captured before templates are updated, so a renamed single item can map its old id
            // to its new one.
            string storedSingleId = Items.Count == 1 ? Items.First().Template.MaterialId : null;

            DoForEach(i =>
            {
                if (!i.HasChanges())
                    return;

                // Read before UpdateTemplateFromProperties, because the library update below is
                // keyed by the id the template had before this edit.
                string oldId = i.Template.MaterialId;

                i.UpdateTemplateFromProperties();

                switch (i)
                {
                    case LibraryTemplateItem _:
                        // If we're adding to the library that means that the material had a blank
                        // id so, when we update we'll have a new material id. we need to use the old id
                        // to that is updated in the library
                        _windowContext.ServerApi?.UpdateMaterialTemplate(oldId, i.Template);
                        break;
                    case WorkspaceTemplateItem _:
                        // Workspace items are pushed to the selected workspace only when one is
                        // selected; otherwise the edit stays local.
                        WorkspaceApplicationItem workspaceItem =
                            this._windowContext.SelectedWorkspaceApplicationItem;

                        if (workspaceItem != null)
                        {
                            string pipeName = workspaceItem.ApplicationPipeName;
                            string workspaceId = workspaceItem.SelectedWorkspaceItem.WorkspaceId;

                            _windowContext.ServerApi?.AddTemplatesToWorkspace(pipeName, workspaceId,
                                new MaterialTemplate[] {i.Template});
                        }

                        break;
                }
            }, false);

            // The texture stage runs only when a texture change or an id change was flagged.
            if (!_updateTextures)
                return;
            
            // A single item maps its old id to its current id, so "A" renamed to "B" gives {"A":
            // "B"}. Several items map each id to itself. Their ids must be distinct, since
            // Dictionary.Add throws on a repeated key.
            var templateReplacements = new Dictionary<string, string>();

            if (Items.Count == 1)
                templateReplacements.Add(storedSingleId, Items.First().MaterialId);
            else
            {
                foreach (TemplateItemBase item in Items)
                {
                    templateReplacements.Add(item.MaterialId, item.MaterialId);
                }
            }

            if (HasBitmapWithLocalPath(TextureSource, out string localPath))
            {
                // Every item gets the accepted image before the file is uploaded.
                DoForEach(i => i.TextureImage = TextureSource, false);

                // The Consolidation edit context is the source of truth for texture images.
                using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(localPath))
                {
                    // If the file can't be opened, the method returns with _updateTextures still
                    // set, so the next accept tries again.
                    if (!result.Success)
                        return;

                    var fileInfo = new FileInfo(localPath);

                    var buffer = new byte[result.Stream.Length];
                    var totalBytesRead = 0;

                    // Read may return fewer bytes than requested, so the loop continues until the
                    // buffer is full or a read returns 0.
                    while (totalBytesRead < result.Stream.Length)
                    {
                        var bytesRead = result.Stream.Read(buffer, totalBytesRead, (int)result.Stream.Length - totalBytesRead);

                        if (bytesRead == 0)
                            break;

                        totalBytesRead += bytesRead;
                    }

                    // Sends the mapping, the file extension (for example ".png") and the raw file
                    // bytes.
                    _windowContext.ServerApi?.UpdateMaterialsTexture(templateReplacements, fileInfo.Extension, buffer);
                }

                // Cleared after the upload call, even when ServerApi is null and nothing was sent.
                _updateTextures = false;
            }
            else if(Items.Count == 1 && TextureSource == null)
            {
                // sets default empty texture

                TemplateItemBase item = Items.First();

                // The local image and timestamp are cleared to match the server-side removal.
                // _updateTextures stays set on this path.
                item.TextureImage = null;
                item.TextureImageTimestamp = "";

                _windowContext.ServerApi?.RemoveMaterialTexture(item.MaterialId);
            }
        }

        /// <summary>
        /// Replaces only the first item's template and marks the form as changed. It does nothing
        /// when no items are loaded.
        /// </summary>
        public void RestoreSelectedItem(MaterialTemplate template)
        {
            TemplateItemBase item = Items.FirstOrDefault();

            if (item == null)
                return;

            item.Template = template;
            HasChanges = true;
        }

        public RelayCommand AcceptChangesCommand => _acceptChangesCommand ??
            (_acceptChangesCommand = new RelayCommand(AcceptChanges));

        /// <summary>
        /// Each item reloads from its template, then the aggregated state is rebuilt. HasChanges is
        /// reset afterwards because SetPropertiesFromItems may set it. _updateTextures is not reset
        /// here.
        /// </summary>
        public void CancelChanges()
        {
            DoForEach(i => i.SetPropertiesFromTemplate(), false);

            SetPropertiesFromItems();

            HasChanges = false;

            RaisePropertyChanged();
        }

        public RelayCommand CancelChangesCommand => _cancelChangesCommand ??
            (_cancelChangesCommand = new RelayCommand(CancelChanges));

        #endregion

        #endregion

        #region IProductionWindow

        /// <summary>
        /// Raised by Focus so that whatever owns this context can bring its view to the front.
        /// </summary>
        public event EventHandler FocusRequested;

        public void Focus()
        {
            FocusRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null for every service type.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return null;
        }

        #endregion
    }
}
