/*
 * Loads a comma-separated file into a TableData. Lines before the first one holding every required
 * header name are skipped, and that line becomes the column headers. Each later line is kept with
 * its running line index when all required columns have non-blank values. Otherwise only its index
 * is recorded, with null fields, in a second list. A missing file, no header row or no kept line
 * gives null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Conversion.Table;
using Microsoft.VisualBasic.FileIO;

namespace Quaneren.Conversion.Csv {
	public static class CsvReader {
		public static TableData Read(string fileName, string[] requiredColumnHeaderNames, string[] columnsWithRequiredFields) {
			if (!File.Exists(fileName)) {
				return null;
			}
			List<TableDataLine> lines = new List<TableDataLine>();
			List<TableDataLine> unfilteredLinesWithOutRequiredValues = new List<TableDataLine>();
			TableColumnHeaders columnHeaders = null;
			using (TextFieldParser csvParser = FileSystem.OpenTextFieldParser(fileName, new []{ "," })) {
				int lineIndex = 0;
				while (!csvParser.EndOfData) {
					lineIndex++;
					string[] fieldsInLine = csvParser.ReadFields();
					if (fieldsInLine == null) {
						continue;
					}
					if (columnHeaders == null) {
						bool allHeadersFound = true;
						if (requiredColumnHeaderNames.Any()) { 
							// Intersect drops duplicates, so required names A and B against a row
							// A,A,B give 2 matches and the row is accepted as headers.
							allHeadersFound = fieldsInLine.Intersect(requiredColumnHeaderNames).Count() == requiredColumnHeaderNames.Length;
						}
						if (allHeadersFound) {
							columnHeaders = new TableColumnHeaders(fieldsInLine);
						}
						continue;
					}
					bool hasContentsInAllColumns = true;
					foreach (string columnName in columnsWithRequiredFields) {
						int columnIndex = columnHeaders.GetColumnIndex(columnName);
						// A required column that is unknown, or that lies past the end of a short
						// line, counts as missing.
						if (columnIndex < 0 || columnIndex >= fieldsInLine.Length || string.IsNullOrWhiteSpace(fieldsInLine[columnIndex])) {
							hasContentsInAllColumns = false;
						}
					}
					if (hasContentsInAllColumns) {
						lines.Add(new TableDataLine(fieldsInLine,lineIndex));
					} else {
						unfilteredLinesWithOutRequiredValues.Add(new TableDataLine(null, lineIndex));
					}
				}
			}
			if (columnHeaders == null || !lines.Any()) {
				return null;
			}
			return new TableData(columnHeaders, lines, unfilteredLinesWithOutRequiredValues);
		}
	}
}
