using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.PatternSmith.PatternEditing;
using PrintedGraphicsPage = Quaneren.PatternSmith.Printing.PrintedGraphicsPage;
using FrameworkResource = Quaneren.Common.Localization.Resource.FrameworkResource;
using ResX = Quaneren.PatternSmith.Common.Localization.Resource.Options.EditOptionResource;
using CommonResource = Quaneren.PatternSmith.Common.Localization.Resource.CommonResource;
using Quaneren.Presentation.Core.Patterns;
using Quaneren.Common.UI.Controls;
using Quaneren.Common.UI.Localizers;
using Quaneren.Presentation.Core;
using Quaneren.Core;
using Quaneren.Presentation.ProjectData;
using Quaneren.PatternSmith.Support;
using Quaneren.PatternSmith.Printing;
using Quaneren.Common.UI.ViewModels;
using Quaneren.Core.Patterns;
using Quaneren.Common.UI;
using Quaneren.Presentation.Core.Context;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.Common.Dialogs;
using Quaneren.Common.Localization;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Core.Services;
using Quaneren.Presentation.ProjectBuilder;
using Quaneren.Presentation.Plotting;
using Quaneren.Core.Nesting;
using Quaneren.Plotting.Engine;
using Quaneren.PatternSmith.Materials.Plotting;
using Quaneren.PatternSmith.PatternEditing.ExternalGraphicsEditor;
using Quaneren.PatternSmith.PatternEditing.ExternalGraphicsEditor.Launcher;

namespace Quaneren.PatternSmith.PatternEditing
{
    /// <summary>
    /// Tells the editor how to finish an edit session. Each choice accepts or cancels the changes.
    /// </summary>
    public enum FinalizeEditOption
    {
        AcceptChanges,
        /// <summary>
        /// Accepts the changes and also hides the editor window.
        /// </summary>
        AcceptChangesAndHideWindow,
        CancelChanges,
        /// <summary>
        /// Discards the changes and also hides the editor window.
        /// </summary>
        CancelChangesAndHideWindow
    }
}
