/*
 * Base for pattern visuals that turns a pattern's geometry into named render descriptions, placed
 * by the pattern's rotation and location. Both constructors fix the transform from the pattern
 * when the object is created. One leaves building to BuildFromPattern, which a subclass calls once
 * its own state is ready, and the other takes over an existing resource. BuildFromPattern
 * assembles the perimeter, entities, centermark, label, flip icons, placement group text and
 * pickup label using editor brushes. UpdateFlipIconState later picks which single flip icon to
 * show by inspecting the pattern's copies in a nest.
 */
using SharpDX;
using SharpDX.Direct2D1;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Projection;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Project.Properties;
using Pattern = Quaneren.Core.Pattern;
using System;
using System.Linq;
using AntialiasMode = SharpDX.Direct2D1.AntialiasMode;

namespace Quaneren.Presentation.Project
{
    public abstract class PatternVisualBuilder : PatternBaseVisualBuilder
    {
        protected PatternVisualBuilder(IEditor editor, IResourceLifetimeManager lifetimeManager, VisualDependencyContainer dependencyContainer, Pattern pattern)
            : base (lifetimeManager, dependencyContainer, GetTransform(pattern))
        {
            // A null editor or pattern is rejected with ArgumentNullException.
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
        }

        /// <summary>
        /// Takes over the descriptions of an existing resource instead of building them again.
        /// </summary>
        protected PatternVisualBuilder(IEditor editor, VisualDependencyContainer dependencyContainer, Pattern pattern, VisualResource resource)
            : base (dependencyContainer, resource, GetTransform(pattern))
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
        }

        protected virtual void BuildFromPattern()
        {
            // The notched perimeter is computed once and shared by the perimeter and entity
            // descriptions.
            var perimeterResult = Pattern.GetPerimeterWithNotches(false);
            BuildPerimeterDescriptions(perimeterResult);
            BuildEntityDescriptions(perimeterResult, true, Editor.Brushes.Common[ProjectBrush.Fiducial], Editor.Brushes.Common[ProjectBrush.MasterFiducial]);

            BuildCentermarkDescription(new SharpDX.Size2F((float)Editor.CentermarkSize.Width, (float)Editor.CentermarkSize.Height), Editor.Brushes.Common[ProjectBrush.Centermark], Editor.Brushes.Common[ProjectBrush.Background]);
            var bounds = Pattern.GetBounds();
            var iconSize = new Vector2(6, 2);
            // The label is anchored top-left and shifted up by half the pattern's bounds height.
            // It also gets an offset of (0, -iconSize.Y - 8), which for the 6 by 2 icon size is
            // (0, -10).
            var labelProperties = new PatternLabelProperties(Editor.Brushes.Common[ProjectBrush.Centermark], Editor.Brushes.Common[ProjectBrush.Background], Editor.Brushes.Common[ProjectBrush.Transparent], iconSize, TextElementHorizontalAlignment.Left, TextElementVerticalAlignment.Top, Matrix3x2.Translation(0, -(float)(bounds.Height / 2)), new Vector2(0f, -iconSize.Y - 8f));
            BuildLabelDescription(() => Label, labelProperties);

            BuildFlipIcons();

            var fillColorType = default(ProjectionFillColorType);
            BuildPlacementGroupDescription(ProjectionUtilities.PickupGroupText(Pattern, Editor.PlacementGroups, DependencyContainer.ProjectorSettings, ref fillColorType),
                Editor.Brushes.Common[ProjectBrush.PlacementGroupText],
                Editor.Brushes.Common[ProjectBrush.PlacementGroupFill],
                Editor.Brushes.Common[ProjectBrush.PlacementGroupStroke]);
            BuildPickupLabelDescription(-1, Editor.Brushes.Common[ProjectBrush.PickupLabel]);
        }

        /// <summary>
        /// SharpDX multiplies row vectors left to right, so points are first rotated about the
        /// pattern origin and then moved to the pattern's location. The rotation value is passed to
        /// Matrix3x2.Rotation, which takes radians.
        /// </summary>
        private static Matrix3x2 GetTransform(Pattern pattern) => Matrix3x2.Rotation((float)pattern.Rotation) * Matrix3x2.Translation(pattern.Location.ToVector2());

        public IEditor Editor { get; }
        /// <summary>
        /// Requires the editor to implement IProjectEditor; with any other editor this cast throws
        /// InvalidCastException.
        /// </summary>
        public override Canvas Canvas => ((IProjectEditor)Editor).Canvas;

        protected override int BoxPerimeterBrushIndex => Editor.Brushes.Common[ProjectBrush.BoxPerimeter];

        public Pattern Pattern { get; }
        protected override Point2d Location => Pattern.Location;
        protected override PerimeterType PerimeterType => Pattern.PerimeterType;

        protected override Poly2d GetBoxPerimeter() => Pattern.GetNestingBoxPerimeter();

        private void BuildFlipIconRenderDescription(string imageName, PatternElement patternElement)
        {
            var imageSize = Canvas.GetBitmapImageSize(imageName);

            // When the canvas reports a zero size for the image, no description is added for that
            // flip element.
            if (imageSize == SharpDX.Size2.Zero)
                return;

            // Centers the bitmap on the origin: a 24 by 16 image spans from (-12, -8) to (12, 8).
            var bitmapRectangle = new SharpDX.RectangleF(-(imageSize.Width / 2f), -(imageSize.Height / 2f), imageSize.Width, imageSize.Height);

            // Each flip icon gets its own non-shareable, aliased description in the flip icon
            // rendering group and z-order, drawn with the visual's transform.
            var renderDescription = new RenderDescription(
                new BitmapElement(imageName, 1.0f, Transform, destinationRectangle: bitmapRectangle, flags: BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly), null)
            {
                ZOrder = ProjectRenderingZOrders.PatternFlipIcons,
                RenderingGroup = ProjectRenderingGroups.FlipIcons,
                AntialiasMode = AntialiasMode.Aliased,
                IsShareable = false
            };

            AddRenderDescription(renderDescription, patternElement);
        }

        private void BuildFlipIcons()
        {
            BuildFlipIconRenderDescription("FlipH", PatternElement.FlipHorizontal);
            BuildFlipIconRenderDescription("FlipV", PatternElement.FlipVertical);
            BuildFlipIconRenderDescription("FlipHV", PatternElement.FlipHorizontalAndVertical);
        }

        public void UpdateFlipIconState(Nest nest, Pattern pattern, bool isSelected)
        {
            // All three icons are hidden first, so at most one is visible after this call.
            NamedRenderDescriptions[PatternElement.FlipHorizontal].IsVisible = false;
            NamedRenderDescriptions[PatternElement.FlipVertical].IsVisible = false;
            NamedRenderDescriptions[PatternElement.FlipHorizontalAndVertical].IsVisible = false;

            // Get the list of axes that this pattern has been flipped on in the nest
            var flips = nest.Copies.Where(c => c.Source.References(pattern)).Select(c => c.Flip).Except(new[] { Axis.None }).Distinct().ToList();

            // Copies with no flip are excluded, so a pattern whose copies in the nest are all
            // unflipped shows no icon.
            if (!flips.Any())
                return;

            // A combined X|Y flip, or separate copies flipped on X and on Y, selects the combined
            // icon rather than two single ones. Any icon is visible only while the pattern is
            // unselected.
            if (flips.Contains(Axis.X | Axis.Y) || (flips.Contains(Axis.X) && flips.Contains(Axis.Y)))
                NamedRenderDescriptions[PatternElement.FlipHorizontalAndVertical].IsVisible = !isSelected;
            else if (flips.Contains(Axis.X))
                NamedRenderDescriptions[PatternElement.FlipHorizontal].IsVisible = !isSelected;
            else if (flips.Contains(Axis.Y))
                NamedRenderDescriptions[PatternElement.FlipVertical].IsVisible = !isSelected;
        }
    }
}
