/*
 * Runs the fill color window for the selected patterns and applies the result to the document. The
 * window gets a context holding the document and the stored color presets. If the user confirms,
 * the presets are saved back to application settings. The style, color and striping are then read
 * from the pattern, quota and copy sections by options type. Each selected pattern is rebuilt with
 * these values and handed to the project editor as a replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public static class FillColorDialog
    {
        /// <summary>
        /// Copy styles have no Material value, so Material maps to None. A null style stays null,
        /// and ShowDialog then also passes null for the copy color and striping.
        /// </summary>
        private static CopyFillColorStyle? ConvertToCopyFillColorStyle(PatternFillColorStyle? style)
        {
            if (style == null) return null;
            switch (style)
            {
                case PatternFillColorStyle.None:
                    return CopyFillColorStyle.None;
                case PatternFillColorStyle.Material:
                    return CopyFillColorStyle.None;
                case PatternFillColorStyle.Custom:
                    return CopyFillColorStyle.Custom;
                case PatternFillColorStyle.Grade:
                    return CopyFillColorStyle.Grade;
                case PatternFillColorStyle.Group:
                    return CopyFillColorStyle.Group;
                default:
                    // Any enum value not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        public static void ShowDialog(ProjectDocument document)
        {
            var settings = (ProjectSettings) AppSettings.Default.ProjectSettings;
            // The context reads the stored preset string together with the document's selected
            // patterns.
            var context = new FillColorWindowContext(document, settings.PatternFillColorPresets);

             var window = new FillColorWindow
                {
                    DataContext = context,
                    Owner = System.Windows.Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };

                // If the window is cancelled or closed, ShowDialog returns false or null and the
                // method leaves before changing settings or the document.
                if (!(window.ShowDialog() ?? false)) return;

                // Presets are stored as one comma-joined string of hex codes; for example, presets
                // A, B and C become "A,B,C". Aggregate has no seed here, so the preset list must
                // not be empty.
                settings.PatternFillColorPresets = context.ColorPresets.Select(p => p.HexCode).Aggregate((s1, s2) => s1 + "," + s2);
                AppSettings.Default.Save();

                var fillStyle = context.GetFillStyle<FillColorPatternOptions>();
                var fillColor = context.GetFillColor<FillColorPatternOptions>();
                var isStriped = context.GetIsStriped<FillColorPatternOptions>();

                var fillStyleQuota = context.GetFillStyle<FillColorPatternQuotaOptions>();
                var fillColorQuota = context.GetFillColor<FillColorPatternQuotaOptions>();
                var isStripedQuota = context.GetIsStriped<FillColorPatternQuotaOptions>();

                // Only the copy style needs converting, because the copy section reads back a
                // pattern style type.
                var fillStyleCopy = ConvertToCopyFillColorStyle(context.GetFillStyle<FillColorCopyOptions>());
                var fillColorCopy = context.GetFillColor<FillColorCopyOptions>();
                var isStripedCopy = context.GetIsStriped<FillColorCopyOptions>();

                var replacePatterns = new List<Pattern>();
                var fillColorPatterns = new List<Pattern>();
                // Every selected pattern gets the values of all three sections. Wherever a
                // section's style is null, its color and striping are passed as null too.
                foreach (var pattern in document.SelectedPatterns)
                {
                    var p = pattern.With(
                    patternFillColorStyle: fillStyle,
                    patternFillColor: fillStyle == null ? null : fillColor,
                    patternFillStriped: fillStyle == null ? null : isStriped,
                    quotaFillColorStyle: fillStyleQuota,
                    quotaFillColor: fillStyleQuota == null ? null : fillColorQuota,
                    quotaFillStriped: fillStyleQuota == null ? null : isStripedQuota,
                    copyFillColorStyle: fillStyleCopy,
                    copyFillColor: fillStyleCopy == null ? null : fillColorCopy,
                    copyFillStriped: fillStyleCopy == null ? null : isStripedCopy);

                    // The two lists stay index-aligned, so entry i of the originals matches entry
                    // i of the rebuilt patterns.
                    replacePatterns.Add(pattern);
                    fillColorPatterns.Add(p);
                }

                // Brushes for the rebuilt patterns are added first. Then the originals are
                // replaced, and a FillColorReport built from both lists is passed along.
                document.ProjectEditor.AddCustomBrushes(fillColorPatterns.AsReadOnly());
                document.ProjectEditor.ReplacePatterns(replacePatterns.AsReadOnly(), fillColorPatterns.AsReadOnly(), new FillColorReport(replacePatterns, fillColorPatterns));

        }

    }
}
