/*
 * Opens the pattern-cleanup dialog, but only when at least one optimization method is enabled and
 * the editor's undo/redo manager has no active execution source. If a source is active, the call
 * returns false and keeps the retry callback. It also subscribes to ExecutionSourcesChanged, so
 * the callback runs on the next change. Otherwise it blocks execution from the editor and shows a
 * modal CleanupPatternsWindow bound to a new CleanupPatternsProcess, which does the work. The
 * dialog's result is returned.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;
using System.Windows;
using System.Collections.Generic;

namespace Quaneren.Presentation.Project.Features
{
    public class CleanupPatterns : Feature
    {
        private System.Action _retryFeatureAction;
        public CleanupPatterns(IEditor editor) : base(editor)
        {
        }

        public bool? Optimize(AutomaticReplacementConfiguration configuration, IEnumerable<Pattern> patterns, System.Action retryFeature = null)
        {
            if (configuration.NoMethodsSelected())
            {
                UniformMessageBox.ShowWarning(System.Windows.Application.Current.MainWindow, Quaneren.Presentation.Core.Properties.Resources.NoOptimizationMethodsEnabled, MessageBoxButton.OK, null);
                return false;
            }
            if (UndoRedoManager.HasExecutionSource(Editor))
            {
                // Only the most recent callback is kept, so a second blocked call replaces the
                // first one's callback.
                _retryFeatureAction = retryFeature;
                UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return false;
            }

            // CleanupPatternsProcess.OptimizeFinished calls PermitExecutionFrom just before it
            // replaces the patterns.
            UndoRedoManager.PreventExecutionFrom(Editor);
            return new CleanupPatternsWindow()
            {
                DataContext = new CleanupPatternsProcess(Editor, configuration, patterns),
                Owner = System.Windows.Application.Current.MainWindow
            }.ShowDialog();              
        }

        private void UndoRedoManager_ExecutionSourcesChanged(object sender, EventArgs e)
        {
            // Removing the handler first makes each retry one-shot. If the retried call is blocked
            // again, Optimize subscribes anew.
            UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;
            _retryFeatureAction?.Invoke();
            _retryFeatureAction = null;
        }
    }
}
