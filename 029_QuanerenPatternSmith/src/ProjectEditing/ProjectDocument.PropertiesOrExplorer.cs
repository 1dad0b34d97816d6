using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Quaneren.Vision;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing.Plotting;
using Quaneren.PatternSmith.ProjectEditing.Properties;
using Quaneren.Plotting.Data;
using Quaneren.Plotting.UI;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Nesting.Actions;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Plotting;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Actions;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PrintedGraphics;

using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Quaneren.PatternSmith.ToolPriority;



namespace Quaneren.PatternSmith.ProjectEditing
{
    public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource, IPatternOperationContainer
    {
        #region Nested Types

        /// <summary>
        /// Runs after a build event so the nest editor can zoom to fit once the nest length has
        /// been adapted.
        /// </summary>
        private class ZoomAllAfterNestLengthAdaptation : IPostBuildEventOperation
        {
            private readonly NestEditor _editor;

            public ZoomAllAfterNestLengthAdaptation(NestEditor editor)
            {
                _editor = editor;
            }

            #region IPostBuildEventOperation Members

            public void RunPostOperation()
            {
                // Zooms after the rebuild rather than before, so the fit covers the adapted nest
                // extent.
                _editor.ZoomAll();
            }

            #endregion
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the view copy properties or explorer command.
        /// </summary>
        /// <value>The view copy properties or explorer command.</value>
        public RelayCommand ViewCopyPropertiesOrExplorerCommand
        {
            get { return _viewCopyPropertiesOrExplorerCommand ?? (_viewCopyPropertiesOrExplorerCommand = new RelayCommand(ViewCopyPropertiesOrExplorer, CanViewCopyPropertiesOrExplorer)); }
        }
        /// <summary>
        /// Views the copy properties or copy explorer.
        /// </summary>
        private void ViewCopyPropertiesOrExplorer()
        {
            // Repeats the command's guard because the method is also reached directly from
            // ViewPropertiesOrExplorer, which does not check it.
            if (!CanViewCopyPropertiesOrExplorer())
            {
                return;
            }

            //If CopyExplorerView is currently visible, the button should be a
            //CopyProperties button, and clicking it should activate CopyProperties (and in turn,
            //deactivates CopyExplorerView).
            if (
                    NestEditor.CurrentCopies.VirtuallySelected.Any()
                    )
            {
                // Snapshots the virtually selected keys into a read-only list first, so clearing
                // the explorer selection below cannot change what gets selected.
                var copies =
                    (from i in NestEditor.CurrentCopies where i.Value.IsVirtuallySelected select i.Key).ToList().AsReadOnly();

                var report = SelectCopiesReport.SelectCopies(copies);

                // The explorer selection is cleared before the editor selects, so the explorer
                // does not keep copies that no longer match the editor's selection.
                CopyExplorer.ClearSelectedCopies();
                NestEditor.SelectCopies(copies, report);

                // Visibility, header and can-execute are raised after the selection changes,
                // because all of them depend on the new selection.
                RaisePropertyChanged(() => CopyExplorerVisibility);
                RaisePropertyChanged(() => CopyPropertiesVisibility);
                ViewCopyPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => ViewCopyPropertiesOrExplorerHeader);
                RaisePropertyChanged(() => ViewCopyPropertiesOrExplorerVisibility);

                // Raised last, once the panel state reflects the new selection.
                NestPropertiesActivationRequested?.Invoke(this, EventArgs.Empty);
            }
            //If CopyProperties is currently visible, the button should be a
            //CopyExplorer button, and clicking it should activate CopyExplorer (and in turn,
            //deactivates CopyProperties).
            else
            {
                // Captured before deselecting, since DeselectAllCopies empties the selection that
                // the explorer must show afterwards.
                List<Copy> selectedCopies = NestEditor.CurrentCopies.Selected.ToList();
                EventHandler selectedChangedHandler = null;
                // A one-shot handler: it unsubscribes itself first, so later selection changes do
                // not reopen the explorer or re-select copies.
                selectedChangedHandler = (sender, e) =>
                {
                    NestEditor.SelectedChanged -= selectedChangedHandler;
                    RaisePropertyChanged(() => CopyExplorerVisibility);
                    RaisePropertyChanged(() => CopyPropertiesVisibility);
                    CopyExplorer.SelectCopies(selectedCopies);
                    CopyExplorer.ScrollToSelectedItem();
                    ViewCopyPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(() => ViewCopyPropertiesOrExplorerHeader);
                    RaisePropertyChanged(() => ViewCopyPropertiesOrExplorerVisibility);
                };
                // Subscribed before DeselectAllCopies, so the handler sees the SelectedChanged
                // event raised by that call.
                NestEditor.SelectedChanged += selectedChangedHandler;

                NestEditor.DeselectAllCopies();
            }
        }

        /// <summary>
        /// Determines whether this instance [can view copy properties or Explorer].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can view copy properties or explorer]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanViewCopyPropertiesOrExplorer()
        {
            // Virtual selection counts too, so the toggle stays available while copies are only
            // highlighted in the explorer; disabled while the editor is busy.
            return NestEditor.CurrentCopies.GetRealOrVirtualSelected().Any() &&
                NestEditor.IsIdle;
        }

        /// <summary>
        /// Gets the view properties or explorer command.
        /// </summary>
        /// <value>The view properties or explorer command.</value>
        public RelayCommand ViewPropertiesOrExplorerCommand
        {
            get { return _viewPropertiesOrExplorerCommand ?? (_viewPropertiesOrExplorerCommand = new RelayCommand(ViewPropertiesOrExplorer, CanViewPropertiesOrExplorer)); }
        }

        #endregion

        #region Methods




        /// <summary>
        /// Views the properties user control or the explorer user control for the respective view in the scene.
        /// </summary>
        private void ViewPropertiesOrExplorer()
        {
            // Read once into a local so both type checks test the same view.
            IView activeView = ActiveView;
            if (activeView != null)
            {
                if (activeView is ProjectEditor)
                {
                    ViewPatternPropertiesOrExplorer();
                }
                else if (activeView is NestEditor)
                {
                    ViewCopyPropertiesOrExplorer();
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can view properties or explorer].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the editing mode is project editing; otherwise, <c>false</c>.
        /// </returns>
        private bool CanViewPropertiesOrExplorer()
        {
            // Only project editing mode allows the toggle; in other modes the command is disabled.
            return EditingMode == EditingMode.ProjectEditing;
        }

        /// <summary>
        /// Event handler after pattern is changed.  Update the <see cref="PatternExplorerView"/> UI.
        /// </summary>
        /// <remarks>Added this since mat length dynamic adapt logic changes pattern and regenerate nest. The
        /// mat length adaption logic however do not know about user interface. It uses PatternExplorer object's
        /// rebuild method to refresh itself with updated pattern collection. After refreshed, PatterExplorer's
        /// SelectedItems is no longer referenced in UI and is lost during the refresh. As a result, we cannot 
        /// see the selected item when we zoom. This method is added to force UI to refresh itself too. This is
        /// a rather convulated logic, but it seems to work.
        /// </remarks>
        private void RefreshPatternExplorer()
        {
            // Marshalled through Dispatch because the pattern change can come from the nest length
            // adaptation rather than from the UI.
            Dispatch(
                delegate
                {
                    PatternExplorer.RebuildCollection();
                });
        }
        #endregion
    }
}
