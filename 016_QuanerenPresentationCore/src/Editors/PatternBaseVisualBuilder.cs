/*
 * Provides the shared base for the visuals of a nesting pattern: it turns a perimeter, centermark,
 * label, placement group number and pickup number into render descriptions. Subclasses supply the
 * location, perimeter type, box polygon and brush indices, then call the Build methods to create
 * and register the descriptions. Each main description is registered under a PatternElement key,
 * so the resource-based constructor can look it up again in NamedRenderDescriptions and restore it
 * to its property. Brush indices come from each entity's layer through the ToolMap and the
 * editor's brushes. When a layer or brush has no mapping, a fallback brush is used and a
 * diagnostic report is queued on the editor.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Text;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Subclasses provide the abstract members below. The Build methods read them while building,
    /// so they must already return valid values when a Build method is called.
    /// </summary>
    public abstract class PatternBaseVisualBuilder : VisibilityToggleVisual
    {
        /// <summary>
        /// The 0-level FlatteningTolerance for the PatternPerimeter. 1 has proved to be a good number through testing.
        /// </summary>
        public static readonly float BoxPerimeterAlternateElementLevel0 = 1f;

        /// <summary>
        /// Converted to a Vector2 to place the centermark when BuildCentermarkDescription(size,
        /// brush, backgroundBrush) runs.
        /// </summary>
        protected abstract Quaneren.Core.Geometry.Point2d Location { get; }

        /// <summary>
        /// Checked only when the perimeter result has at least one entity. Derived selects the
        /// outline built from those entities; any other value selects the dashed box.
        /// </summary>
        protected abstract PerimeterType PerimeterType { get; }

        /// <summary>
        /// The polygon used by BuildBoxPerimeter, both for the drawn box and for the bounds that
        /// set its alternate threshold.
        /// </summary>
        protected abstract Poly2d GetBoxPerimeter();

        /// <summary>
        /// Brush for the dashed stroke of the box perimeter. The fill uses CurrentFillBrushIndex
        /// instead.
        /// </summary>
        protected abstract int BoxPerimeterBrushIndex { get; }

        /// <summary>
        /// Fill brush for the perimeter description in both the derived path and the box path.
        /// </summary>
        public abstract int CurrentFillBrushIndex { get; }

        protected VisualDependencyContainer DependencyContainer { get; }

        /// <summary>
        /// Set by BuildDerivedPerimeter or BuildBoxPerimeter, or recovered from a stored perimeter
        /// description. It stays null if none of these has run.
        /// </summary>
        public SharpDX.Direct2D1.Geometry PerimeterGeometry { get; protected set; }

        public RenderDescription PerimeterDescription { get; protected set; }

        protected RenderDescription CentermarkDescription { get; set; }

        public RenderDescription PlacementGroupDescription { get; set; }

        protected RenderDescription PickupLabelDescription { get; set; }

        /// <summary>
        /// The entity's label.
        /// </summary>
        public virtual string Label => "";

        /// <summary>
        /// The font family of the entity's label.
        /// </summary>
        public virtual string FontFamily => "Segoe UI";

        /// <summary>
        /// The font size of the entity's label.
        /// </summary>
        public virtual float FontSize => 12;

        /// <summary>
        /// The font size of the entity's placement group number.
        /// </summary>
        public virtual float PlacementGroupFontSize => 12;

        /// <summary>
        /// Used for a fresh build. Every description property stays null until the matching Build
        /// method is called.
        /// </summary>
        protected PatternBaseVisualBuilder(IResourceLifetimeManager lifetimeManager, VisualDependencyContainer dependencyContainer, Matrix3x2 transform)
            : base(lifetimeManager, dependencyContainer.ToolMap, transform, isVisible: true)
        {
            DependencyContainer = dependencyContainer;
        }

        /// <summary>
        /// Rebuilds the builder from an existing VisualResource. Each description is looked up by
        /// its PatternElement key, and a missing key leaves that property null.
        /// </summary>
        protected PatternBaseVisualBuilder(VisualDependencyContainer dependencyContainer, VisualResource resource, Matrix3x2 transform)
            : base(dependencyContainer.ToolMap, resource, transform, isVisible: true)
        {
            DependencyContainer = dependencyContainer;

            RenderDescription description;

            if (NamedRenderDescriptions.TryGetValue(PatternElement.Perimeter, out description))
            {
                PerimeterDescription = description;

                // Takes the geometry from the stored description's GeometryElement rather than
                // rebuilding it, so hit-testing and drawing keep working on the same geometry.
                PerimeterDescription.ElementAs<GeometryElement>(geo => { PerimeterGeometry = geo.Geometry; });
            }

            RenderDescription centermark;

            if (NamedRenderDescriptions.TryGetValue(PatternElement.Centermark, out centermark))
            {
                CentermarkDescription = centermark;
            }

            RenderDescription placementGroup;

            if (NamedRenderDescriptions.TryGetValue(PatternElement.PlacementGroup, out placementGroup))
            {
                PlacementGroupDescription = placementGroup;
            }

            RenderDescription pickupLabel;

            if (NamedRenderDescriptions.TryGetValue(PatternElement.PickupLabel, out pickupLabel))
            {
                PickupLabelDescription = pickupLabel;
            }
        }

        /// <summary>
        /// Reuses the source builder's container, geometry and descriptions as they are, without
        /// calling any Build method.
        /// </summary>
        protected PatternBaseVisualBuilder(PatternBaseVisualBuilder builder) : base(builder, true)
        {
            DependencyContainer = builder.DependencyContainer;

            PerimeterGeometry = builder.PerimeterGeometry;
            PerimeterDescription = builder.PerimeterDescription;
            CentermarkDescription = builder.CentermarkDescription;
            PlacementGroupDescription = builder.PlacementGroupDescription;
            PickupLabelDescription = builder.PickupLabelDescription;
        }

        /// <summary>
        /// A derived outline is used only when the perimeter type is Derived and at least one
        /// perimeter entity exists; every other case, including an empty perimeter, gets the dashed
        /// bounding box.
        /// </summary>
        protected void BuildPerimeterDescriptions(PerimeterResult perimeterResult)
        {
            // This count check must come before the derived path, because BuildDerivedPerimeter
            // reads Perimeter[0] without checking.
            if (perimeterResult.Perimeter.Count > 0)
            {
                if(PerimeterType == PerimeterType.Derived)
                {
                    BuildDerivedPerimeter(perimeterResult);

                    return;
                }
            }

            BuildBoxPerimeter();
        }

        /// <summary>
        /// If the first entity is a single continuous entity, the geometry is built from it alone.
        /// Otherwise a path is built from all perimeter entities. Both are built with this visual's
        /// Transform.
        /// </summary>
        protected virtual void BuildDerivedPerimeter(PerimeterResult perimeterResult)
        {
            SharpDX.Direct2D1.Geometry perimeter = IsSingleContinuousEntity(perimeterResult.Perimeter[0]) ?
                Rendering.GeometryBuilders.Get(perimeterResult.Perimeter[0], null, Transform) :
                Rendering.GeometryBuilders.GetPath(perimeterResult.Perimeter, Transform);

            // Sets a fine flattening tolerance, the same value BuildBoxPerimeter uses.
            perimeter.FlatteningTolerance = 0.01f;

            PerimeterGeometry = perimeter;

            PerimeterDescription = new RenderDescription(new GeometryElement(PerimeterGeometry, CurrentFillBrushIndex))
            {
                ZOrder = ProjectRenderingZOrders.PatternPerimeter
            };

            // Registered under the Perimeter key so the resource-based constructor can restore
            // PerimeterDescription and PerimeterGeometry.
            AddRenderDescription(PerimeterDescription, PatternElement.Perimeter);

            //NOTE: Positioned here to ensure it is drawn after the perimeter.
            var fillOutlineDescription = new RenderDescription(new GeometryElement(PerimeterGeometry, Canvas.BackgroundBrushIndex,
                drawMethod: GeometryDrawMethod.Stroked,
                strokeWidthOptions: GeometryStrokeWidthOptions.UseMaskingStrokeWidthFromView))
            {
                IsVisible = Canvas.CurrentFillOutliningMode,
                Flags = RenderDescriptionFlags.UsedAsFillOutline,
                ZOrder = ProjectRenderingZOrders.PatternPerimeterMask
            };

            // Added without a PatternElement key, so the resource-based constructor does not
            // restore it into any property. Its visibility follows the canvas fill-outlining mode
            // at build time.
            AddRenderDescription(fillOutlineDescription);
        }

        /// <summary>
        /// Yields exactly one alternate, a bypass, compared LessThanOrEqual against a threshold
        /// that grows as the box shrinks.
        /// </summary>
        protected static IEnumerable<AlternateElement> GetBoxPerimeterAlternateElements(Poly2d perimeter)
        {
            var rectbounds = new RectangularBounds(perimeter);
            var bypass = new BypassElement();

            // Example: a 200 by 50 box gives 1 / min(200, 50) = 0.02, and a 10 by 40 box gives 1 /
            // 10 = 0.1. A side of zero makes the divisor zero.
            var adjustedFlatteningTolerance = PatternBaseVisualBuilder.BoxPerimeterAlternateElementLevel0 / (float)Math.Min(rectbounds.Width, rectbounds.Height);

            yield return new AlternateElement(bypass, adjustedFlatteningTolerance, LogicComparison.LessThanOrEqual);
        }

        /// <summary>
        /// Builds one transformed geometry and uses it for two descriptions at the same ZOrder: a
        /// fill with CurrentFillBrushIndex and a dashed stroke with BoxPerimeterBrushIndex.
        /// </summary>
        protected virtual void BuildBoxPerimeter()
        {
            Poly2d perimeter = GetBoxPerimeter();

            var strokeStyleProps = new StrokeStyleProperties() { DashStyle = DashStyle.Dash };
            var strokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyleProps);

            SharpDX.Direct2D1.Geometry geo = Rendering.Builders.PolylineBuilder.Make(perimeter);
            // Materialised once, so both descriptions receive the same list instead of running the
            // iterator twice.
            var elements = GetBoxPerimeterAlternateElements(perimeter).ToList();

            // The polyline is built in local coordinates and placed into view by this wrapper
            // using Transform.
            var transformed = new TransformedGeometry(ResourceManager.Direct2DFactory, geo, Transform) { FlatteningTolerance = 0.01f };
            PerimeterGeometry = transformed;

            PerimeterDescription = new RenderDescription(new GeometryElement(PerimeterGeometry, CurrentFillBrushIndex), elements) { ZOrder = ProjectRenderingZOrders.PatternPerimeter };
            AddRenderDescription(PerimeterDescription, PatternElement.Perimeter);
            // Only the fill is keyed as Perimeter. This stroked copy is added without a key and is
            // not restored by the resource-based constructor.
            AddRenderDescription(new RenderDescription(new GeometryElement(PerimeterGeometry, BoxPerimeterBrushIndex, drawMethod: GeometryDrawMethod.Stroked, strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled, strokeStyle: strokeStyle), elements) { ZOrder = ProjectRenderingZOrders.PatternPerimeter });
        }


        /// <summary>
        /// The rectangle is centred on the origin and moved to location by translation. Example: a
        /// size of 10 by 6 gives RectangleF(-5, -3, 10, 6). The centermark starts hidden and is
        /// drawn aliased.
        /// </summary>
        protected virtual RenderDescription BuildCentermarkDescription(Vector2 location, Size2F size, int brush, int backgroundBrush)
        {
            var centermarkElement = new RectangleElement(new RectangleF(-(size.Width / 2f), -(size.Height / 2f), size.Width, size.Height),
                Matrix3x2.Translation(location),
                brush,
                backgroundBrush,
                BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly,
                GeometryDrawMethod.Stroked,
                1f,
                true);

            var centermark = new RenderDescription(centermarkElement)
            {
                IsVisible = false,
                ZOrder = ProjectRenderingZOrders.PatternEntities,
                AntialiasMode = AntialiasMode.Aliased
            };

            return centermark;
        }

        protected void BuildCentermarkDescription(Size2F size, int brush, int backgroundBrush)
        {
            // Stores the result in CentermarkDescription and registers it under the Centermark key
            // for later restoration.
            CentermarkDescription = BuildCentermarkDescription(Location.ToVector2(), size, brush, backgroundBrush);
            AddRenderDescription(CentermarkDescription, PatternElement.Centermark);
        }

        /// <summary>
        /// The text starts empty and is read through textQueryFunction, so the label can change
        /// without being rebuilt. Font family and size come from the virtual FontFamily and
        /// FontSize properties.
        /// </summary>
        protected void BuildLabelDescription(Func<string> textQueryFunction, PatternLabelProperties properties)
        {
            var labelElement = new TextElement(Canvas, Transform, string.Empty, FontFamily, FontSize, properties.ForegroundBrush, BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly, textQueryFunction: textQueryFunction,
                viewSpaceDisplacement: properties.ViewSpaceDisplacement, localTransform: properties.LocalTransform, horizontalAlignment: properties.HorizontalAlignment, verticalAlignment: properties.VerticalAlignment)
            {
                BackgroundFlags = TextElementBackgroundFlags.All,
                BackgroundFillBrush = properties.BackgroundFillBrush,
                BackgroundStrokeBrush = properties.BackgroundStrokeBrush,
                BackgroundPadding = properties.BackgroundPadding,
                BackgroundRadius = new Vector2(2f, 2f)
            };

            var label = new RenderDescription(labelElement)
            {
                ZOrder = ProjectRenderingZOrders.PatternLabel,
                RenderingGroup = ProjectRenderingGroups.Labels
            };

            AddRenderDescription(label, PatternElement.Label);
        }

        /// <summary>
        /// Static, canvas-free variant for printing. The text is fixed, the caller supplies
        /// transform, font and brushes, and the description is returned rather than added to any
        /// visual.
        /// </summary>
        public static RenderDescription BuildLabelDescriptionForPrinting(string text, Matrix3x2 transform, TextElementHorizontalAlignment horizontalAlignment, TextElementVerticalAlignment verticalAlignment, string fontFamily, float fontSize, int brush, int backgroundFillBrush, int backgroundStrokeBrush, Vector2 padding)
        {
            var labelElement = new TextElement(null, transform, text, fontFamily, fontSize, brush, BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly, horizontalAlignment: horizontalAlignment, verticalAlignment: verticalAlignment)
            {
                BackgroundFlags = TextElementBackgroundFlags.All,
                BackgroundFillBrush = backgroundFillBrush,
                BackgroundStrokeBrush = backgroundStrokeBrush,
                BackgroundPadding = padding,
                BackgroundRadius = new Vector2(2f, 2f)
            };

            var label = new RenderDescription(labelElement)
            {
                ZOrder = ProjectRenderingZOrders.PatternLabel,
                RenderingGroup = ProjectRenderingGroups.Labels
            };

            return label;
        }

        /// <summary>
        /// Builds a centred text box that is both filled and stroked, with square corners (radius
        /// 0). This differs from the rounded labels above.
        /// </summary>
        private TextElement BuildPlacementGroupElement(string text, int foregroundBrush, int backgroundFillBrush, int backgroundStrokeBrush, float fontSize, Vector2 padding)
        {
            var labelElement = new TextElement(Canvas, Transform, text, FontFamily, fontSize, foregroundBrush, BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly,
                horizontalAlignment: TextElementHorizontalAlignment.Center, verticalAlignment: TextElementVerticalAlignment.Center)
            {
                BackgroundFlags = TextElementBackgroundFlags.Filled | TextElementBackgroundFlags.Stroked,
                BackgroundFillBrush = backgroundFillBrush,
                BackgroundStrokeBrush = backgroundStrokeBrush,
                BackgroundPadding = padding,
                BackgroundRadius = new Vector2(0f, 0f)
            };

            return labelElement;
        }

        /// <summary>
        /// The full-size label is the default. Alternates swap in a 0.75-scale label with half the
        /// padding, or bypass drawing entirely. Example with PlacementGroupFontSize 12: the small
        /// label uses font 9 and padding 6 by 3, with thresholds 5/12 ≈ 0.417 and 20/12 ≈ 1.667.
        /// </summary>
        protected RenderDescription GetPlacementGroupDescription(string text, int foregroundBrush, int backgroundFillBrush, int backgroundStrokeBrush)
        {
            var labelElement = BuildPlacementGroupElement(text, foregroundBrush, backgroundFillBrush, backgroundStrokeBrush, PlacementGroupFontSize, new Vector2(12, 6));
            var labelElementSmall = BuildPlacementGroupElement(text, foregroundBrush, backgroundFillBrush, backgroundStrokeBrush, PlacementGroupFontSize * .75f, new Vector2(6, 3));

            // Both thresholds are divided by the font size, so a larger font lowers the point at
            // which each alternate applies.
            var smallElement = new AlternateElement(new BypassElement(), 5f / PlacementGroupFontSize, LogicComparison.LessThanOrEqual);
            var smallElement2 = new AlternateElement(labelElementSmall, 20f / PlacementGroupFontSize, LogicComparison.LessThanOrEqual);

            var renderDescription = new RenderDescription(labelElement, new[] { smallElement, smallElement2 })
            {
                RenderingGroup = ProjectRenderingGroups.PlacementGroups,
                ZOrder = ProjectRenderingZOrders.PatternLabel,
                AntialiasMode = AntialiasMode.Aliased
            };

            return renderDescription;
        }

        protected void BuildPlacementGroupDescription(string text, int foregroundBrush, int backgroundFillBrush, int backgroundStrokeBrush)
        {
            // The description is kept in PlacementGroupDescription and registered under the
            // PlacementGroup key so it can be restored.
            PlacementGroupDescription = GetPlacementGroupDescription(text, foregroundBrush, backgroundFillBrush, backgroundStrokeBrush);

            AddRenderDescription(PlacementGroupDescription, PatternElement.PlacementGroup);
        }

        /// <summary>
        /// The number is drawn centred in Arial at 108. A negative number hides the description
        /// (for example -1 is hidden, 0 is shown), but it is still added.
        /// </summary>
        protected void BuildPickupLabelDescription(int number, int foregroundBrush)
        {
            var labelElement = new TextElement(Canvas, Transform, number.ToString(), "Arial", 108f, foregroundBrush, BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly,
                horizontalAlignment: TextElementHorizontalAlignment.Center, verticalAlignment: TextElementVerticalAlignment.Center);

            PickupLabelDescription = new RenderDescription(labelElement)
            {
                ZOrder = ProjectRenderingZOrders.PatternLabel,
                IsVisible = number >= 0
            };

            AddRenderDescription(PickupLabelDescription, PatternElement.PickupLabel);
        }

        /// <summary>
        /// Drops the first four lines of Environment.StackTrace and every frame starting with "
        /// at System.", so the report keeps only the application frames.
        /// </summary>
        private static void LogAppendStackTrace(StringBuilder builder)
        {
            builder.AppendLine("Stack Trace:");
            foreach (var item in Environment.StackTrace.Split('\n').Skip(4).Where(s => !s.StartsWith("   at System.")))
            {
                builder.Append(item);
            }
        }

        /// <summary>
        /// Writes the entity's type name, persistent id, layer and its ToString geometry text, each
        /// on its own indented line.
        /// </summary>
        private static void LogAppendEntityDetails(StringBuilder builder, Entity entity)
        {
            builder.AppendLine("Entity:");
            builder.AppendLine("   Type: " + entity.GetType().Name);
            builder.AppendLine($"   PID: {entity.PersistentId}");
            builder.AppendLine($"   Layer: {entity.Layer}");
            builder.AppendLine($"   Geometry: {entity.ToString()}");
        }

        private static void LogAppendToolCollection(StringBuilder builder, ToolCollection toolCollection)
        {
            builder.AppendLine("Tool Collection:");
            foreach (var item in toolCollection)
            {
                builder.AppendLine($"   [{item.GetType().Name}]: {item.Id}, \"{item.Name}\"");
            }
        }

        private static void LogAppendToolMap(StringBuilder builder, ToolMap toolMap)
        {
            builder.AppendLine("Tool Map:");
            foreach (var item in toolMap)
            {
                builder.AppendLine($"   {item.Key} -> [{item.Value.GetType().Name}]: {item.Value.Id}, \"{item.Value.Name}\"");
            }
        }

        /// <summary>
        /// Writes each undo operation's title, followed by each line of its details, trimmed and
        /// indented beneath it.
        /// </summary>
        private static void LogAppendUndoStack(StringBuilder builder, Manager manager)
        {
            builder.AppendLine("Undo Stack:");
            foreach (var item in manager.UndoOperations)
            {
                builder.AppendLine($"   {item.Report.Title}");

                foreach (var item2 in item.Report.Details.Split('\n'))
                {
                    builder.AppendLine($"   \t\t{item2.Trim()}");
                }
            }
        }

        /// <summary>
        /// The project definition is read through Canvas.Dispatcher.Invoke, which blocks until the
        /// dispatcher thread returns it. The finished report is handed to the editor through
        /// QueueVisualBuildError rather than thrown. A null tool means no layer with a similar name
        /// was found.
        /// </summary>
        protected void LogInvalidEntityLayer(IProjectBasedEditor editor, Entity entity, Tool tool)
        {
            ProjectDefinition project = Canvas.Dispatcher.Invoke(() => editor.ProjectDefinition);

            var builder = new StringBuilder();

            builder.AppendLine("Message:");
            builder.AppendLine("   Entity was constructed with a layer that does not exist in the current tool map.");

            LogAppendStackTrace(builder);
            LogAppendEntityDetails(builder, entity);
            LogAppendToolCollection(builder, project.ToolCollection);
            LogAppendToolMap(builder, ToolMap);

            builder.AppendLine("Tool:");
            builder.AppendLine(tool == null ? "   No matching layer found with similar name." : $"   Found matching layer mapped to [{tool.GetType().Name}]: {tool.Id}, \"{tool.Name}\"");

            LogAppendUndoStack(builder, editor.UndoRedoManager);

            editor.QueueVisualBuildError(builder.ToString());
        }

        /// <summary>
        /// Dereferences tool without a null check. The call in GetToolBrushIndex only reaches here
        /// with a non-null tool. The report also lists every tool-to-brush-index pair the editor
        /// currently holds.
        /// </summary>
        protected void LogInvalidEditorBrushes(IProjectBasedEditor editor, Entity entity, Tool tool)
        {
            ProjectDefinition project = Canvas.Dispatcher.Invoke(() => editor.ProjectDefinition);

            var builder = new StringBuilder();

            builder.AppendLine("Message:");
            builder.AppendLine("   SharpDX brush does not exist for Tool.");

            LogAppendStackTrace(builder);
            LogAppendEntityDetails(builder, entity);
            LogAppendToolCollection(builder, project.ToolCollection);
            LogAppendToolMap(builder, ToolMap);

            builder.AppendLine("Tool:");
            builder.AppendLine($"   [{tool.GetType().Name}]: {tool.Id}, \"{tool.Name}\"");

            builder.AppendLine("SharpDX Brushes:");
            foreach (var item in editor.Brushes.Tools)
            {
                builder.AppendLine($"   [{item.Key.GetType().Name}]: {item.Key.Id}, \"{item.Key.Name}\" -> Index: [{item.Value}]");
            }

            LogAppendUndoStack(builder, editor.UndoRedoManager);

            editor.QueueVisualBuildError(builder.ToString());
        }

        //NOTE: The construction of the brushes is asynchronous in the editor implementation, so there is a timing issue. If we have
        //                  not gotten the brushes yet, just wait for them, with a guard timeout.
        private static ProjectBrushes GetBrushes(IProjectBasedEditor editor)
        {
            // Brushes already built are returned at once. Otherwise the calling thread polls every
            // millisecond for about one second. It returns null if the brushes still do not exist,
            // and callers treat that as "no brush".
            if(editor.Brushes != null)
            {
                return editor.Brushes;
            }

            var stopwatch = Stopwatch.StartNew();

            while (editor.Brushes == null)
            {
                if(stopwatch.ElapsedMilliseconds > 1000)
                {
                    break;
                }

                Thread.Sleep(1);
            }

            stopwatch.Stop();

            return editor.Brushes;
        }

        /// <summary>
        /// Returns -1 when the lifetime manager is not an IProjectBasedEditor or when no brushes
        /// arrive. After that it resolves the layer to a tool, then the tool to a brush index. Each
        /// step falls back to a name match, and finally to the common Centermark brush.
        /// </summary>
        protected virtual int GetToolBrushIndex(Entity entity)
        {
            if (!(LifetimeManager is IProjectBasedEditor editor))
            {
                return -1;
            }

            ProjectBrushes brushes = GetBrushes(editor);

            if(brushes == null)
            {
                return -1;
            }

            Tool tool;

            if (!ToolMap.TryGetValue(entity.Layer, out tool))
            {
                //NOTE: This will return null, if the Tool is not found.
                tool = ToolMap.FirstOrDefault(p => p.Key.Name.Equals(entity.Layer.Name)).Value ??
                    ToolMap.FirstOrDefault(p => p.Key.Name.StartsWith(entity.Layer.Name)).Value;

                // Logged even when a fallback tool was found, so every lookup that misses the
                // layer is reported.
                LogInvalidEntityLayer(editor, entity, tool);

                if (tool == null)
                {
                    return brushes.Common[ProjectBrush.Centermark];
                }
            }

            if (brushes.Tools.TryGetValue(tool, out int index))
            {
                return index;
            }

            LogInvalidEditorBrushes(editor, entity, tool);

            //NOTE: This will return null, if the Tool is not found.
            tool = brushes.Tools.FirstOrDefault(p => p.Key.Name == tool.Name).Key;

            if (tool == null)
            {
                return brushes.Common[ProjectBrush.Centermark];
            }

            return brushes.Tools[tool];
        }

        /// <summary>
        /// Elements that are not entities get -1. Entities go through the full tool and brush
        /// resolution in GetToolBrushIndex.
        /// </summary>
        public override int GetBrushIndex<T>(T element)
        {
            if (!(element is Entity entity))
            {
                return -1;
            }

            return GetToolBrushIndex(entity);
        }

        /// <summary>
        /// SharpDX matrices use row vectors, so the product applies rotation, then the optional
        /// mirror, then translation to the copy's location. Rotation is passed straight to
        /// Matrix3x2.Rotation, which takes radians. Example: Flip X with rotation 0 scales by (-1,
        /// 1) and then translates.
        /// </summary>
        public static Matrix3x2 GetTransform(Copy copy)
        {
            Matrix3x2 rotation = Matrix3x2.Rotation((float)copy.Rotation);

            if (copy.Flip != Axis.None)
            {
                // Each flagged axis maps to a scale factor of -1, so X and Y together give (-1,
                // -1), the same as a half-turn.
                float x = copy.Flip.HasFlag(Axis.X) ? -1f : 1f;
                float y = copy.Flip.HasFlag(Axis.Y) ? -1f : 1f;

                rotation *= Matrix3x2.Scaling(x, y);
            }

            return rotation * Matrix3x2.Translation(copy.Location.ToVector2());
        }
    }
}
