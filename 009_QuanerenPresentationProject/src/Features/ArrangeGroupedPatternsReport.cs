/*
 * Describes an arrange-grouped-patterns operation as an OperationReport. The constructor records
 * the old patterns as the report's items and builds a details text that pairs old and new patterns
 * under an empty header. Title, description and image name come from fixed resources.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	public class ArrangeGroupedPatternsReport : OperationReport
	{
		/// <inheritdoc />
		public ArrangeGroupedPatternsReport( IReadOnlyCollection<Pattern> oldPatterns, IReadOnlyCollection<Pattern> newPatterns )
			: base( null, null )
		{
			SetItems( oldPatterns );
			Details = ReportHelpers.BuildPatternIdentificationList( string.Empty, oldPatterns, newPatterns );
		}

		public override string Title => GetTitle(  Resources.ArrangeGroupedPattern, Resources.ArrangeGroupedPatterns );

		public override string Description => Resources.ArrangeGroupedPatternsDescription;

		public override string ImageName => @"ArrangePatterns";

		public override string Details { get; }
	}
}
