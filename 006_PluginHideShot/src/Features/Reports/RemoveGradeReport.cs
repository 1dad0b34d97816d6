/*
 * Undo/redo report for removing grades, registering the patterns as its items and listing the
 * grade each one holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Core.UndoRedo;

using Plugin.HideShot.Properties;

namespace Plugin.HideShot.Features.Reports
{
    public sealed class RemoveGradeReport : OperationReport
    {
        public RemoveGradeReport( IReadOnlyCollection<Pattern> patterns )
        {
            SetItems( patterns );
            // One line per pattern as "PersistentId: grade name", or "null" without a
            // PatternGradeProperty; ids 7 (grade named Prime) and 9 (ungraded) give "7: Prime\n9:
            // null\n".
            Details = patterns.Aggregate( "", ( current, p ) => current + $"{p.PersistentId}: {p.ExtendedPatternProperties.GetProperty<PatternGradeProperty>( )?.Grade.Name ?? "null"}\n" );
        }

        public override String Title => GetTitle( Resources.RemovePatternGrade, Resources.RemovePatternsGrade );

        public override String Description => Resources.RemovePatternGradeDescription;

        public override String ImageName => "Delete";

        public override String Details { get; }
    }
}
