/*
 * Report for moved patterns: both constructors record the patterns as items and list them under a
 * header that names the target.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	public class TranslatePatternsReport : OperationReport
	{
		/// <inheritdoc />
		public TranslatePatternsReport( IReadOnlyCollection<Pattern> patterns, double x, double y ) : base( null, null )
		{
			SetItems( patterns );
			// The header shows three decimals, so an x of 1.5 and a y of 2 give "X: 1.500, Y:
			// 2.000".
			Details = ReportHelpers.BuildPatternIdentificationList( $"X: {x:F3}, Y: {y:F3}", patterns );
		}

		/// <inheritdoc />
		public TranslatePatternsReport( IReadOnlyCollection<Pattern> patterns, Axis axis, double value ) : base( null, null )
		{
			SetItems( patterns );
			// The axis name comes from the enum value, as in "X: 10.000".
			Details = ReportHelpers.BuildPatternIdentificationList( $"{axis}: {value:F3}", patterns );
		}

		public override string Title => GetTitle( Resources.MovePattern, Resources.MovePatterns );

		public override string Description => Resources.PatternsWereMoved;

		public override string ImageName => @"MoveFreely";

		public override string Details { get; }
	}
}
