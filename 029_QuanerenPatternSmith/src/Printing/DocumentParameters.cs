using System.Printing;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Printing;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Project;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// Everything one build of the print document needs, fixed when the build starts, so that the
    /// rendering task and the page building work from one consistent set while the user goes on
    /// changing the options. Cleanup releases the visual snapshots taken for the build.
    /// </summary>
    public class DocumentParameters
    {
        private const double PointsPerInch = 72.0;

        public DocumentParameters(
            PageResolution pageResolution,
            PageMediaSizeName pageSizeName,
            Size pageSize,
            double pageMargin,
            double nativeDpi,
            ImageQuality imageQuality,
            double highQualityImageFactor,
            Brush dataGridRowLineBrush,
            Brush dataGridColumnLineBrush,
            double labelFontSize,
            Alignment labelAlignment,
            bool forceProjectSummaryToPortrait,
            bool includePatternsInProjectSummary,
            bool includeMaterialsInProjectSummary,
            bool includeNestsInProjectSummary,
            bool showPatternPageHeader,
            bool showPatternPageFooter,
            bool showPatternNames,
            bool showNestPageHeader,
            bool showNestPageFooter,
            ImageContentType patternContentType,
            bool patternContentGenerate,
            ImageContentType nestContentType,
            bool nestContentGenerate,
            bool showCopyNames,
            bool showPlacementGroups,
            Project project,
            Tool referenceTool,
            ProjectEditorVisualSnapshot projectEditorVisualSnapshot,
            NestEditorVisualSnapshot nestEditorVisualSnapshot,
            MaterialLibraryServerApi materialLibraryServerApi)
        {
            PageResolution = pageResolution;
            PageSizeName = pageSizeName;
            PageSize = pageSize;
            PageMargin = pageMargin;
            NativeDpi = nativeDpi;
            ImageQuality = imageQuality;
            HighQualityImageFactor = highQualityImageFactor;
            DataGridRowLineBrush = dataGridRowLineBrush;
            DataGridColumnLineBrush = dataGridColumnLineBrush;
            LabelFontSize = labelFontSize;
            LabelAlignment = labelAlignment;
            ForceProjectSummaryToPortrait = forceProjectSummaryToPortrait;
            IncludePatternsInProjectSummary = includePatternsInProjectSummary;
            IncludeMaterialsInProjectSummary = includeMaterialsInProjectSummary;
            IncludeNestsInProjectSummary = includeNestsInProjectSummary;
            ShowPatternPageHeader = showPatternPageHeader;
            ShowPatternPageFooter = showPatternPageFooter;
            ShowPatternNames = showPatternNames;
            ShowNestPageHeader = showNestPageHeader;
            ShowNestPageFooter = showNestPageFooter;
            PatternContentType = patternContentType;
            PatternContentGenerate = patternContentGenerate;
            NestContentType = nestContentType;
            NestContentGenerate = nestContentGenerate;
            ShowCopyNames = showCopyNames;
            ShowPlacementGroups = showPlacementGroups;
            Project = project;
            ReferenceTool = referenceTool;
            ProjectEditorVisualSnapshot = projectEditorVisualSnapshot;
            NestEditorVisualSnapshot = nestEditorVisualSnapshot;
            MaterialLibraryServerApi = materialLibraryServerApi;
        }

        public PageResolution PageResolution { get; }
        public PageMediaSizeName PageSizeName { get; }

        /// <summary>
        /// The printable page size in device-independent units (1/96 inch).
        /// </summary>
        public Size PageSize { get; }

        public double PageMargin { get; }

        public Thickness PageMarginThickness => new Thickness(PageMargin);

        /// <summary>
        /// The page size less the margin on every side; never below zero.
        /// </summary>
        public Size PageContentSize => new Size(
            System.Math.Max(PageSize.Width - 2 * PageMargin, 0),
            System.Math.Max(PageSize.Height - 2 * PageMargin, 0));

        public double NativeDpi { get; }
        public ImageQuality ImageQuality { get; }
        public double HighQualityImageFactor { get; }
        public Brush DataGridRowLineBrush { get; }
        public Brush DataGridColumnLineBrush { get; }

        /// <summary>
        /// The label font size in points, as the user sets it.
        /// </summary>
        public double LabelFontSize { get; }

        /// <summary>
        /// The label font size in pixels of the rendered image: points to pixels at the native DPI,
        /// times the high quality factor when the image is rendered larger than the page content.
        /// </summary>
        public float RealLabelFontSize => (float)(LabelFontSize / PointsPerInch * NativeDpi *
                                                  (ImageQuality == ImageQuality.High ? HighQualityImageFactor : 1.0));

        public Alignment LabelAlignment { get; }
        public bool ForceProjectSummaryToPortrait { get; }
        public bool IncludePatternsInProjectSummary { get; }
        public bool IncludeMaterialsInProjectSummary { get; }
        public bool IncludeNestsInProjectSummary { get; }
        public bool ShowPatternPageHeader { get; }
        public bool ShowPatternPageFooter { get; }
        public bool ShowPatternNames { get; }
        public bool ShowNestPageHeader { get; }
        public bool ShowNestPageFooter { get; }
        public ImageContentType PatternContentType { get; }
        public bool PatternContentGenerate { get; }
        public ImageContentType NestContentType { get; }
        public bool NestContentGenerate { get; }
        public bool ShowCopyNames { get; }
        public bool ShowPlacementGroups { get; }
        public Project Project { get; }
        public Tool ReferenceTool { get; }
        public ProjectEditorVisualSnapshot ProjectEditorVisualSnapshot { get; private set; }
        public NestEditorVisualSnapshot NestEditorVisualSnapshot { get; private set; }
        public MaterialLibraryServerApi MaterialLibraryServerApi { get; }

        /// <summary>
        /// Releases the snapshots' brushes once the pages are built or the build was cancelled.
        /// Only cloned brushes belong to the snapshot, and a snapshot that never got its brushes
        /// has nothing to release; the visuals are the editors' own and stay.
        /// </summary>
        public void Cleanup()
        {
            Release(ProjectEditorVisualSnapshot);
            ProjectEditorVisualSnapshot = null;
            Release(NestEditorVisualSnapshot);
            NestEditorVisualSnapshot = null;
        }

        private static void Release(VisualSnapshot snapshot)
        {
            if (snapshot != null && snapshot.HasBrushes && snapshot.IsBrushesCloned)
            {
                snapshot.Dispose();
            }
        }
    }
}
