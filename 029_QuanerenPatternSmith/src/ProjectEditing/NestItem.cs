/*
 * Renders one nest as a thumbnail bitmap and exposes it as a WPF image source. It draws with the
 * same copies, flaws and brushes that the nest editor's canvas holds. The image is built on the
 * first read of ImageSource and then cached. Width and height are clamped once, at construction.
 * If the nest is no longer in the project, or rendering throws, the result is null. Because null
 * is not cached, the next read tries again.
 */
using System;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Project;
using SharpDX;
using Color = System.Windows.Media.Color;
using RenderDescription = Quaneren.Presentation.Core.Rendering.Elements.RenderDescription;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public class NestItem : ObservableObject
    {
        public NestItem(ProjectDocument document, Nest nest, Int32 width = 200, Int32 height = 100)
        {
            Document = document;
            Nest = nest;
            // Clamps each size to 16..8192 pixels: a width of 10 becomes 16, 10000 becomes 8192,
            // and 200 stays 200.
            Width = Math.Min(Math.Max(width, 16), 8192);
            Height = Math.Min(Math.Max(height, 16), 8192);
        }

        #region image

        public ProjectDocument Document { get; }
        public Nest Nest { get; }
        public Int32 Width { get; }
        public Int32 Height { get; }
        private System.Windows.Media.ImageSource _imageSource;

        private System.Windows.Media.ImageSource BuildImage()
        {
            // This is checked first so that the editor's per-nest lookups below are only indexed
            // with a nest the project still holds.
            if (!Document.Project.Nests.Contains(Nest))
                return null;
            try
            {
                using (var generator = new RenderToBitmapGenerator(new Size2(Width, Height)))
                {
                    generator.AlternateElementMode = AlternateElementMode.Enabled;
                    generator.IgnoreFillOutlines = true;
                    var copies = Document.NestEditor.Copies[Nest];
                    var flaws = Document.NestEditor.Flaws[Nest];
                    // Merges the render descriptions of every copy of this nest, followed by those
                    // of every flaw, into one set for a single drawing pass.
                    var renderDescriptions = new Quaneren.Presentation.Core.Rendering.Elements.RenderDescriptions(copies.Values.SelectMany(v => v.RenderDescriptions).Concat(flaws.SelectMany(f => f.Value.RenderDescriptions)));
                    var brushes = Document.NestEditor.Canvas.Brushes.ToList();
                    var scalableBrushes = Document.NestEditor.Canvas.ScalableBrushes;
                    var constantBrushes = Document.NestEditor.Canvas.ConstantBrushes;
                    // The viewport is the nest's own bounds, so the whole nest is fitted into the
                    // Width × Height bitmap.
                    return generator.GetImage(Nest.GetBounds().ToRectangleF(), renderDescriptions, brushes, scalableBrushes, constantBrushes);
                }
            }
            catch (Exception)
            {
                // Any rendering failure gives no image. ImageSource leaves its cache empty in that
                // case, so a later read rebuilds the image.
                return null;
            }
        }

        public System.Windows.Media.ImageSource ImageSource => _imageSource ?? (_imageSource = BuildImage());

        #endregion
    }
}
