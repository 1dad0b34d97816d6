/*
 * Callback signature that builds an OperationReport from a read-only pattern collection and a
 * Point2d displacement.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Project
{
    public delegate OperationReport ReportGenerationMethod(IReadOnlyCollection<Pattern> patterns,
                                                           Point2d displacement);
}
