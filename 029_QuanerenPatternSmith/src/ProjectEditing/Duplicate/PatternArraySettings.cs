/*
 * Persisted defaults for the pattern array tool. Each value has a backing field, a property that
 * raises change notification, and a static AtomicElement that gives its name and default and reads
 * and builds it as version 1 of the settings XML.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
	public class PatternArraySettings : SettingsBase
	{
		public static readonly int RowsDefault = 2;

		/// <summary>
		/// Static initializers run in textual order, so RowsDefault must stay declared above this
		/// element or the element would capture 0. The element name comes from nameof(_rows), so
		/// renaming the field also changes that name.
		/// </summary>
		public static readonly AtomicElement<int> RowsElement = new AtomicElement<int>(
			nameof(_rows),
			RowsDefault,
			new[]
			{
				new AtomicVersion<int>(1, PatternArraySettingsXml.Constants.V0001.Rows, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs)
			});

		private int _rows = RowsDefault;

		public int Rows
		{
			get { return _rows; }
			set { Set(() => Rows, ref _rows, value); }
		}

		public static readonly int ColumnsDefault = 2;

		public static readonly AtomicElement<int> ColumnsElement = new AtomicElement<int>(
			nameof(_columns),
			ColumnsDefault,
			new[]
			{
				new AtomicVersion<int>(1, PatternArraySettingsXml.Constants.V0001.Columns, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs)
			});

		private int _columns = ColumnsDefault;

		public int Columns
		{
			get { return _columns; }
			set { Set(() => Columns, ref _columns, value); }
		}

		public static readonly double LineRemovalToleranceDefault = 0.1;

		public static readonly AtomicElement<double> LineRemovalToleranceElement = new AtomicElement<double>(
			nameof(_lineRemovalTolerance),
			LineRemovalToleranceDefault,
			new[]
			{
				new AtomicVersion<double>(1, PatternArraySettingsXml.Constants.V0001.LineRemovalTolerance, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
			});

		private double _lineRemovalTolerance = LineRemovalToleranceDefault;

		public double LineRemovalTolerance
		{
			get { return _lineRemovalTolerance; }
			// Stored only after passing through MinMax with 0.001 and 0.200, the same bounds
			// PatternArray exposes.
			set { Set(() => LineRemovalTolerance, ref _lineRemovalTolerance, value.MinMax(MinimumLineRemovalTolerance, MaximumLineRemovalTolerance)); }
		}

		public static double MinimumLineRemovalTolerance => 0.001;

		public static double MaximumLineRemovalTolerance => 0.200;
	}
}
