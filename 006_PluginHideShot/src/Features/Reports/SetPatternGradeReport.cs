/*
 * Undo/redo report for setting pattern grades, registering the patterns as its items and recording
 * each one's grade.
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
    public sealed class SetPatternGradeReport : OperationReport
    {
        public SetPatternGradeReport( IReadOnlyCollection<Pattern> patterns )
        {
            SetItems( patterns );
            // Built once here, one line per pattern as "PersistentId: grade name", or "null" when
            // no grade property is present; an empty collection gives an empty string.
            Details = patterns.Aggregate( "", ( current, p ) => current + $"{p.PersistentId}: {p.ExtendedPatternProperties.GetProperty<PatternGradeProperty>( )?.Grade.Name ?? "null"}\n" );
        }

        public override String Title => GetTitle( Resources.SetPatternGrade, Resources.SetPatternsGrade );

        public override String Description => Resources.SetPatternGradeDescription;

        public override String ImageName => "GradeHide";

        public override String Details { get; }
    }
}
