/*
 * Captures an editor's visual state: the copy visuals, the flaw visuals, the bounds of each nest
 * that has copies, and the canvas brushes. The constructor subscribes to the canvas brush event
 * before requesting brushes, so the handler can fill the brush fields. The handler unsubscribes on
 * its first call, so HasBrushes only reports the first reply.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Core.Geometry;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Nesting
{
    public class NestEditorVisualSnapshot : VisualSnapshot
    {
        public NestEditorVisualSnapshot(NestEditor editor)
        {
            Editor = editor ?? throw new NullReferenceException(nameof(editor));
            Editor.Canvas.BrushesRequested += Canvas_BrushesRequested;
            // Subscribing first lets a reply raised by this request reach the handler.
            Editor.Canvas.RequestBrushes(true);
            Visuals = new NestCopyVisualDictionary(editor.Copies);
            Flaws = new NestFlawVisualDictionary(editor.Flaws);
            // The Bounds keys follow the nests in editor.Copies, with one GetNestBounds call per
            // nest.
            Bounds = new ReadOnlyDictionary<Nest, RectangularBounds>(editor.Copies.Select(p => new { p.Key, Bounds = editor.GetNestBounds(p.Key) }).ToDictionary(a => a.Key, a => a.Bounds));
        }

        private void Canvas_BrushesRequested(object sender, BrushesRequestedEventArgs e)
        {
            Editor.Canvas.BrushesRequested -= Canvas_BrushesRequested;
            Brushes = e.Brushes;
            ScalableBrushes = e.ScalableBrushes;
            ConstantBrushes = e.ConstantBrushes;
            IsBrushesCloned = e.IsBrushesCloned;
            HasBrushes = true;
        }

        public NestEditor Editor { get; }
        public NestCopyVisualDictionary Visuals { get; }
        public NestFlawVisualDictionary Flaws { get; }
        public ReadOnlyDictionary<Nest, RectangularBounds> Bounds { get; }
    }
}
