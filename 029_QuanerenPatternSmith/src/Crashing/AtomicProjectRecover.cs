using System.Threading;
using System.Windows;
using ActiproSoftware.Windows;
using Quaneren.Common.Localization;
using Quaneren.Common.UI.Controls;
using Quaneren.Common.UI.Converters;
using Quaneren.Common.UI.Dialogs;
using Quaneren.Core;
using Quaneren.Core.Collections;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Services;
using ResX = Quaneren.PatternSmith.Common.Localization.Resource.CrashDialogResource;

namespace Quaneren.PatternSmith.Crashing
{
    /// <summary>
    /// Creates the document during project recovery, using the helper that is passed in.
    /// </summary>
    internal delegate void CreateDocumentDelegate(ProjectRecoverHelper helper);

    /// <summary>
    /// Called when recovery ends. The token tells the handler whether recovery was cancelled.
    /// </summary>
    internal delegate void RecoveryFinishedDelegate(CancellationToken token);
}
