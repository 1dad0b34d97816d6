/*
 * Drives a print preview: print options live in the shared application print settings, the pattern
 * layout and each included nest are rendered to bitmaps, and these are combined with project
 * summary tables into a FixedDocument that can be printed or saved as XPS. BuildDocument compares
 * the live settings with a copy taken at the last build, cancels and tears down any earlier
 * document, and then either lays pages out at once from cached images or starts a background task
 * that first renders the missing ones. The background task hands each bitmap to the UI thread for
 * caching and then queues GeneratePages there. GeneratePages adds the summary pages, fixes the
 * total page count, and then adds the pattern page and one page per included nest. A single
 * CancellationTokenSource, replaced on each rebuild, lets every stage stop early when settings
 * change or Cleanup runs.
 */
using System.Windows.Xps.Packaging;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Printing;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Project;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using SharpDX.Direct2D1;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using OrientationClr = System.Printing.PageOrientation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;


namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// Holds the print options, the image caches and the FixedDocument being built. BuildDocument
    /// is the entry point that rebuilds pages, and Cleanup tears everything down, including the
    /// caches.
    /// </summary>
    public class PrintWindowContext : ObservableObject, IUniformNestImageDataSource
    {
        /// <summary>
        /// Passed to DocumentParameters together with the print ticket's page resolution.
        /// </summary>
        private const double NativeDpi = 96.0;
        /// <summary>
        /// Fallback printable size used by PageSize when the dialog reports an unusable value. In
        /// landscape the two values are swapped, so the width fallback becomes
        /// DefaultPortraitPrintableHeight.
        /// </summary>
        private const double DefaultPortraitPrintableWidth = 816.0;
        private const double DefaultPortraitPrintableHeight = 1056.0;
        /// <summary>
        /// Smallest width or height that counts as valid. It is also reserved from each page side
        /// when the largest margin is worked out, so page content always keeps at least this much
        /// room.
        /// </summary>
        private const double MinimumContentSize = 1;
        /// <summary>
        /// Multiplier on the page content size for high-quality bitmaps. A 700 by 950 content area
        /// renders at 2188 by 2969 pixels after rounding up.
        /// </summary>
        private const double HighQualityImageFactor = 3.125;
        /// <summary>
        /// Height of every summary grid row. GenerateProjectSummaryPages also divides the free page
        /// height by it to find how many rows fit.
        /// </summary>
        public static readonly double ProjectSummaryDataGridRowHeight = 20.0;
        /// <summary>
        /// Gap left under the pattern or material grid when rows of another kind share the same
        /// summary page.
        /// </summary>
        private const double ProjectSummaryDataGridVerticalSpacing = 12.0;
        /// <summary>
        /// Applied to the scalable brushes and used as the stroke width of the pattern-layout
        /// renderer. Nest renders use a fixed stroke of 1.5 instead.
        /// </summary>
        private const float ScalableBrushesStrokeWidthMultiplier = 3.0f;
        /// <summary>
        /// Used to subtract the height of the three empty grids from the measured summary view, so
        /// that only the view's padding remains.
        /// </summary>
        private const int NumberOfDataGridsInProjectSummary = 3;
        /// <summary>
        /// Summaries of the pages made in the current run. Their count enters the page total, and
        /// each one receives PageCount once all summary pages exist.
        /// </summary>
        private readonly List<ProjectSummary> _projectSummaryContexts = new List<ProjectSummary>();
        private readonly ProjectDocument _projectDocument;
        private readonly MaterialLibraryServerApi _materialLibraryServerApi;
        /// <summary>
        /// Pattern layout bitmap per content type, so switching fill on and off can reuse an image
        /// rendered earlier.
        /// </summary>
        private readonly Dictionary<ImageContentType, System.Windows.Media.ImageSource> _patternImages = new Dictionary<ImageContentType, System.Windows.Media.ImageSource>();
        /// <summary>
        /// Nest bitmaps, keyed first by content type and then by nest. An entry for a content type
        /// tells BuildDocument that those nests were already rendered and need no new render.
        /// </summary>
        private readonly Dictionary<ImageContentType, Dictionary<Nest, System.Windows.Media.ImageSource>> _nestImages = new Dictionary<ImageContentType, Dictionary<Nest, System.Windows.Media.ImageSource>>();
        public Dictionary<Nest, List<UniformNestImageCache>> NestImageDictionary { get; } = new Dictionary<Nest, List<UniformNestImageCache>>();
        /// <summary>
        /// Milliseconds used both to yield the UI thread after each page and to poll for snapshot
        /// brushes on the background thread.
        /// </summary>
        private const int WaitForUiUpdateDuration = 10;
        /// <summary>
        /// Kept for the window's lifetime so its print ticket carries the chosen page size and
        /// orientation, and so PageSize can read its printable area.
        /// </summary>
        private readonly System.Windows.Controls.PrintDialog _printDialog;
        /// <summary>
        /// Copy of the settings taken at the last build, or null before the first one.
        /// HasChangedPrintSettings compares against it.
        /// </summary>
        private PrintSettings _currentPrintSettings;

        public static readonly object SharedWidthGroup = new object();
        public static readonly object SharedWidthGroup2 = new object();

        /// <summary>
        /// CleanupDocument replaces this source on every rebuild. Work started earlier keeps its
        /// own token, which stays cancelled, while helpers that read this field directly see the
        /// newest source.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

        private PrintWindowContext(ProjectDocument document, MaterialLibraryServerApi materialLibraryServerApi)
        {
            _projectDocument = document ?? throw new ArgumentNullException(nameof(document));
            _materialLibraryServerApi = materialLibraryServerApi;

            // Materials and PageSizes must exist before the dialog is built, because
            // SelectedPageSize reads PageSizes and the print settings.
            Materials = BuildMaterialItems();
            PageSizes = new ObservableCollection<PaperSizeItem>(GetPrinterNamesAndPaperSize());
            _printDialog = new System.Windows.Controls.PrintDialog
            {
                PrintTicket =
                {
                    PageMediaSize = new System.Printing.PageMediaSize(SelectedPageSize.PageMediaSizeName, SelectedPageSize.Width, SelectedPageSize.Height),
                    PageOrientation = ToPageOrientation(PrintSettings.PageOrientation)
                },
                PageRangeSelection = PageRangeSelection.AllPages,
                UserPageRangeEnabled = true
            };

            // The field is set directly so the IncludeOnlySelectedPatterns setter does not flag a
            // change. The option starts on, and is available at all, only when some pattern was
            // selected as the window opened.
            _includeOnlySelectedPatterns = _projectDocument.ProjectEditor.Patterns.Selected.Any();
            IsIncludeOnlySelectedPatternsEnabled = _includeOnlySelectedPatterns;

            // Runs a full build, because _currentPrintSettings is still null at this point.
            BuildDocument();
        }

        public override void Cleanup()
        {
            // Unlike a rebuild, which keeps the caches, this also drops every cached image after
            // cancelling running work.
            CleanupDocument(true);
        }

        public static PrintWindowContext Get(ProjectDocument document, MaterialLibraryServerApi materialLibraryServerApi)
        {
            // Any exception from construction is swallowed and null is returned, so callers must
            // check the result before use.
            try
            {
                return new PrintWindowContext(document, materialLibraryServerApi);
            }
            catch
            {
                // do nothing
            }

            return null;
        }

        public string DocumentName => _projectDocument.FileNameOnly;

        private static OrientationClr ToPageOrientation(PageOrientation orientation)
        {
            // Maps by position, not by name: the index of the value's name in this app's
            // PageOrientation becomes the numeric value of System.Printing.PageOrientation. The
            // two enums must therefore line up in that order; the name at index 2 becomes the
            // printing orientation whose value is 2.
            var indexOf = Enum.GetNames(typeof(PageOrientation)).IndexOf(orientation.ToString());
            return (OrientationClr)Enum.ToObject(typeof(OrientationClr), indexOf);
        }

        private ReadOnlyCollection<MaterialItem> BuildMaterialItems()
        {
            // Lists only material templates that have at least one nest holding copies. Each
            // MaterialItem still receives every nest of its template, empty ones included.
            return _projectDocument.Project.Materials.Templates
                .Where(t => _projectDocument.Project.GetNests(t).Any(n => n.Copies.Any())) // Don't include any materials that don't have nests
                .Select(t => new MaterialItem(this, t, _projectDocument.Project.GetNests(t), false)).ToList().AsReadOnly();
        }

        public ReadOnlyCollection<MaterialItem> Materials { get; }

        /// <summary>
        /// Every option property reads and writes this shared settings object directly. Edits
        /// therefore land on it at once, before any rebuild happens.
        /// </summary>
        public PrintSettings PrintSettings => AppSettings.Default.PrintSettings;

        private bool _hasChanges;

        public bool HasChanges
        {
            get => _hasChanges;
            // Re-queries ApplyChangesCommand, whose CanExecute returns this flag, so the Apply
            // button follows it.
            set
            {
                _hasChanges = value;
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// True before the first build, and afterwards whenever the live settings differ from the
        /// copy taken at the last build. Setters use it so that undoing an edit, such as ticking a
        /// box and clearing it again, leaves HasChanges false.
        /// </summary>
        public bool HasChangedPrintSettings => _currentPrintSettings == null || !_currentPrintSettings.EqualsOther(PrintSettings);

        public bool IsShowingFullPaths
        {
            get => PrintSettings.IsShowingFullPaths;
            set
            {
                // Header, footer and table options only change the WPF views placed around the
                // images, so these setters leave the image caches alone.
                PrintSettings.IsShowingFullPaths = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => IsShowingFullPaths);
            }
        }

        public bool ShowDataGridRowLines
        {
            get => PrintSettings.ShowDataGridRowLines;
            set
            {
                // Line brushes are resolved at build time and passed in DocumentParameters, so the
                // setter also announces the brush property.
                PrintSettings.ShowDataGridRowLines = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowDataGridRowLines);
                RaisePropertyChanged(() => DataGridRowLineBrush);
            }
        }

        public System.Windows.Media.Brush DataGridRowLineBrush => PrintSettings.ShowDataGridRowLines ?
            Brushes.LightGray : Brushes.Transparent;

        public bool ShowDataGridColumnLines
        {
            get => PrintSettings.ShowDataGridColumnLines;
            set
            {
                PrintSettings.ShowDataGridColumnLines = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowDataGridColumnLines);
                RaisePropertyChanged(() => DataGridColumnLineBrush);
            }
        }

        public System.Windows.Media.Brush DataGridColumnLineBrush => PrintSettings.ShowDataGridColumnLines ?
            Brushes.LightGray : Brushes.Transparent;

        public double LabelFontSize
        {
            get => PrintSettings.LabelFontSize;
            set
            {
                // Clamped to the font size limits of PrintSettings. Labels are drawn into the
                // bitmaps, so the caches are cleared.
                PrintSettings.LabelFontSize = value.MinMax(PrintSettings.MinimumLabelFontSize, PrintSettings.MaximumLabelFontSize);
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => LabelFontSize);
                ClearCachedImages();
            }
        }

        public Alignment LabelAlignment
        {
            get => PrintSettings.LabelAlignment;
            set
            {
                // Label placement is baked into the pattern bitmap, so the cached images are
                // cleared.
                PrintSettings.LabelAlignment = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => LabelAlignment);
                ClearCachedImages();
            }
        }

        public bool IncludeProjectSummary
        {
            // Reads true when any of the three sections is on. Setting it writes all three, and
            // each of those setters raises its own notices and updates HasChanges.
            get => IncludePatternsInProjectSummary || IncludeNestsInProjectSummary || IncludeMaterialsInProjectSummary;
            set
            {
                IncludePatternsInProjectSummary = value;
                IncludeNestsInProjectSummary = value;
                IncludeMaterialsInProjectSummary = value;
            }
        }

        public bool ForceProjectSummaryToPortrait
        {
            get => PrintSettings.ForceProjectSummaryToPortrait;
            set
            {
                // Only affects how summary pages are laid out, so the cached images stay valid.
                PrintSettings.ForceProjectSummaryToPortrait = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ForceProjectSummaryToPortrait);
            }
        }

        public bool IncludePatternsInProjectSummary
        {
            get => PrintSettings.IncludePatternsInProjectSummary;
            set
            {
                PrintSettings.IncludePatternsInProjectSummary = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => IncludePatternsInProjectSummary);
                RaisePropertyChanged(() => IncludeProjectSummary);
            }
        }

        public bool IncludeMaterialsInProjectSummary
        {
            get => PrintSettings.IncludeMaterialsInProjectSummary;
            set
            {
                PrintSettings.IncludeMaterialsInProjectSummary = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => IncludeMaterialsInProjectSummary);
                RaisePropertyChanged(() => IncludeProjectSummary);
            }
        }

        public bool IncludeNestsInProjectSummary
        {
            get => PrintSettings.IncludeNestsInProjectSummary;
            set
            {
                PrintSettings.IncludeNestsInProjectSummary = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => IncludeNestsInProjectSummary);
                RaisePropertyChanged(() => IncludeProjectSummary);
            }
        }

        public bool IncludePatterns
        {
            get => PrintSettings.IncludePatterns;
            set
            {
                // Only decides whether the pattern page is assembled, so the cached images remain
                // usable.
                PrintSettings.IncludePatterns = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => IncludePatterns);
            }
        }

        public bool ShowPatternPageHeader
        {
            get => PrintSettings.ShowPatternPageHeader;
            set
            {
                PrintSettings.ShowPatternPageHeader = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowPatternPageHeader);
            }
        }

        public bool ShowPatternPageFooter
        {
            get => PrintSettings.ShowPatternPageFooter;
            set
            {
                PrintSettings.ShowPatternPageFooter = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowPatternPageFooter);
            }
        }

        private bool _includeOnlySelectedPatterns;

        public bool IncludeOnlySelectedPatterns
        {
            get => _includeOnlySelectedPatterns;
            set
            {
                // Re-setting the current value returns early, so it neither flags a change nor
                // drops the image.
                if (value == _includeOnlySelectedPatterns)
                {
                    return;
                }
                Set(() => IncludeOnlySelectedPatterns, ref _includeOnlySelectedPatterns, value);
                // The flag is not part of PrintSettings, so HasChanges is set outright rather than
                // compared. Only the pattern image depends on the selection, so the nest images
                // stay cached.
                HasChanges = true;
                _patternImages.Clear();
            }
        }

        public bool IsIncludeOnlySelectedPatternsEnabled { get; }

        public bool UsePatternFill
        {
            get => PrintSettings.UsePatternFill;
            set
            {
                // Fill selects the content type used as the cache key, so both variants can stay
                // cached side by side and nothing needs clearing.
                PrintSettings.UsePatternFill = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => UsePatternFill);
            }
        }

        public bool ShowPatternNames
        {
            get => PrintSettings.ShowPatternNames;
            set
            {
                PrintSettings.ShowPatternNames = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowPatternNames);
                // Pattern names are drawn only into the pattern bitmap, so only that cache is
                // cleared.
                _patternImages.Clear();
            }
        }

        public bool IncludeNests
        {
            get => PrintSettings.IncludeNests;
            set
            {
                PrintSettings.IncludeNests = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => IncludeNests);
            }
        }

        public bool ShowNestPageHeader
        {
            get => PrintSettings.ShowNestPageHeader;
            set
            {
                PrintSettings.ShowNestPageHeader = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => PrintSettings.ShowNestPageHeader);
            }
        }

        public bool ShowNestPageFooter
        {
            get => PrintSettings.ShowNestPageFooter;
            set
            {
                PrintSettings.ShowNestPageFooter = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowNestPageFooter);
            }
        }

        public bool UseCopyFill
        {
            get => PrintSettings.UseCopyFill;
            set
            {
                // As with UsePatternFill, the fill choice becomes the nest content type key, so
                // filled and unfilled nest images coexist in the cache.
                PrintSettings.UseCopyFill = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => UseCopyFill);
            }
        }

        public bool ShowCopyNames
        {
            get => PrintSettings.ShowCopyNames;
            set
            {
                // Copy labels are drawn into the nest bitmaps. ClearCachedImages also drops the
                // pattern image.
                PrintSettings.ShowCopyNames = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowCopyNames);
                ClearCachedImages();
            }
        }

        public bool ShowPlacementGroups
        {
            get => PrintSettings.ShowPlacementGroups;
            set
            {
                // Placement group text and the group rendering layer both go into the nest
                // bitmaps, so every cache is cleared.
                PrintSettings.ShowPlacementGroups = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => ShowPlacementGroups);
                ClearCachedImages();
            }
        }

        private static IEnumerable<PaperSizeItem> GetPrinterNamesAndPaperSize()
        {
            // Yields only the named paper sizes of the default printer; sizes with blank names are
            // skipped, and nothing is yielded when no installed printer is the default. The
            // sequence is lazy, and the constructor materialises it once into PageSizes.
            var printDocument = new PrintDocument();
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                printDocument.PrinterSettings.PrinterName = printerName;
                if (!printDocument.PrinterSettings.IsDefaultPrinter)
                {
                    continue;
                }
                foreach (PaperSize printerSettingsPaperSize in printDocument.PrinterSettings.PaperSizes)
                {
                    if (string.IsNullOrWhiteSpace(printerSettingsPaperSize.PaperName))
                    {
                        continue;
                    }
                    yield return new PaperSizeItem(printerSettingsPaperSize);
                }
            }
        }

        public ObservableCollection<PaperSizeItem> PageSizes { get; }

        private PaperSizeItem _selectedPageSize;

        public PaperSizeItem SelectedPageSize
        {
            // Resolved once and then kept. The order is the saved paper kind, then the default
            // kind, then a built-in Letter size when the printer offers neither.
            get => _selectedPageSize ??
                   (_selectedPageSize = PageSizes.FirstOrDefault(s => s.PaperKind == PrintSettings.PaperKind) ??
                                        PageSizes.FirstOrDefault(s => s.PaperKind == PrintSettings.PaperKindDefault) ??
                                        new PaperSizeItem(new PaperSize("Letter", 816, 1056)));
            set
            {
                // Choosing the item that is already selected does nothing, so no change is
                // flagged.
                if (value.References(_selectedPageSize))
                {
                    return;
                }
                // The field is assigned before the margin is clamped, because GetMaximumMarginSize
                // reads SelectedPageSize. The margin is then re-clamped, since a smaller page can
                // make the old margin too large.
                Set(() => SelectedPageSize, ref _selectedPageSize, value);
                PrintSettings.PageMargin = PrintSettings.PageMargin.MinMax(0, GetMaximumMarginSize());
                PrintSettings.PaperKind = value.PaperKind;
                HasChanges = true;
                RaisePropertyChanged(() => PageMargin);
                // The ticket follows the new paper so that the dialog's printable area, and with
                // it PageSize, reflect it.
                _printDialog.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(
                    value.PageMediaSizeName, value.Width, value.Height);
                ClearCachedImages();
            }
        }

        public Size PageSize
        {
            get
            {
                // PrintableAreaWidth and PrintableAreaHeight are affected by the PageOrientation setting.
                // If those values are invalid or inconsistent, return a suitable default portrait page size.
                var printableAreaWidth = _printDialog.PrintableAreaWidth;
                if (printableAreaWidth < MinimumContentSize ||
                    double.IsInfinity(printableAreaWidth) ||
                    double.IsNaN(printableAreaWidth))
                {
                    // In landscape the defaults are swapped: an unusable width falls back to
                    // DefaultPortraitPrintableHeight, giving 1056 instead of 816, and the height
                    // check below mirrors this.
                    printableAreaWidth = SelectedPageOrientation == PageOrientation.Portrait ? DefaultPortraitPrintableWidth : DefaultPortraitPrintableHeight;
                }
                var printableAreaHeight = _printDialog.PrintableAreaHeight;
                if (printableAreaHeight < MinimumContentSize ||
                    double.IsInfinity(printableAreaHeight) ||
                    double.IsNaN(printableAreaHeight))
                {
                    printableAreaHeight = SelectedPageOrientation == PageOrientation.Portrait ? DefaultPortraitPrintableHeight : DefaultPortraitPrintableWidth;
                }
                return new Size(printableAreaWidth, printableAreaHeight);
            }
        }

        private double GetMaximumMarginSize()
        {
            // Takes half of the smaller page dimension after reserving MinimumContentSize, so
            // opposite margins can never meet. A page of 816 by 1056 gives min(815, 1055) / 2 =
            // 407.5.
            var maximumWidth = SelectedPageSize.Width - MinimumContentSize;
            var maximumHeight = SelectedPageSize.Height - MinimumContentSize;
            var minimumDimension = Math.Min(maximumWidth, maximumHeight);
            return minimumDimension / 2;
        }

        private void ClearCachedImages()
        {
            // Empties both caches, so the next BuildDocument finds no image for any content type
            // and renders all of them again.
            _patternImages.Clear();
            foreach (var keyValuePair in _nestImages)
            {
                keyValuePair.Value.Clear();
            }
            _nestImages.Clear();
        }

        public double PageMargin
        {
            get => PrintSettings.PageMargin;
            set
            {
                // Clamped between zero and GetMaximumMarginSize. The margin changes the content
                // size and hence the bitmap size, so the images are cleared.
                PrintSettings.PageMargin = value.MinMax(0, GetMaximumMarginSize());
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => PageMargin);
                ClearCachedImages();
            }
        }

        public PageOrientation SelectedPageOrientation
        {
            get => PrintSettings.PageOrientation;
            set
            {
                PrintSettings.PageOrientation = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => SelectedPageOrientation);
                // Keeps the dialog's ticket in step, so PrintableAreaWidth and PrintableAreaHeight
                // swap for the new orientation.
                _printDialog.PrintTicket.PageOrientation = ToPageOrientation(value);
                ClearCachedImages();

                // "Force to Portrait" only applies to the project summary, which is only relevant in landscape mode
                // If the user switches to portrait, turn off the "Force to Portrait" option
                if (PrintSettings.PageOrientation == PageOrientation.Portrait)
                {
                    ForceProjectSummaryToPortrait = false;
                }
            }
        }

        public ImageQuality SelectedImageQuality
        {
            // The quality choice is available only when the assembly does not target x86, and
            // Low is used otherwise. This probably relates to memory needs, but the code does
            // not say why.
            get => IsImageQualitySelectionEnabled 
                ? PrintSettings.ImageQuality 
                : ImageQuality.Low;
            set
            {
                // The stored value is written even when selection is disabled; the getter still
                // returns Low in that case.
                PrintSettings.ImageQuality = value;
                HasChanges = HasChangedPrintSettings;
                RaisePropertyChanged(() => SelectedImageQuality);
                ClearCachedImages();
            }
        }

        public bool IsImageQualitySelectionEnabled
        {
            get
            {
                // Reads the executing assembly's file metadata on every call. Only an x86 build
                // reports false.
                var assemblyName = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location);
                return assemblyName.ProcessorArchitecture != ProcessorArchitecture.X86;
            }
        }

        private int _pageValue = 1;

        /// <summary>
        /// Running page number. It is reset to 1 when pages are generated and incremented after
        /// each page is added, so each footer shows its own page number.
        /// </summary>
        public int PageValue
        {
            get => _pageValue;
            set => Set(() => PageValue, ref _pageValue, value);
        }

        private int CalculatePageCount()
        {
            // Adds up the summary pages already generated, one pattern page when patterns are
            // included, and one page for each included nest. Two summary pages, patterns on and
            // five included nests give 8. This must run before _projectSummaryContexts is cleared.
            var pageCount = _projectSummaryContexts.Count;
            if (IncludePatterns)
            {
                ++pageCount;
            }
            if (IncludeNests)
            {
                pageCount += Materials.Sum(m => m.Nests.Count(n => n.IsIncluded));
            }
            return pageCount;
        }

        private int _pageCount;

        public int PageCount
        {
            get => _pageCount;
            set => Set(() => PageCount, ref _pageCount, value);
        }

        private bool _isUiEnabled;

        public bool IsUiEnabled
        {
            get => _isUiEnabled;
            // Turned off while a document is built. The progress indicator and the Print and Save
            // commands depend on it, so all of them are refreshed here.
            set
            {
                Set(() => IsUiEnabled, ref _isUiEnabled, value);
                RaisePropertyChanged(() => ProgressVisibility);
                PrintCommand.RaiseCanExecuteChanged();
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Visible while the UI is disabled, that is, while a build is running.
        /// </summary>
        public Visibility ProgressVisibility => _isUiEnabled ? Visibility.Hidden : Visibility.Visible;

        private bool _isProgressIndeterminate = true;

        /// <summary>
        /// Starts indeterminate while images render; GeneratePages turns it off when it starts
        /// adding pages.
        /// </summary>
        public bool IsProgressIndeterminate
        {
            get => _isProgressIndeterminate;
            set => Set(() => IsProgressIndeterminate, ref _isProgressIndeterminate, value);
        }

        private static PageContent BuildPageContent(System.Printing.PageMediaSizeName pageSizeName, Size pageSize, Panel panel, OrientationClr? orientationOverride = null)
        {
            // Wraps a panel in a FixedPage of the full page size. An orientation override gives
            // that page its own print ticket, which lets a portrait summary page sit inside an
            // otherwise landscape document.
            var fixedPage = new FixedPage { Width = pageSize.Width, Height = pageSize.Height };
            if (orientationOverride != null)
            {
                fixedPage.PrintTicket = new System.Printing.PrintTicket
                {
                    PageMediaSize = new System.Printing.PageMediaSize(pageSizeName, pageSize.Width, pageSize.Height),
                    PageOrientation = orientationOverride.Value
                };
            }

            fixedPage.Children.Add(panel);

            var pageContent = new PageContent();
            ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
            return pageContent;
        }

        private IEnumerable<ProjectSummaryItem> GetProjectSummaryItems(DocumentParameters parameters)
        {
            // Rows come in a fixed order. First each pattern, numbered from 1, with its
            // ply-adjusted copy count, and then one totals row when any pattern exists. Next comes
            // one row per material template with its nest count and total copies. Last, for each
            // template, come its nests that hold copies, followed by a totals row for that
            // template.
            if (parameters.IncludePatternsInProjectSummary)
            {
                var patternNumber = 1;
                foreach (var pattern in _projectDocument.Project.Patterns)
                {
                    yield return new ProjectSummaryItem(pattern, patternNumber++, _projectDocument.Project.GetCopyCountPlyAdjusted(pattern));
                }

                if (_projectDocument.Project.Patterns.Any())
                {
                    yield return new ProjectSummaryItem(_projectDocument.Project.Patterns, _projectDocument.Project.Patterns.Sum(p => _projectDocument.Project.GetCopyCountPlyAdjusted(p)));
                }
            }

            if (parameters.IncludeMaterialsInProjectSummary)
            {
                foreach (var materialTemplate in _projectDocument.Project.Materials.Templates)
                {
                    yield return new ProjectSummaryItem(materialTemplate, _projectDocument.Project.GetNestCount(materialTemplate), _projectDocument.Project.GetNests(materialTemplate).Sum(n => n.Copies.Count));
                }
            }
                
            if (parameters.IncludeNestsInProjectSummary)
            {
                var templates = _projectDocument.Project.Materials.Templates;
                foreach (var template in templates)
                {
                    var nests = _projectDocument.Project.GetNests(template);
                    // The index i counts only nests that passed the Where, so with nests A
                    // (empty), B and C, the rows for B and C are numbered 1 and 2.
                    var nestSummaryItems = nests.Where(n => n.Copies.Any()).Select((n, i) => new ProjectSummaryItem(n, i + 1));
                    foreach (var nestSummaryItem in nestSummaryItems)
                    {
                        yield return nestSummaryItem;
                    }
                    // A totals row is added for every template, even one whose nests hold no
                    // copies.
                    yield return new ProjectSummaryItem(nests);
                }
            }
        }

        private async Task AddProjectSummaryPage(DocumentParameters parameters, IEnumerable<ProjectSummaryItem> items)
        {
            // Forcing portrait swaps both sizes, so a landscape page of 1056 by 816 becomes 816 by
            // 1056, and the page is given a portrait ticket.
            var pageSize = parameters.ForceProjectSummaryToPortrait ? new Size(parameters.PageSize.Height, parameters.PageSize.Width) : parameters.PageSize;
            var pageContentSize = parameters.ForceProjectSummaryToPortrait ? new Size(parameters.PageContentSize.Height, parameters.PageContentSize.Width) : parameters.PageContentSize;
            OrientationClr? orientationOverride = parameters.ForceProjectSummaryToPortrait ? OrientationClr.Portrait : (OrientationClr?)null;
            var panel = new Grid
            {
                Margin = parameters.PageMarginThickness,
                Width = pageContentSize.Width,
                Height = pageContentSize.Height
            };

            var fileName = IsShowingFullPaths ? _projectDocument.FileName : _projectDocument.FileNameOnly;
            var itemList = items.ToList();
            // PageValue at this moment is the number of the page being built. PageCount is filled
            // in later, once all pages are counted.
            var projectSummary = new ProjectSummary(parameters, fileName, itemList, PageValue);

            // A grid gets spacing below it only when rows of another kind share the page; a page
            // holding patterns alone has no gap under its only grid.
            var patternDataGridMargin = itemList.All(i => i.Type == ProjectSummaryItemType.Pattern) ?
                new Thickness(0, 0, 0, 0) : new Thickness(0, 0, 0, ProjectSummaryDataGridVerticalSpacing);
            var materialDataGridMargin = itemList.All(i => i.Type == ProjectSummaryItemType.Material) ?
                new Thickness(0, 0, 0, 0) : new Thickness(0, 0, 0, ProjectSummaryDataGridVerticalSpacing);

            var projectSummaryView = new ProjectSummaryView
            {
                DataContext = projectSummary,
                PatternDataGrid = { RowHeight = ProjectSummaryDataGridRowHeight, Margin = patternDataGridMargin },
                MaterialDataGrid = { RowHeight = ProjectSummaryDataGridRowHeight, Margin = materialDataGridMargin },
                NestDataGrid = { RowHeight = ProjectSummaryDataGridRowHeight }
            };
            // Measured and laid out now, so the grids have their final layout before the page is
            // added.
            projectSummaryView.Measure(pageContentSize);
            projectSummaryView.UpdateLayout();

            // A build cancelled by this point adds no page and records no summary.
            if (_cts.IsCancellationRequested)
            {
                return;
            }

            panel.Children.Add(projectSummaryView);
            Document.Pages.Add(BuildPageContent(parameters.PageSizeName, pageSize, panel, orientationOverride));
            PageValue++;
            // Kept so that GeneratePages can set its page total once every page has been counted.
            _projectSummaryContexts.Add(projectSummary);
            // Lets the UI thread refresh between pages.
            await Task.Delay(WaitForUiUpdateDuration);
        }

        private async Task GenerateProjectSummaryPages(DocumentParameters parameters)
        {
            // Works out from an empty summary view how many rows fit on a page, then splits the
            // rows into pages. With a content height of 1000, an empty view 160 high and an empty
            // grid 40 high, the padding is 160 - 3 * 40 = 40, the usable space is floor(1000 - 40)
            // = 960, and the first estimate is floor((960 - 40) / 20) = 46 rows.
            var token = _cts.Token;
            var pageContentSize = parameters.ForceProjectSummaryToPortrait ? new Size(parameters.PageContentSize.Height, parameters.PageContentSize.Width) : parameters.PageContentSize;
            var projectSummaryView = new ProjectSummaryView();
            projectSummaryView.Measure(pageContentSize);
            projectSummaryView.PatternDataGrid.Measure(pageContentSize);
            var emptyDataGridHeight = projectSummaryView.PatternDataGrid.DesiredSize.Height;
            var totalPaddingLength = projectSummaryView.DesiredSize.Height - (NumberOfDataGridsInProjectSummary * emptyDataGridHeight);
            var availableVerticalSpace = Math.Floor(pageContentSize.Height - totalPaddingLength); // Account for margin
            var maximumItemCount = (int)Math.Floor((availableVerticalSpace - emptyDataGridHeight) / ProjectSummaryDataGridRowHeight);
            var remainingItems = GetProjectSummaryItems(parameters).ToList();
            while (remainingItems.Count > 0 && !token.IsCancellationRequested)
            {
                // The estimate only shows which row types land on the page. Each type needs its
                // own empty grid height, so with two types the page takes floor((960 - 2 * 40) /
                // 20) = 44 rows and the rest carry over to the next page.
                var itemGroups = remainingItems.Take(maximumItemCount).GroupBy(i => i.Type).ToList();
                var itemCount = (int)Math.Floor((availableVerticalSpace - emptyDataGridHeight * itemGroups.Count) / ProjectSummaryDataGridRowHeight);
                await AddProjectSummaryPage(parameters, remainingItems.Take(itemCount));
                // Math.Min keeps RemoveRange inside the list on the last, partly filled page.
                remainingItems.RemoveRange(0, Math.Min(remainingItems.Count, itemCount));
            }
        }

        private static Panel BuildPagePanel(UIElement header, UIElement content, UIElement footer, DocumentParameters parameters)
        {
            // The header and footer rows size to their content, and the middle row takes the rest,
            // so a missing header or footer gives its space to the image.
            var panel = new Grid
            {
                Margin = parameters.PageMarginThickness,
                Width = parameters.PageContentSize.Width,
                Height = parameters.PageContentSize.Height
            };
            panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            panel.RowDefinitions.Add(new RowDefinition());
            panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            if (header != null)
            {
                Grid.SetRow(header, 0);
                panel.Children.Add(header);
            }

            Grid.SetRow(content, 1);
            panel.Children.Add(content);

            if (footer != null)
            {
                Grid.SetRow(footer, 2);
                panel.Children.Add(footer);
            }

            return panel;
        }

        private async Task GeneratePatternsPage(DocumentParameters parameters)
        {
            // Adds the single pattern layout page from the cached image for the chosen content
            // type; without a cached image no page is added. PageCount must already be set,
            // because the footer reads it.
            if (_cts.IsCancellationRequested)
            {
                return;
            }
            var fileName = IsShowingFullPaths ? _projectDocument.FileName : _projectDocument.FileNameOnly;
            var header = !parameters.ShowPatternPageHeader ? null : new PatternsPageHeaderView { DataContext = new PatternsPageHeader(fileName) };
            if (!_patternImages.TryGetValue(parameters.PatternContentType, out var imageSource))
            {
                return;
            }

            var image = new Image
            {
                Source = imageSource,
                Stretch = System.Windows.Media.Stretch.Uniform
            };
            // Low quality shows bitmap pixels without smoothing. Any other quality value throws,
            // and GeneratePages reports that in a message box.
            switch (parameters.ImageQuality)
            {
                case ImageQuality.Low:
                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
                    break;
                case ImageQuality.High:
                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var footer = !parameters.ShowPatternPageFooter ? null : new PatternsPageFooterView { DataContext = new PatternsPageFooter(PageValue, PageCount) };
            var panel = BuildPagePanel(header, image, footer, parameters);
            var pageContent = BuildPageContent(parameters.PageSizeName, parameters.PageSize, panel);

            if (_cts.IsCancellationRequested)
            {
                return;
            }

            Document.Pages.Add(pageContent);
            PageValue++;

            await Task.Delay(WaitForUiUpdateDuration);
        }

        private async Task GenerateNestPage(Nest nest, int number, DocumentParameters parameters)
        {
            // Builds one nest page in the same way as the pattern page. The given number appears
            // in the header, and the footer shows the nest's material details together with the
            // page numbers.
            if (_cts.IsCancellationRequested)
            {
                return;
            }
            var fileName = IsShowingFullPaths ? _projectDocument.FileName : _projectDocument.FileNameOnly;
            var header = !parameters.ShowNestPageHeader ? null :
                    new NestPageHeaderView { DataContext = new NestPageHeader(fileName, nest, number) };
            if (!_nestImages.TryGetValue(parameters.NestContentType, out var nestDictionary))
            {
                return;
            }

            // A nest with no rendered image, such as one holding no copies, gets no page.
            if (!nestDictionary.TryGetValue(nest, out var imageSource))
            {
                return;
            }

            var image = new Image
            {
                Source = imageSource,
                Stretch = System.Windows.Media.Stretch.Uniform
            };
            switch (parameters.ImageQuality)
            {
                case ImageQuality.Low:
                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
                    break;
                case ImageQuality.High:
                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var footer = !parameters.ShowNestPageFooter ? null : 
                new NestPageFooterView { DataContext = new NestPageFooter(parameters.MaterialLibraryServerApi, nest, PageValue, PageCount) };
            var panel = BuildPagePanel(header, image, footer, parameters);
            var pageContent = BuildPageContent(parameters.PageSizeName, parameters.PageSize, panel);

            if (_cts.IsCancellationRequested)
            {
                return;
            }

            Document.Pages.Add(pageContent);
            PageValue++;

            await Task.Delay(WaitForUiUpdateDuration);
        }

        // Runs on the UI thread since it generates visuals
        private async void GeneratePages(DocumentParameters parameters)
        {
            try
            {
                // Being async void, this method reports any exception through a message box
                // instead of to a caller. Pages come in a fixed order: summary, pattern layout,
                // then nests by material. The token is captured once, while the helper methods
                // check the newest _cts directly.
                var token = _cts.Token;
                PageValue = 1;
                IsProgressIndeterminate = false;
                // The new document replaces the one CleanupDocument dropped. Its paginator uses
                // the full page size.
                Document = new FixedDocument()
                {
                    DocumentPaginator = { PageSize = parameters.PageSize }
                };
                if (IncludeProjectSummary)
                {
                    await GenerateProjectSummaryPages(parameters);
                }
                // A cancelled build disposes its parameters here and leaves IsUiEnabled as it is.
                if (token.IsCancellationRequested)
                {
                    parameters.Cleanup();
                    return;
                }
                // The total is only known after the summary pages exist, because their number
                // depends on layout. The summaries made earlier get it now, and the list is then
                // emptied.
                PageCount = CalculatePageCount();
                if (IncludeProjectSummary)
                {
                    foreach (var projectSummary in _projectSummaryContexts)
                    {
                        projectSummary.PageCount = PageCount;
                    }

                    _projectSummaryContexts.Clear();
                }

                // The pattern page needs an image cached under the chosen content type;
                // BuildPatternsImage may have produced none, for example when there were no
                // visuals.
                if (IncludePatterns && _patternImages.ContainsKey(parameters.PatternContentType) && !token.IsCancellationRequested)
                {
                    await GeneratePatternsPage(parameters);
                }
                if (IncludeNests)
                {
                    foreach (var materialItem in Materials)
                    {
                        foreach (var n in materialItem.Nests.Where(n => n.IsIncluded))
                        {
                            if (n.Nest.Copies.Count == 0)
                            {
                                continue;
                            }

                            if (token.IsCancellationRequested)
                            {
                                break;
                            }

                            // Numbers come from the nest's position in the material's full list,
                            // included or not, so a nest keeps its number when others are left
                            // out. If only the third of three nests is printed, it is numbered 3.
                            var number = materialItem.Nests.IndexOf(n) + 1;
                            await GenerateNestPage(n.Nest, number, parameters);
                        }

                        if (token.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                }
                // Parameters are disposed after every page is added. Only a build that ran to the
                // end turns the UI back on.
                parameters.Cleanup();
                if (!token.IsCancellationRequested)
                {
                    IsUiEnabled = true;
                }
            }
            catch (Exception ex)
            {
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        private void CachePatternImage(ImageGenerationResult generationResult)
        {
            // Runs on the UI thread through Dispatcher.Invoke, so the caches are only written
            // there even though the images are rendered on other threads.
            _patternImages[generationResult.ImageType] = generationResult.ImageSource;
        }

        private void CacheNestImage(ImageGenerationResult generationResult)
        {
            // The dictionary for a content type is created on first use. A later result for the
            // same nest replaces the earlier image.
            if (_nestImages.TryGetValue(generationResult.ImageType, out var dictionary))
            {
                var nest = (Nest)generationResult.Source;
                dictionary[nest] = generationResult.ImageSource;
                return;
            }

            _nestImages.Add(generationResult.ImageType, new Dictionary<Nest, System.Windows.Media.ImageSource> { { (Nest)generationResult.Source, generationResult.ImageSource } });
        }

        private bool CheckVisualSelectionState(KeyValuePair<Guid, PatternVisual> pair)
        {
            // This is a filter with a side effect. Every visual it keeps has its selection state
            // pushed as unselected, so highlighting does not appear in print, and
            // BuildPatternsImage must pop the state of each kept visual afterwards.
            var result = !_includeOnlySelectedPatterns || pair.Value.IsSelected;
            if (result)
            {
                pair.Value.PushSelectionState(false);
            }
            return result;
        }

        private static bool IsRenderDescriptionExcluded(RenderDescription description)
        {
            // Returns true for descriptions outside the label, placement group and flip icon
            // groups. Only those are kept for printing; labels are rebuilt separately for print.
            return description.RenderingGroup != ProjectRenderingGroups.Labels &&
                   description.RenderingGroup != ProjectRenderingGroups.PlacementGroups &&
                   description.RenderingGroup != ProjectRenderingGroups.FlipIcons;
        }

        private static IEnumerable<RenderDescription> GetRenderDescriptions(PatternVisual visual, ImageContentType contentType)
        {
            // Filled keeps every description that passes IsRenderDescriptionExcluded. Unfilled
            // also drops the descriptions registered under PatternElement.Pattern in
            // NamedRenderDescriptions.
            switch (contentType)
            {
                case ImageContentType.Filled:
                    return visual.RenderDescriptions.Where(IsRenderDescriptionExcluded);

                case ImageContentType.Unfilled:
                    return visual.RenderDescriptions
                        .Where(IsRenderDescriptionExcluded)
                        .Except(visual.NamedRenderDescriptions
                            .Where(p => p.Key.Equals(PatternElement.Pattern))
                            .Select(p => p.Value));
            }
            throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null);
        }

        private static (Matrix3x2, TextElementHorizontalAlignment, TextElementVerticalAlignment) GetTransformAndAlignments(RectangularBounds bounds, Alignment alignment, Vector2 insidePadding, float edgePadding)
        {
            // Returns a label offset and text alignment for a position on a box of the bounds'
            // size, measured from the local origin, with Y growing towards the top. Bounds of 100
            // by 60, TopLeft, padding (6, 2) and edge padding 6 give a translation of (-50 + 6 +
            // 6, 30 - 2 - 6) = (-38, 22) with left and top alignment.
            var halfWidthF = (float)bounds.Width / 2;
            var halfHeightF = (float)bounds.Height / 2;
            switch (alignment)
            {
                case Alignment.TopLeft:
                    return (Matrix3x2.Translation(-halfWidthF + insidePadding.X + edgePadding, halfHeightF - insidePadding.Y - edgePadding), TextElementHorizontalAlignment.Left, TextElementVerticalAlignment.Top);
                case Alignment.TopCenter:
                    return (Matrix3x2.Translation(0, halfHeightF - insidePadding.Y - edgePadding), TextElementHorizontalAlignment.Center, TextElementVerticalAlignment.Top);
                case Alignment.TopRight:
                    return (Matrix3x2.Translation(halfWidthF - insidePadding.X - edgePadding, halfHeightF - insidePadding.Y - edgePadding), TextElementHorizontalAlignment.Right, TextElementVerticalAlignment.Top);
                case Alignment.CenterLeft:
                    return (Matrix3x2.Translation(-halfWidthF + insidePadding.X + edgePadding, 0), TextElementHorizontalAlignment.Left, TextElementVerticalAlignment.Center);
                case Alignment.Center:
                    // Center needs no offset; the alignments alone centre the text on the origin.
                    return (Matrix3x2.Identity, TextElementHorizontalAlignment.Center, TextElementVerticalAlignment.Center);
                case Alignment.CenterRight:
                    return (Matrix3x2.Translation(halfWidthF - insidePadding.X - edgePadding, 0), TextElementHorizontalAlignment.Right, TextElementVerticalAlignment.Center);
                case Alignment.BottomLeft:
                    return (Matrix3x2.Translation(-halfWidthF + insidePadding.X + edgePadding, -halfHeightF + insidePadding.Y + edgePadding), TextElementHorizontalAlignment.Left, TextElementVerticalAlignment.Bottom);
                case Alignment.BottomCenter:
                    return (Matrix3x2.Translation(0, -halfHeightF + insidePadding.Y + edgePadding), TextElementHorizontalAlignment.Center, TextElementVerticalAlignment.Bottom);
                case Alignment.BottomRight:
                    return (Matrix3x2.Translation(halfWidthF - insidePadding.X - edgePadding, -halfHeightF + insidePadding.Y + edgePadding), TextElementHorizontalAlignment.Right, TextElementVerticalAlignment.Bottom);
                default:
                    throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
        }

        private void BuildPatternsImage(DocumentParameters parameters, CancellationToken token)
        {
            // Renders the whole pattern layout into one bitmap on the background thread and hands
            // it to the UI thread for caching. It does nothing when there is no snapshot, no
            // brushes or no visuals, or when the build is cancelled.
            var snapshot = parameters.ProjectEditorVisualSnapshot;
            if (snapshot == null || !snapshot.HasBrushes || !snapshot.Visuals.Any() || token.IsCancellationRequested)
            {
                return;
            }

            // High quality scales the content size by HighQualityImageFactor and rounds up. Low
            // quality truncates, so a width of 700.6 becomes 700.
            var width = parameters.ImageQuality == ImageQuality.High ? (int)Math.Ceiling(parameters.PageContentSize.Width * HighQualityImageFactor) : (int)parameters.PageContentSize.Width;
            var height = parameters.ImageQuality == ImageQuality.High ? (int)Math.Ceiling(parameters.PageContentSize.Height * HighQualityImageFactor) : (int)parameters.PageContentSize.Height;
            var scalableBrushes = snapshot.ScalableBrushes.WithStrokeWidthMultiplier(ScalableBrushesStrokeWidthMultiplier);

            using (var renderGenerator = new RenderToBitmapGenerator(new Size2(width, height)))
            {
                renderGenerator.AlternateElementMode = AlternateElementMode.Disabled;
                renderGenerator.IgnoreFillOutlines = true;
                renderGenerator.PrintFriendlyTextElements = true;
                renderGenerator.StrokeWidth = ScalableBrushesStrokeWidthMultiplier;

                // ToList runs the selection filter once, here. As a result, states are pushed
                // exactly once per kept visual, and the same list later drives the pops.
                var renderings = snapshot.Visuals
                    .Where(CheckVisualSelectionState)
                    .Select(p => new { Pattern = p.Key, Descriptions = GetRenderDescriptions(p.Value, parameters.PatternContentType) })
                    .ToList();
                
                var mainPatternDescriptions = new RenderDescriptions(renderings.SelectMany(a => a.Descriptions));
                var labelSource = new List<RenderDescription>();

                var groups = new List<object>();

                var viewer = new Viewer(null, renderGenerator.StrokeWidth)
                {
                    LeftPadding = 8,
                    RightPadding = 8,
                    TopPadding = 8,
                    BottomPadding = 8
                };

                var contentSize = new SharpDX.Size2F(width, height);
                // The view area is the union of the bounds of every kept element, and the view
                // zooms that area to fill the bitmap inside the viewer's padding.
                var viewArea = mainPatternDescriptions.Select(d => d.Element.Bounds).Aggregate((b1, b2) => b1.Union(b2));
                var view = viewer.GetZoomToView(contentSize, viewArea);

                if (parameters.ShowPatternNames)
                {
                    // Paddings are divided by the view's scale so that they keep the same size in
                    // the bitmap. At a scale factor of 2, 12 becomes 6 model units, which render
                    // as 12 pixels.
                    var labelPaddingFromPattern = new Vector2(12f, 4f);
                    var scaledLabelPaddingFromPattern = new Vector2(
                        labelPaddingFromPattern.X / view.ScaleFactor, 
                        labelPaddingFromPattern.Y / view.ScaleFactor);
                    var scaledLabelInsideLetterPadding = 12f / view.ScaleFactor;
                    foreach (var rendering in renderings)
                    {
                        var visual = snapshot.Visuals[rendering.Pattern];
                        var (transform, horizontalAlignment, verticalAlignment) =
                            GetTransformAndAlignments(visual.Pattern.GetBounds(), parameters.LabelAlignment, scaledLabelPaddingFromPattern,
                                scaledLabelInsideLetterPadding);
                        // The label offset is combined with the visual's own transform, so the
                        // label follows the pattern's placement. Each label goes both into the
                        // render list and into labelSource, so it can be disposed after rendering.
                        var description = PatternBaseVisualBuilder.BuildLabelDescriptionForPrinting(
                            visual.Pattern.Name,
                            transform * visual.Transform,
                            horizontalAlignment,
                            verticalAlignment,
                            "Segoe UI",
                            parameters.RealLabelFontSize,
                            snapshot.Brushes.IndexOf(snapshot.ConstantBrushes.BlackBrush),
                            snapshot.Brushes.IndexOf(snapshot.ConstantBrushes.WhiteBrush),
                            snapshot.Brushes.IndexOf(snapshot.ConstantBrushes.BlackBrush),
                            new Vector2(12, 4));
                        mainPatternDescriptions.Add(description);
                        labelSource.Add(description);
                    }

                    // The Labels group is passed to the renderer only when names are shown.
                    groups.Add(ProjectRenderingGroups.Labels);
                }

                var image = renderGenerator.GetImage(
                    viewArea,
                    mainPatternDescriptions,
                    snapshot.Brushes.ToList(),
                    scalableBrushes,
                    snapshot.ConstantBrushes,
                    groups,
                    view,
                    8,
                    8);

                // Restores the selection states that CheckVisualSelectionState pushed, now that
                // the bitmap exists.
                renderings.ForEach(a => snapshot.Visuals[a.Pattern].PopSelectionState());

                // The labels were built only for this render, so they are disposed here. The
                // visuals' own descriptions are left alone.
                labelSource.ForEach(d => d.DisposeUnsafe());
                labelSource.Clear();

                // A cancelled render is discarded rather than cached, so an image built with
                // outdated settings never enters the caches.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // When no Application exists, the null checks skip the call and the image is not
                // cached.
                Application.Current?.Dispatcher?.Invoke((Action<ImageGenerationResult>)CachePatternImage, new ImageGenerationResult(image, parameters.PatternContentType));
            }
        }

        private static IEnumerable<RenderDescription> GetRenderDescriptions(CopyVisual visual, ImageContentType contentType)
        {
            // Makes the same selection as the pattern overload, applied to the descriptions of a
            // copy visual.
            switch (contentType)
            {
                case ImageContentType.Filled:
                    return visual.RenderDescriptions.Where(IsRenderDescriptionExcluded);

                case ImageContentType.Unfilled:
                    return visual.RenderDescriptions
                        .Where(IsRenderDescriptionExcluded)
                        .Except(visual.NamedRenderDescriptions
                            .Where(p => p.Key.Equals(PatternElement.Pattern))
                            .Select(p => p.Value));
            }
            throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null);
        }

        private static IEnumerable<object> GetNestRenderingGroups(DocumentParameters parameters)
        {
            // The list passed to the nest renderer holds Labels when copy names are shown and
            // PlacementGroups when groups are shown; with both off it is empty.
            if (parameters.ShowCopyNames)
            {
                yield return ProjectRenderingGroups.Labels;
            }
            if (parameters.ShowPlacementGroups)
            {
                yield return ProjectRenderingGroups.PlacementGroups;
            }
        }

        private static string GetCopyLabelText(DocumentParameters parameters, CopyVisual visual)
        {
            var snapshot = parameters.NestEditorVisualSnapshot;
            // With both options on, the group text comes first in parentheses; a group shown as 2
            // and a copy named Sleeve give "(2) Sleeve". With both off, the text is empty, but no
            // label is built in that case.
            if (parameters.ShowCopyNames && parameters.ShowPlacementGroups)
            {
                return $"({snapshot.Editor.PlacementGroups.GetGroupDisplayText(visual.Copy.Source.Group)}) {visual.Copy.Source.Name}";
            }
            if (parameters.ShowCopyNames)
            {
                return visual.Copy.Source.Name;
            }
            if (parameters.ShowPlacementGroups)
            {
                return snapshot.Editor.PlacementGroups.GetGroupDisplayText(visual.Copy.Source.Group);
            }
            return String.Empty;
        }

        private void BuildNestImages(DocumentParameters parameters, CancellationToken token)
        {
            // Renders one bitmap per included nest in parallel, each with its own renderer, and
            // hands each bitmap to the UI thread. Nests without copies are skipped and therefore
            // get no image or page.
            var snapshot = parameters.NestEditorVisualSnapshot;
            if (snapshot == null || !snapshot.HasBrushes || !snapshot.Visuals.Any() || token.IsCancellationRequested)
            {
                return;
            }

            var width = parameters.ImageQuality == ImageQuality.High ? (int)Math.Ceiling(parameters.PageContentSize.Width * HighQualityImageFactor) : (int)parameters.PageContentSize.Width;
            var height = parameters.ImageQuality == ImageQuality.High ? (int)Math.Ceiling(parameters.PageContentSize.Height * HighQualityImageFactor) : (int)parameters.PageContentSize.Height;
            var nestItems = Materials.SelectMany(m => m.Nests.Where(n => n.IsIncluded));
            var renderingGroups = GetNestRenderingGroups(parameters).ToList();
            var scalableBrushes = snapshot.ScalableBrushes.WithStrokeWidthMultiplier(ScalableBrushesStrokeWidthMultiplier);
            // The token stops the scheduling of further nests once a rebuild or Cleanup cancels
            // it.
            Parallel.ForEach(nestItems, 
                new ParallelOptions { CancellationToken = token },
                n =>
                {
                    if (n.Nest.Copies.Count == 0)
                    {
                        return;
                    }

                    using (var renderGenerator = new RenderToBitmapGenerator(new Size2(width, height)))
                    {
                        renderGenerator.AlternateElementMode = AlternateElementMode.Disabled;
                        renderGenerator.IgnoreFillOutlines = true;
                        renderGenerator.PrintFriendlyTextElements = true;
                        renderGenerator.StrokeWidth = 1.5f;

                        var copyVisualDictionary = snapshot.Visuals[n.Nest];
                        // The bounds start from the copies and then grow to cover any flaws, so
                        // flaws lying outside the copies stay in the picture.
                        var bounds = new RectangularBounds(
                            copyVisualDictionary.Select(v => v.Key));
                        var renderDescriptions = new RenderDescriptions(
                            copyVisualDictionary
                                .SelectMany(p => GetRenderDescriptions(p.Value, parameters.NestContentType)));
                        List<RenderDescription> labelDescriptionList = new List<RenderDescription>();
                        if (snapshot.Flaws.TryGetValue(n.Nest, out var flawVisualDictionary) &&
                            flawVisualDictionary.AllRenderDescriptions.Any())
                        {
                            renderDescriptions.AddRange(flawVisualDictionary.AllRenderDescriptions);
                            bounds = flawVisualDictionary.Keys.Aggregate(bounds,
                                (current, flaw) =>
                                    current.Combine(flaw.GetNestingPerimeter().GetBounds()));
                        }

                        // Each copy gets a centred label whose text follows the copy name and
                        // placement group options. The labels are also tracked separately so they
                        // can be disposed after rendering.
                        if (parameters.ShowCopyNames || parameters.ShowPlacementGroups)
                        {
                            foreach (KeyValuePair<Copy, CopyVisual> kvp in copyVisualDictionary)
                            {
                                var desc = PatternBaseVisualBuilder.BuildLabelDescriptionForPrinting(
                                    GetCopyLabelText(parameters, kvp.Value),
                                    kvp.Value.Transform,
                                    TextElementHorizontalAlignment.Center,
                                    TextElementVerticalAlignment.Center,
                                    "Segoe UI",
                                    parameters.RealLabelFontSize,
                                    snapshot.Brushes.IndexOf(snapshot.ConstantBrushes.BlackBrush),
                                    snapshot.Brushes.IndexOf(snapshot.ConstantBrushes.WhiteBrush),
                                    snapshot.Brushes.IndexOf(snapshot.ConstantBrushes.BlackBrush),
                                    new Vector2(12, 4));
                                renderDescriptions.Add(desc);
                                labelDescriptionList.Add(desc);
                            }
                        }

                        // Each copy's selection state is pushed as unselected for the render and
                        // popped right after, so selection highlighting stays out of the bitmap.
                        copyVisualDictionary.ForEach(p => p.Value.PushSelectionState(false));
                        // Unlike the pattern render, no view is passed; the last argument is 40 at
                        // high quality and 20 otherwise.
                        var image = renderGenerator.GetImage(
                            bounds.ToRectangleF(),
                            renderDescriptions,
                            snapshot.Brushes.ToList(),
                            scalableBrushes,
                            snapshot.ConstantBrushes,
                            renderingGroups,
                            null,
                            8,
                            parameters.ImageQuality == ImageQuality.High ? 40 : 20);
                        copyVisualDictionary.ForEach(p => p.Value.PopSelectionState());

                        labelDescriptionList
                            .ForEach(d => d.DisposeUnsafe());
                        labelDescriptionList.Clear();

                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        Application.Current?.Dispatcher?.Invoke((Action<ImageGenerationResult>)CacheNestImage, new ImageGenerationResult(image, parameters.NestContentType, n.Nest));
                    }
                });
        }

        private void BuildDocumentTask(object data)
        {
            // Entry point on the background thread. It waits for the snapshots to get brushes,
            // recolours the reference tool, renders the missing images, and then queues
            // GeneratePages on the UI thread.
            var parameters = (DocumentParameters)data;
            var token = _cts.Token;
            if (parameters.ProjectEditorVisualSnapshot != null)
            {
                // Polls every WaitForUiUpdateDuration milliseconds until the brushes are ready or
                // the build is cancelled.
                while (!parameters.ProjectEditorVisualSnapshot.HasBrushes && !token.IsCancellationRequested)
                {
                    Thread.Sleep(WaitForUiUpdateDuration);
                }
            }
            if (parameters.NestEditorVisualSnapshot != null)
            {
                while (!parameters.NestEditorVisualSnapshot.HasBrushes && !token.IsCancellationRequested)
                {
                    Thread.Sleep(WaitForUiUpdateDuration);
                }
            }

            if (token.IsCancellationRequested)
            {
                // Parameter cleanup is queued on the UI thread, the same thread on which
                // GeneratePages cleans up in the normal path.
                Application.Current?.Dispatcher?.BeginInvoke((Action<DocumentParameters>)(p => p.Cleanup()), parameters);
                return;
            }

            // Items that use the project's reference tool get the black brush in both snapshots,
            // so they print in black.
            if (parameters.ReferenceTool != null)
            {
                if (parameters.ProjectEditorVisualSnapshot != null && 
                    parameters.ProjectEditorVisualSnapshot.Editor.Brushes.Tools.TryGetValue(parameters.ReferenceTool, out var projectIndex))
                {
                    parameters.ProjectEditorVisualSnapshot.ReplaceBrush(projectIndex, parameters.ProjectEditorVisualSnapshot.ConstantBrushes.BlackBrush);
                }
                if (parameters.NestEditorVisualSnapshot != null && 
                    parameters.NestEditorVisualSnapshot.Editor.Brushes.Tools.TryGetValue(parameters.ReferenceTool, out var nestIndex))
                {
                    parameters.NestEditorVisualSnapshot?.ReplaceBrush(nestIndex, parameters.NestEditorVisualSnapshot.ConstantBrushes.BlackBrush);
                }
            }
            if (parameters.PatternContentGenerate)
            {
                BuildPatternsImage(parameters, token);
            }

            if (parameters.NestContentGenerate)
            {
                BuildNestImages(parameters, token);
            }

            if (token.IsCancellationRequested)
            {
                Application.Current?.Dispatcher?.BeginInvoke((Action<DocumentParameters>)(p => p.Cleanup()), parameters);
                return;
            }

            // Queued rather than awaited: this thread ends while the pages are added on the UI
            // thread.
            Application.Current?.Dispatcher?.BeginInvoke((Action<DocumentParameters>)GeneratePages, parameters);
        }

        private FixedDocument _document;
        public FixedDocument Document
        {
            get => _document;
            set => Set(() => Document, ref _document, value);
        }

        private void CleanupDocument(bool cleanupImages = false)
        {
            // Cancels running work first so it stops before adding pages or images, then creates a
            // new source for the next build.
            _cts.Cancel();
            _cts = new CancellationTokenSource();

            _projectSummaryContexts.Clear();
            if (Document == null)
            {
                return;
            }

            // Releases the image sources and children of every page so the bitmaps can be
            // collected; GC.Collect then reclaims them straight away.
            foreach (var page in Document.Pages)
            {
                foreach (var grid in page.Child.Children.OfType<Grid>())
                {
                    foreach (var image in grid.Children.OfType<Image>())
                    {
                        image.Source = null;
                    }
                    grid.Children.Clear();
                }
                page.Child.Children.Clear();
            }
            Document = null;
            // Images are kept on normal rebuilds so that unchanged content types are reused. Only
            // Cleanup passes true.
            if (cleanupImages)
            {
                ClearCachedImages();
            }

            GC.Collect();
        }

        public void BuildDocument()
        {
            RaisePropertyChanged();
            // Skips the build when nothing has changed since the last one. The first call always
            // builds, because no settings copy exists yet.
            if (!HasChanges && _currentPrintSettings != null)
            {
                return;
            }
            // The UI is disabled and HasChanges is cleared before cleanup, so Print, Save and
            // Apply stay off while the new document is built.
            IsUiEnabled = false;
            HasChanges = false;
            IsProgressIndeterminate = true;
            CleanupDocument();

            var patternContentType = UsePatternFill ? ImageContentType.Filled : ImageContentType.Unfilled;
            var nestContentType = UseCopyFill ? ImageContentType.Filled : ImageContentType.Unfilled;
            // An image is rendered only when the cache lacks its content type, and the editor
            // snapshot is taken only in that case.
            var generatePatternContent = !_patternImages.ContainsKey(patternContentType);
            var projectEditorVisualSnapshot = generatePatternContent ? _projectDocument.ProjectEditor.GetVisualSnapshot() as ProjectEditorVisualSnapshot : null;
            var generateNestContent = !_nestImages.ContainsKey(nestContentType);
            var nestEditorVisualSnapshot = generateNestContent ? _projectDocument.NestEditor.GetVisualSnapshot() as NestEditorVisualSnapshot : null;
            // The first tool whose process type is Reference, or null when the project has none.
            var referenceTool = _projectDocument.ProjectEditor.ProjectDefinition.ToolCollection.FirstOrDefault(t => t.ProcessType == ProcessType.Reference);
            var documentParameters = new DocumentParameters(
                _printDialog.PrintTicket.PageResolution,
                SelectedPageSize.PageMediaSizeName,
                PageSize,
                PageMargin,
                NativeDpi,
                SelectedImageQuality,
                HighQualityImageFactor,
                DataGridRowLineBrush,
                DataGridColumnLineBrush,
                LabelFontSize,
                LabelAlignment,
                ForceProjectSummaryToPortrait,
                IncludePatternsInProjectSummary,
                IncludeMaterialsInProjectSummary,
                IncludeNestsInProjectSummary,
                ShowPatternPageHeader,
                ShowPatternPageFooter,
                ShowPatternNames,
                ShowNestPageHeader,
                ShowNestPageFooter,
                patternContentType,
                generatePatternContent,
                nestContentType,
                generateNestContent,
                ShowCopyNames,
                ShowPlacementGroups,
                _projectDocument.Project,
                referenceTool,
                projectEditorVisualSnapshot,
                nestEditorVisualSnapshot,
                _materialLibraryServerApi);
            // The copy is taken before any work starts, so edits made while the build runs count
            // as new changes.
            _currentPrintSettings = new PrintSettings();
            AtomicReflectionUtilities.CopyFrom(PrintSettings, _currentPrintSettings);
            // With every image cached, pages are laid out straight away on the UI thread.
            // Otherwise rendering starts as a background task with the new token.
            if (!documentParameters.PatternContentGenerate && !documentParameters.NestContentGenerate)
            {
                Application.Current.Dispatcher.BeginInvoke((Action<DocumentParameters>)GeneratePages, documentParameters);
            }
            else
            {
                Task.Factory.StartNew(BuildDocumentTask, documentParameters, _cts.Token);
            }
        }

        private bool CanApplyChanges()
        {
            return _hasChanges;
        }

        private RelayCommand _applyChangesCommand;
        public RelayCommand ApplyChangesCommand => _applyChangesCommand ?? (_applyChangesCommand = new RelayCommand(BuildDocument, CanApplyChanges));

        private void Print()
        {
            try
            {
                // Anything but a confirmed dialog returns without printing.
                var result = _printDialog.ShowDialog();
                if (result != true)
                {
                    return;
                }

                DocumentPaginator paginator;
                // A user page range is applied by wrapping the paginator; otherwise the whole
                // document prints.
                if (_printDialog.PageRangeSelection == PageRangeSelection.UserPages)
                {
                    paginator = new PageRangeDocumentPaginator(_document.DocumentPaginator, _printDialog.PageRange);
                }
                else
                {
                    paginator = _document.DocumentPaginator;
                }
                _printDialog.PrintDocument(paginator, Resources.PatternSmithPatternsAndTables);
            }
            catch
            {
                // Any failure, from the dialog or from printing, shows the same print error
                // message.
                UniformMessageBox.ShowError(RequestWindowReferenceProxy.GetWindowReference(false), Resources.PrintErrorMessage);
            }
        }

        private bool CanPrint()
        {
            return _isUiEnabled;
        }

        private RelayCommand _printCommand;
        public RelayCommand PrintCommand => _printCommand ?? (_printCommand = new RelayCommand(Print, CanPrint));

        private void Save()
        {
            // The suggested file name is the project's file name with .xps appended; the filter
            // offers XPS documents, with all files listed last.
            var dialog = new System.Windows.Forms.SaveFileDialog
            {
                FileName = _projectDocument.FileNameOnly + ".xps",
                DefaultExt = ".xps",
                Filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, false, new Dictionary<string, string[]>
                {
                    {Resources.XPSDocument, new[] { ".xps" }}
                })
            };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            try
            {
                // Writing and closing both happen inside the try, so a write error shows its
                // message and the success message is skipped.
                using (var xpsDoc = new XpsDocument(dialog.FileName, FileAccess.Write))
                {
                    var xpsDocWriter = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                    xpsDocWriter.Write(_document);
                    xpsDoc.Close();
                }
            }
            catch (Exception ex)
            {
                UniformMessageBox.ShowError(RequestWindowReferenceProxy.GetWindowReference(false), ex.Message);
                return;
            }
            UniformMessageBox.ShowInformation(RequestWindowReferenceProxy.GetWindowReference(false), string.Format(Resources.SuccessSaveFileTo, dialog.FileName));
        }

        private bool CanSave()
        {
            return _isUiEnabled;
        }

        private RelayCommand _saveCommand;
        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(Save, CanSave));

        private int _currentPageNumber = 1;

        public int CurrentPageNumber
        {
            get => _currentPageNumber;
            set => Set(() => CurrentPageNumber, ref _currentPageNumber, value);
        }

        public int GenerateNestImageWidth { get; }
        public int GenerateNestImageHeight { get; }

        public ToolCollection ToolCollection => _projectDocument.ProjectDefinition.ToolCollection;
        public ToolMap ToolMap => _projectDocument.ProjectDefinition.ToolMap;
    }
}
