/*
 * Four ways to finish an edit: accept or cancel the changes, and in each case either keep the
 * window or also hide it.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.Presentation.Core;
using Quaneren.Core;
using Quaneren.PatternSmith.Printing;
using Quaneren.Core.Patterns;
using Quaneren.Common.UI;
using Quaneren.PatternSmith.Plotting;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Plotting;
using Quaneren.Core.Nesting;

namespace Quaneren.PatternSmith.PatternEditing
{
    public enum FinalizeEditOption
    {
        /// <summary>
        /// Has value zero, so AcceptChanges is what an unset FinalizeEditOption holds.
        /// </summary>
        AcceptChanges,
        AcceptChangesAndHideWindow,
        CancelChanges,
        CancelChangesAndHideWindow
    }
}
