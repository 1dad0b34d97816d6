/*
 * Formats copies as readable text for operation reports. Each copy becomes an upper-cased
 * identifier line plus a "Source Pattern" line. One overload lists a single set of copies. The
 * other pairs old and new copies by position. Both put an optional header first and strip the
 * trailing newlines from the body.
 */
using Quaneren.Core.Nesting.Pattern;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Quaneren.Presentation.Nesting
{
    public static class CopyReportHelpers
    {
        /// <summary>
        /// A name that is null, empty or only whitespace becomes "No name".
        /// </summary>
        public static string GetCopyName(Copy copy)
        {
            if (!String.IsNullOrWhiteSpace(copy.Source.Name))
                return copy.Source.Name;

            return "No name";
        }

        /// <summary>
        /// Both lines of a copy's entry show the name returned by GetCopyName, so a blank name
        /// shows as "No name" in both. With no copies and header "H", the result is "H\n".
        /// </summary>
        public static string BuildCopyIdentificationList(string header, IEnumerable<Copy> copies)
        {
            var detailsText = new StringBuilder();
            foreach (var copy in copies.ToList())
            {
                var copyName = GetCopyName(copy);

                detailsText.Append(copy.Id.ToString().ToUpper());
                detailsText.Append(": \"");
                detailsText.Append(copyName);
                detailsText.Append("\"\nSource Pattern: ");
                detailsText.Append(copy.Source.PersistentId.ToString().ToUpper());
                detailsText.Append(": \"");
                detailsText.Append(copyName);
                detailsText.Append("\"\n");
            }

            // TrimEnd removes every trailing '\n', not only the last one, so the text never ends
            // in a blank line.
            if (!String.IsNullOrEmpty(header))
                return String.Format("{0}\n{1}", header, detailsText.ToString().TrimEnd(new[] {'\n'} ));

            return String.Format("{0}", detailsText.ToString().TrimEnd(new[] { '\n' }));
        }

        /// <summary>
        /// Zip stops at the shorter sequence, so copies without a partner in the other sequence are
        /// left out. Names come straight from Source.Name with no "No name" fallback.
        /// </summary>
        public static string BuildCopyIdentificationList(string header, IEnumerable<Copy> oldCopies, IEnumerable<Copy> newCopies)
        {
            var detailsText = new StringBuilder();
            foreach (var zipResult in oldCopies.Zip(newCopies, (Copy c1, Copy c2) => new { OldCopy = c1, NewCopy = c2 }))
            {
                detailsText.Append(String.Format("Old: {0}: \"{1}\"\n", zipResult.OldCopy.Id.ToString().ToUpper(), zipResult.OldCopy.Source.Name));
                detailsText.Append(String.Format("Old Copy Pattern: {0}: \"{1}\"\n", zipResult.OldCopy.Source.PersistentId.ToString().ToUpper(), zipResult.OldCopy.Source.Name));

                detailsText.Append(String.Format("New: {0}: \"{1}\"\n", zipResult.NewCopy.Id.ToString().ToUpper(), zipResult.NewCopy.Source.Name));
                // AppendLine writes Environment.NewLine instead of '\n' after each pair, and the
                // final TrimEnd removes only '\n' characters.
                detailsText.AppendLine(String.Format("New Copy Pattern: {0}: \"{1}\"", zipResult.NewCopy.Source.PersistentId.ToString().ToUpper(), zipResult.NewCopy.Source.Name));
            }

            if (!String.IsNullOrEmpty(header))
                return String.Format("{0}\n{1}", header, detailsText.ToString().TrimEnd(new[] { '\n' }));

            return String.Format("{0}", detailsText.ToString().TrimEnd(new[] { '\n' }));
        }
    }
}
