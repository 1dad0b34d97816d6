/*
 * Formats text for undo and redo reports. It builds lists of pattern identifiers under a header,
 * makes indentation from spaces, and lists an operation stack with each report's title, class name
 * and indented detail lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Project
{
	public static class ReportHelpers
	{
		public static string GetPatternName( Pattern pattern ) => string.IsNullOrWhiteSpace( pattern.Name ) ? "No Name" : pattern.Name;

		public static string BuildPatternIdentificationList( string header, IEnumerable< Pattern > patterns )
		{
			var sb = new StringBuilder();

			foreach(var pattern in patterns)
				sb.AppendLine( $"{pattern.PersistentId.ToString().ToUpper()}, \"{GetPatternName( pattern )}\"" );

			// Trimming line breaks at both ends drops the last entry's trailing newline and, when
			// the header is empty, the leading one; with no patterns only the header is returned.
			return $"{header}\n{sb}".Trim( '\n', '\r' );
		}

		public static string BuildPatternIdentificationList( string header, IEnumerable< Pattern > oldPatterns,
			IEnumerable< Pattern > newPatterns )
		{
			var sb = new StringBuilder();
			// Zip stops at the shorter sequence, so extra patterns on either side are left out.
			// Names here are printed as stored, without the "No Name" placeholder that
			// GetPatternName supplies.
			var zipped = oldPatterns.Zip( newPatterns, ( p1, p2 ) => new { OldPattern = p1, NewPattern = p2 } );

			foreach(var item in zipped)
			{
				sb.AppendLine( $"Old: {item.OldPattern.PersistentId.ToString().ToUpper()}, \"{item.OldPattern.Name}\"" );
				sb.AppendLine( $"New: {item.NewPattern.PersistentId.ToString().ToUpper()}, \"{item.NewPattern.Name}\"" );
			}

			return $"{header}\n{sb}".Trim( '\n', '\r' );
		}

		public const int TabSpaceCount = 4;

		/// <summary>
		/// Zero or a negative count gives an empty string instead of throwing.
		/// </summary>
		/// <summary>
		/// The icon of a tool is the one named after its process type (Cut, Mark, Drill, ...).
		/// </summary>
		public static string GetToolIcon( Tool tool ) => tool.ProcessType.ToString();

		public static string GetSpaces( int count ) => count <= 0 ? "" : new string( ' ', count );

		public static string BuildOperationStackString( IList< Operation > operations, int spacingStart = 0 )
		{
			// An empty list gives an indented "(Empty)", but a list holding only PrimeReport
			// operations gives an empty string.
			if(operations.Count == 0)
				return GetSpaces( spacingStart ) + "(Empty)";

			var sb = new StringBuilder();

			foreach(var operation in operations)
			{
				if(operation.Report is PrimeReport)
					continue;

				sb.AppendLine( $"{GetSpaces( spacingStart )}{operation.Report.Title} ({TypeDescriptor.GetClassName( operation.Report )})" );

				if(!string.IsNullOrWhiteSpace( operation.Report.Details ))
					foreach(var detail in operation.Report.Details.Split( '\n' ))
						sb.AppendLine( $"{GetSpaces( spacingStart + TabSpaceCount )}{detail.Trim( '\n', '\r' )}" );
			}

			return sb.ToString().TrimEnd( '\n', '\r' );
		}
	}
}
