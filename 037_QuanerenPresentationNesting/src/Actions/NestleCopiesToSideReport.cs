/*
 * Describes a nestle of copies toward one side for the undo history. In the constructor the arrow
 * key picks a side-specific title and description, which are stored rather than computed on each
 * read. The details list is headed by the displacement, which is infinite on one axis. A key other
 * than the four arrows throws ArgumentOutOfRangeException during construction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class NestleCopiesToSideReport : OperationReport
	{
		public NestleCopiesToSideReport(Key key, IReadOnlyCollection<Copy> copies, Point2d displacement)
		{
			SetItems(copies);
			// Built after SetItems, from the same key that produced the displacement.
			Title = GetTitle(key);
			Description = GetDescription(key);
			// The displacement is written with Point2d's own string form, so its infinite
			// component appears in the header.
			Details = CopyReportHelpers.BuildCopyIdentificationList($"Displacement: {displacement}", copies);
		}

		public override String Title { get; }
		public override String Description { get; }

		public override String ImageName
		{
			get { return "Nestle"; }
		}

		public override String Details { get; }

		/// <summary>
		/// Combines the single-copy and multi-copy resource for the side through the base GetTitle
		/// overload.
		/// </summary>
		private String GetTitle(Key key)
		{
			switch (key)
			{
				case Key.Left:
					return GetTitle(Resources.NestleCopyLeft, Resources.NestleCopiesLeft);
				case Key.Right:
					return GetTitle(Resources.NestleCopyRight, Resources.NestleCopiesRight);
				// Up and Down map to the top and bottom resources, matching the +Y and -Y
				// displacements of those keys.
				case Key.Up:
					return GetTitle(Resources.NestleCopyTop, Resources.NestleCopiesTop);
				case Key.Down:
					return GetTitle(Resources.NestleCopyBottom, Resources.NestleCopiesBottom);
				default:
					throw new ArgumentOutOfRangeException(nameof(key));
			}
		}

		private static String GetDescription(Key key)
		{
			switch (key)
			{
				case Key.Left:
					return Resources.CopiesWereNestledLeft;
				case Key.Right:
					return Resources.CopiesWereNestledRight;
				case Key.Up:
					return Resources.CopiesWereNestledTop;
				case Key.Down:
					return Resources.CopiesWereNestledBottom;
				default:
					throw new ArgumentOutOfRangeException(nameof(key));
			}
		}
	}
}
