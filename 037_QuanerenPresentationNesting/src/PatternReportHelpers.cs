/*
 * Formats patterns as text for reports, one identifying line per pattern.
 */
using System.Collections.Generic;
using System.Text;
using Quaneren.Core;

namespace Quaneren.Presentation.Nesting
{
    public static class PatternReportHelpers
    {
        public static string GetPatternName(Pattern pattern) => string.IsNullOrWhiteSpace(pattern.Name) ? "No name" : pattern.Name;

        public static string BuildPatternIdentificationList(string header, IEnumerable<Pattern> patterns)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Pattern pattern in patterns)
                sb.AppendLine(pattern.PersistentId.ToString().ToUpper() + ": \"" + GetPatternName(pattern) + "\"");

            // Trim drops the final newline left by AppendLine; with no patterns only the header
            // remains.
            return $"{header}\n{sb}".Trim(new[] {'\n', '\r'});
        }
    }
}
