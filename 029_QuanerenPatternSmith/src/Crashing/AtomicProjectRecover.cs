/*
 * Two delegate signatures: one is handed a ProjectRecoverHelper to create a document, the other
 * receives a CancellationToken when recovery finishes.
 */
using System.Threading;
using System.Windows;
using ActiproSoftware.Windows;
using Quaneren.Core;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;

namespace Quaneren.PatternSmith.Crashing
{
    internal delegate void CreateDocumentDelegate(ProjectRecoverHelper helper);

    internal delegate void RecoveryFinishedDelegate(CancellationToken token);
}
