/*
 * Captures the brushes and pattern visuals of a project editor. The constructor subscribes to the
 * canvas brushes event, asks the canvas for brushes, then builds a pattern visual dictionary from
 * the editor's patterns. The handler copies the brushes and sets HasBrushes.
 */
using System;
using Quaneren.Core.Imaging;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Project
{
    public class ProjectEditorVisualSnapshot : VisualSnapshot
    {
        public ProjectEditorVisualSnapshot(ProjectEditor editor)
        {
            Editor = editor ?? throw new NullReferenceException(nameof(editor));
            // Subscribing before the request ensures that a reply raised during RequestBrushes is
            // still caught.
            Editor.Canvas.BrushesRequested += Canvas_BrushesRequested;
            Editor.Canvas.RequestBrushes(true);
            Visuals = new PatternVisualDictionary(editor.Patterns, true);
        }

        void Canvas_BrushesRequested(object sender, BrushesRequestedEventArgs e)
        {
            // The handler detaches itself first, so later brush requests on the same canvas do not
            // overwrite this snapshot's brushes.
            Editor.Canvas.BrushesRequested -= Canvas_BrushesRequested;

            Brushes = e.Brushes;
            ScalableBrushes = e.ScalableBrushes;
            ConstantBrushes = e.ConstantBrushes;
            IsBrushesCloned = e.IsBrushesCloned;
            HasBrushes = true;
        }

        public ProjectEditor Editor { get; }

        public PatternVisualDictionary Visuals { get; }
    }
}
