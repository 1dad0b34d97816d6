/*
 * Declares the base project editor contract: a project definition, brushes with a rebuild call, a
 * settable undo/redo manager, a WPF Border view and focus state. It also covers visual build
 * errors, which can be queued and written to a named file, and a visual snapshot.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using SharpDX.Direct2D1;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core
{
    public interface IProjectBasedEditor
    {
        ProjectDefinition ProjectDefinition { get; }

        ProjectBrushes Brushes { get; }
        void RebuildBrushes();

        Manager UndoRedoManager { get; set; }
        Border View { get; }

        bool HasFocus { get; }

        void QueueVisualBuildError(string error);
        void WriteVisualBuildErrorsToLogFile(string fileName);

        VisualSnapshot GetVisualSnapshot();
    }
}
