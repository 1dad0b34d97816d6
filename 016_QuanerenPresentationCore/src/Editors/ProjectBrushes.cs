/*
 * Builds the lookup tables a project view uses to turn project items into integer brush indexes.
 * The items are fixed interface roles, tools, material templates, pattern fill colors, grades and
 * pattern groups, each with a solid brush and, for most, a striped or translucent variant.
 * Build(Canvas, ...) registers every brush with the canvas through AddBrush and keeps the index it
 * returns. The WicRenderTarget overload creates the Direct2D brushes itself, uses each brush's
 * position in a returned list as its index, and hands that list back as the disposables.
 * Fixed-role colors come from resources of the WPF main window with built-in fallbacks, and the
 * hatched fills are repeating hard-edged linear gradients; after construction only the material
 * maps change, through TryAddMaterial, ReplaceMaterial and RemoveMaterial.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Themes;
using SharpDX.Direct2D1;
using Brush = SharpDX.Direct2D1.Brush;
using Color = System.Windows.Media.Color;
using Color4 = SharpDX.Color4;
using GradientStop = SharpDX.Direct2D1.GradientStop;
using GradientStopCollection = SharpDX.Direct2D1.GradientStopCollection;
using LinearGradientBrush = SharpDX.Direct2D1.LinearGradientBrush;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Vector2 = SharpDX.Vector2;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Holds the finished maps; each value is an index into the brush store of whichever Build
    /// produced the instance, so indexes from a canvas-built instance refer to that canvas's
    /// brushes.
    /// </summary>
    public class ProjectBrushes
    {
        #region Constructor

        /// <summary>
        /// Parameters are positional and several share a type: both Build methods pass custom
        /// before stripedMaterials, and grades, striped, then translucent. Swapping two same-typed
        /// maps would still compile but would look up the wrong brushes.
        /// </summary>
        public ProjectBrushes(
            BrushMap<ProjectBrush> common,
            BrushMap<Tool> tools,
            BrushMap<MaterialTemplate> materials,
            BrushMap<HSLColor> custom,
            BrushMap<MaterialTemplate> stripedMaterials,
            BrushMap<HSLColor> stripedCustom,
            BrushMap<Grade> grades,
            BrushMap<Grade> stripedGrades,
            BrushMap<Grade> translucentGrades,
            BrushMap<HSLColor> groups,
            BrushMap<HSLColor> stripedGroups
        )
        {
            Common = common;
            Tools = tools;
            Materials = materials;
            Custom = custom;
            StripedMaterials = stripedMaterials;
            StripedCustom = stripedCustom;
            Grades = grades;
            StripedGrades = stripedGrades;
            TranslucentGrades = translucentGrades;
            Groups = groups;
            StripedGroups = stripedGroups;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Getter-only properties fix which map instance is held, but the maps themselves can still
        /// be changed by anyone holding them.
        /// </summary>
        public BrushMap<ProjectBrush> Common { get; }
        public BrushMap<Tool> Tools { get; }
        /// <summary>
        /// The two material maps are private and are read and changed only through
        /// GetMaterialBrush, ReplaceMaterial, TryAddMaterial and RemoveMaterial.
        /// </summary>
        private BrushMap<MaterialTemplate> Materials { get; }
        private BrushMap<MaterialTemplate> StripedMaterials { get; }
        public BrushMap<HSLColor> Custom { get; }
        public BrushMap<HSLColor> StripedCustom { get; }
        public BrushMap<Grade> Grades { get; }
        public BrushMap<Grade> TranslucentGrades { get; }
        public BrushMap<Grade> StripedGrades { get; }
        public BrushMap<HSLColor> Groups { get; }
        public BrushMap<HSLColor> StripedGroups { get; }
        #endregion
        #region Methods

        /// <summary>
        /// Builds the brush stored under ProjectBrush.CopyOutOfBounds, diagonal black and orange
        /// stripes. The caller owns the result; AddCommonBrushes passes it to the canvas with
        /// disposeOnCleanUp set.
        /// </summary>
        private static LinearGradientBrush CreateCopyOutOfBoundsBrush(
            RenderTarget renderTarget
        )
        {
            // The gradient axis runs from (0,0) to (2.5,2.5), a 45-degree line about 3.54 units
            // long, so bands of one color lie across it, along the other diagonal.
            var gradientBrushProperties = new LinearGradientBrushProperties
            {
                StartPoint = new Vector2(x: 0, y: 0),
                EndPoint = new Vector2(2.5f, 2.5f)
            };
            // Color4.Black is used directly, while the second color is converted from a WPF color
            // with ToColor4.
            Color4 blackColor = Color4.Black;
            Color4 crimsonColor = Colors.Orange.ToColor4();
            // Two stops share position 0.5, so the color jumps there instead of blending: 0 to 0.5
            // is solid black and 0.5 to 1 solid orange. On the 3.54-unit axis each band is about
            // 1.77 units wide.
            var gradientStops = new[]
            {
                new GradientStop
                {
                    Color = blackColor,
                    Position = 0.0f
                },
                new GradientStop
                {
                    Color = blackColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = crimsonColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = crimsonColor,
                    Position = 1.0f
                },
            };
            // ExtendMode.Wrap repeats the 0-to-1 pattern past both ends of the axis, turning one
            // black-orange pair into stripes over any filled area. With Clamp only one pair of
            // bands would appear, and everything beyond would be flat black or orange.
            var gradientStopCollection = new GradientStopCollection(
                renderTarget,
                gradientStops,
                Gamma.StandardRgb,
                ExtendMode.Wrap
            );

            // Both the stop collection and the brush are created on renderTarget, so the brush is
            // tied to that target's device resources.
            return new LinearGradientBrush(
                renderTarget,
                gradientBrushProperties,
                gradientStopCollection
            );
        }

        /// <summary>
        /// Creates a linear gradient with hash marks.
        /// </summary>
        /// <param name="renderTarget">The render target to render the gradient to.</param>
        /// <returns>The linear gradient brush.</returns>
        private static LinearGradientBrush CreateCopyOverlappingBrush(
            RenderTarget renderTarget
        )
        {
            var gradientBrushProperties = new LinearGradientBrushProperties
            {
                StartPoint = new Vector2(x: 0, y: 0),
                EndPoint = new Vector2(2.5f, 2.5f)
            };
            Color4 blackColor = Color4.Black;
            // Differs from CreateCopyOutOfBoundsBrush only in this second color, crimson instead
            // of orange; the axis and stripe width are identical.
            Color4 crimsonColor = Colors.Crimson.ToColor4();
            var gradientStops = new[]
            {
                new GradientStop
                {
                    Color = blackColor,
                    Position = 0.0f
                },
                new GradientStop
                {
                    Color = blackColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = crimsonColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = crimsonColor,
                    Position = 1.0f
                },
            };
            var gradientStopCollection = new GradientStopCollection(
                renderTarget,
                gradientStops,
                Gamma.StandardRgb,
                ExtendMode.Wrap
            );

            return new LinearGradientBrush(
                renderTarget,
                gradientBrushProperties,
                gradientStopCollection
            );
        }

        /// <summary>
        /// Builds the ProjectBrush.MaterialFlaw fill: white and gray stripes on the same 45-degree
        /// direction as the copy brushes, but narrower.
        /// </summary>
        private static LinearGradientBrush CreateMaterialFlawBrush(
            RenderTarget renderTarget
        )
        {
            // End point (2,2) gives an axis about 2.83 units long, so each white or gray band is
            // about 1.41 units wide, against 1.77 for the copy brushes.
            var gradientBrushProperties = new LinearGradientBrushProperties
            {
                StartPoint = new Vector2(x: 0, y: 0),
                EndPoint = new Vector2(2, 2)
            };
            Color4 whiteColor = Colors.White.ToColor4();
            Color4 grayColor = Colors.Gray.ToColor4();
            var gradientStops = new[]
            {
                new GradientStop
                {
                    Color = whiteColor,
                    Position = 0.0f
                },
                new GradientStop
                {
                    Color = whiteColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = grayColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = grayColor,
                    Position = 1.0f
                },
            };
            var gradientStopCollection = new GradientStopCollection(
                renderTarget,
                gradientStops,
                Gamma.StandardRgb,
                ExtendMode.Wrap
            );

            return new LinearGradientBrush(
                renderTarget,
                gradientBrushProperties,
                gradientStopCollection
            );
        }

        /// <summary>
        /// Looks up a WPF brush resource by key, starting at the main window, whose resource lookup
        /// also reaches application resources. Falls back to defaultBrush.
        /// </summary>
        private static System.Windows.Media.Brush GetResourceBrush(object key, System.Windows.Media.Brush defaultBrush)
        {
            // Returns defaultBrush when there is no Application, no main window, no resource under
            // key, or a resource that is not a Brush, since each case yields null before the ??
            // operator.
            return Application.Current?.MainWindow?.TryFindResource(key) as System.Windows.Media.Brush ?? defaultBrush;
        }

        /// <summary>
        /// Creates a solid WPF brush from 0–255 channel values in alpha, red, green, blue order;
        /// for example, GetSolidBrush(255, 145, 145, 145) is an opaque mid gray.
        /// </summary>
        private static SolidColorBrush GetSolidBrush(byte a, byte r, byte g, byte b)
        {
            var brush = new SolidColorBrush(Color.FromArgb(a, r, g, b));
            // A frozen brush is read-only and can be read on threads other than the one that built
            // it. This matters because AddCommonBrushes builds these on the canvas dispatcher and
            // then reads them on its own thread.
            if (brush.CanFreeze)
            {
                brush.Freeze();
            }

            return brush;
        }

        /// <summary>
        /// Maps every fixed role that has a WPF counterpart to its themed brush or fallback.
        /// CopyOutOfBounds, CopyOverlapping and MaterialFlaw have no entry because they are
        /// Direct2D gradients built in this class. AddCommonBrushes reads every other key by
        /// indexer, so a role added there without an entry here throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<ProjectBrush, System.Windows.Media.Brush> GetCommonBrushesFromResources()
        {
            // 23 entries; the collection initializer calls Dictionary.Add, so a repeated key would
            // throw ArgumentException at run time.
            return new Dictionary<ProjectBrush, System.Windows.Media.Brush>
            {
                {
                    ProjectBrush.Transparent,
                    Brushes.Transparent
                },
                {
                    ProjectBrush.Background,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushBackground, Brushes.White)
                },
                {
                    ProjectBrush.Centermark,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushCentermark, Brushes.Black)
                },
                {
                    ProjectBrush.BoxPerimeter,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushBoxPerimeter, Brushes.Purple)
                },
                {
                    ProjectBrush.MaterialStripeLine,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushMaterialStripeLine, Brushes.Black)
                },
                {
                    ProjectBrush.NestAreaLine,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushNestAreaLine,
                        GetSolidBrush(255, 145, 145, 145)
                    )
                },
                {
                    ProjectBrush.NestBiteLine,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushNestBiteLine,
                        GetSolidBrush(255, 145, 145, 145)
                    )
                },
                {
                    ProjectBrush.HidePerimeter,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushHidePerimeter, Brushes.OrangeRed)
                },
                {
                    ProjectBrush.MaterialFlawStroke,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushMaterialFlawStroke, Brushes.Black)
                },
                {
                    ProjectBrush.SpatialGridLine,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushSpatialGridLine, Brushes.LightGray)
                },
                {
                    ProjectBrush.PlacementGroupText,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlacementGroupForeground,
                        Brushes.Black
                    )
                },
                {
                    ProjectBrush.PlacementGroupFill,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlacementGroupFill,
                        Brushes.White
                    )
                },
                {
                    ProjectBrush.PlacementGroupStroke,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlacementGroupStroke,
                        Brushes.Black
                    )
                },
                {
                    ProjectBrush.Fiducial,
                    GetResourceBrush(AssetResourceKeys.ProjectBrushFiducial, Brushes.Black)
                },
                {
                    ProjectBrush.MasterFiducial,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushMasterFiducial,
                        GetSolidBrush(255, 40, 133, 204)
                    )
                },
                {
                    ProjectBrush.PickupLabel,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPickupLabelForeground,
                        GetSolidBrush(255, 127, 127, 127)
                    )
                },
                {
                    ProjectBrush.PickupLabelCurrent,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPickupLabelCurrentForeground,
                        GetSolidBrush(255, 0, 0, 0)
                    )
                },
                {
                    ProjectBrush.PickupLabelPrevious,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPickupLabelPreviousForeground,
                        GetSolidBrush(255, 127, 127, 127)
                    )
                },
                {
                    ProjectBrush.PlottingVisualWaiting,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlottingVisualWaiting,
                        Brushes.Transparent
                    )
                },
                {
                    ProjectBrush.PlottingVisualStarted,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlottingVisualStarted,
                        Brushes.LightGray
                    )
                },
                {
                    ProjectBrush.PlottingVisualFinished,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlottingVisualFinished,
                        Brushes.DimGray
                    )
                },
                {
                    ProjectBrush.PlottingVisualRecutHovered,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlottingVisualRecutHovered,
                        GetSolidBrush(255, 255, 180, 180)
                    )
                },
                {
                    ProjectBrush.PlottingVisualRecut,
                    GetResourceBrush(
                        AssetResourceKeys.ProjectBrushPlottingVisualRecut,
                        Brushes.DarkRed
                    )
                }
            };
        }

        /// <summary>
        /// Registers the fixed-role brushes with the canvas and returns their indexes under
        /// ProjectBrush keys.
        /// </summary>
        private static BrushMap<ProjectBrush> AddCommonBrushes(Canvas canvas)
        {
            // Dispatcher.Invoke runs the resource lookup synchronously on the thread that owns the
            // canvas and returns the finished dictionary to this thread.
            Dictionary<ProjectBrush, System.Windows.Media.Brush> brushes = canvas.Dispatcher
                .Invoke(GetCommonBrushesFromResources);

            // The three gradient brushes are created on canvas.RenderTarget and passed with
            // disposeOnCleanUp set, while the WPF brushes are not. No entry is conditional, so
            // every role listed here always gets an index.
            return new BrushMap<ProjectBrush>
            {
                {
                    ProjectBrush.Transparent,
                    canvas.AddBrush(brushes[ProjectBrush.Transparent])
                },
                {
                    ProjectBrush.Background,
                    canvas.AddBrush(brushes[ProjectBrush.Background])
                },
                {
                    ProjectBrush.Centermark,
                    canvas.AddBrush(brushes[ProjectBrush.Centermark])
                },
                {
                    ProjectBrush.BoxPerimeter,
                    canvas.AddBrush(brushes[ProjectBrush.BoxPerimeter])
                },
                {
                    ProjectBrush.MaterialStripeLine,
                    canvas.AddBrush(brushes[ProjectBrush.MaterialStripeLine])
                },
                {
                    ProjectBrush.NestAreaLine,
                    canvas.AddBrush(brushes[ProjectBrush.NestAreaLine])
                },
                {
                    ProjectBrush.NestBiteLine,
                    canvas.AddBrush(brushes[ProjectBrush.NestBiteLine])
                },
                {
                    ProjectBrush.HidePerimeter,
                    canvas.AddBrush(brushes[ProjectBrush.HidePerimeter])
                },
                {
                    ProjectBrush.CopyOutOfBounds,
                    canvas.AddBrush(CreateCopyOutOfBoundsBrush(canvas.RenderTarget), disposeOnCleanUp: true)
                },
                {
                    ProjectBrush.CopyOverlapping,
                    canvas.AddBrush(CreateCopyOverlappingBrush(canvas.RenderTarget), disposeOnCleanUp: true)
                },
                {
                    ProjectBrush.MaterialFlaw,
                    canvas.AddBrush(CreateMaterialFlawBrush(canvas.RenderTarget), disposeOnCleanUp: true)
                },
                {
                    ProjectBrush.MaterialFlawStroke,
                    canvas.AddBrush(brushes[ProjectBrush.MaterialFlawStroke])
                },
                {
                    ProjectBrush.SpatialGridLine,
                    canvas.AddBrush(brushes[ProjectBrush.SpatialGridLine])
                },
                {
                    ProjectBrush.PlacementGroupText,
                    canvas.AddBrush(brushes[ProjectBrush.PlacementGroupText])
                },
                {
                    ProjectBrush.PlacementGroupFill,
                    canvas.AddBrush(brushes[ProjectBrush.PlacementGroupFill])
                },
                {
                    ProjectBrush.PlacementGroupStroke,
                    canvas.AddBrush(brushes[ProjectBrush.PlacementGroupStroke])
                },
                {
                    ProjectBrush.Fiducial,
                    canvas.AddBrush(brushes[ProjectBrush.Fiducial])
                },
                {
                    ProjectBrush.MasterFiducial,
                    canvas.AddBrush(brushes[ProjectBrush.MasterFiducial])
                },
                {
                    ProjectBrush.PickupLabel,
                    canvas.AddBrush(brushes[ProjectBrush.PickupLabel])
                },
                {
                    ProjectBrush.PickupLabelCurrent,
                    canvas.AddBrush(brushes[ProjectBrush.PickupLabelCurrent])
                },
                {
                    ProjectBrush.PickupLabelPrevious,
                    canvas.AddBrush(brushes[ProjectBrush.PickupLabelPrevious])
                },
                {
                    ProjectBrush.PlottingVisualWaiting,
                    canvas.AddBrush(brushes[ProjectBrush.PlottingVisualWaiting])
                },
                {
                    ProjectBrush.PlottingVisualStarted,
                    canvas.AddBrush(brushes[ProjectBrush.PlottingVisualStarted])
                },
                {
                    ProjectBrush.PlottingVisualFinished,
                    canvas.AddBrush(brushes[ProjectBrush.PlottingVisualFinished])
                },
                {
                    ProjectBrush.PlottingVisualRecutHovered,
                    canvas.AddBrush(brushes[ProjectBrush.PlottingVisualRecutHovered])
                },
                {
                    ProjectBrush.PlottingVisualRecut,
                    canvas.AddBrush(brushes[ProjectBrush.PlottingVisualRecut])
                }
            };
        }

        /// <summary>
        /// Builds a half-transparent stripe fill for any HSL color: bands of the color alternate
        /// with transparent bands, so what lies beneath shows through. It is public and shared by
        /// every striped map in both Build paths. The caller owns the result, which goes either to
        /// the canvas with disposeOnCleanUp or into the returned disposables list.
        /// </summary>
        public static Brush MakeLinearGradientStripeBrush(
            RenderTarget renderTarget,
            HSLColor color
        )
        {
            // End point (-2,2) points the axis along the opposite diagonal from the copy and flaw
            // brushes, so these stripes slant the other way. The axis is about 2.83 units long,
            // giving bands about 1.41 units wide.
            var gradientBrushProperties = new LinearGradientBrushProperties
            {
                StartPoint = new Vector2(x: 0, y: 0),
                EndPoint = new Vector2(-2, 2)
            };
            Color4 mainColor = color.Color.ToColor4();
            // Transparent stops leave every other band unpainted, so fills or lines beneath remain
            // visible.
            Color4 backColor = Colors.Transparent.ToColor4();
            // Same hard edge at 0.5 as the other gradients: the color from 0 to 0.5, transparent
            // from 0.5 to 1, repeated by ExtendMode.Wrap below.
            var gradientStops = new[]
            {
                new GradientStop
                {
                    Color = mainColor,
                    Position = 0.0f
                },
                new GradientStop
                {
                    Color = mainColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = backColor,
                    Position = 0.5f
                },
                new GradientStop
                {
                    Color = backColor,
                    Position = 1.0f
                },
            };
            var gradientStopCollection = new GradientStopCollection(
                renderTarget,
                gradientStops,
                Gamma.StandardRgb,
                ExtendMode.Wrap
            );

            return new LinearGradientBrush(
                renderTarget,
                gradientBrushProperties,
                gradientStopCollection
            );
        }

        /// <summary>
        /// One solid brush per tool from its color; ToBrushMap stores the index that
        /// canvas.AddBrush returns for each tool.
        /// </summary>
        private static BrushMap<Tool> AddToolBrushes(
            Canvas canvas,
            ProjectDefinition projectDefinition
        )
        {
            return projectDefinition.ToolCollection
                .ToBrushMap(t => canvas.AddBrush(t.Color.Color));
        }

        /// <summary>
        /// One solid brush per material template in the project, read back later through
        /// GetMaterialBrush.
        /// </summary>
        private static BrushMap<MaterialTemplate> AddMaterialBrushes(
            Canvas canvas,
            ProjectDefinition projectDefinition
        )
        {
            return projectDefinition.Project.Materials.Templates
                .ToBrushMap(t => canvas.AddBrush(t.Color.Color));
        }

        /// <summary>
        /// The solid, striped and translucent grade maps all cover Grade.AvailableGrades, so every
        /// grade has an entry in each of the three.
        /// </summary>
        private static BrushMap<Grade> AddGradeBrushes(Canvas canvas)
        {
            return Grade.AvailableGrades.ToBrushMap(g => canvas.AddBrush(g.Color.Color));
        }

        private static BrushMap<Grade> AddStripedGradeBrushes(Canvas canvas)
        {
            return Grade.AvailableGrades.ToBrushMap(g => canvas.AddBrush(
                MakeLinearGradientStripeBrush(
                    canvas.RenderTarget,
                    g.Color
                ),
                disposeOnCleanUp: true
            ));
        }

        /// <summary>
        /// Uses the color returned by MakeTranslucentColor rather than the grade's own color. As
        /// with the other color-based brushes, no disposeOnCleanUp flag is passed.
        /// </summary>
        private static BrushMap<Grade> AddTranslucentGradeBrushes(Canvas canvas)
        {
            return Grade.AvailableGrades.ToBrushMap(
                g => canvas.AddBrush(g.Color.MakeTranslucentColor())
            );
        }

        /// <summary>
        /// Keyed by group color rather than by group, so lookups go from a color to its index. The
        /// source is the PatternGroups dictionary, whose values are the groups.
        /// </summary>
        private static BrushMap<HSLColor> AddGroupBrushes(
            Canvas canvas,
            ProjectDefinition projectDefinition
        )
        {
            // The first selector gives the key and the second the brush index.
            return projectDefinition.Project.PatternGroups.ToBrushMap(
                g => g.Value.Color,
                g => canvas.AddBrush(g.Value.Color.Color)
            );
        }

        /// <summary>
        /// Striped counterpart of AddGroupBrushes, with the same color keys.
        /// </summary>
        private static BrushMap<HSLColor> AddStripedGroupBrushes(
            Canvas canvas,
            ProjectDefinition projectDefinition
        )
        {
            return projectDefinition.Project.PatternGroups.ToBrushMap(
                g => g.Value.Color,
                g => canvas.AddBrush(
                    MakeLinearGradientStripeBrush(
                        canvas.RenderTarget,
                        (HSLColor)g.Value.Color.Color
                    ),
                    disposeOnCleanUp: true
                )
            );
        }

        /// <summary>
        /// Collects one solid brush per distinct color used by any pattern as pattern, quota or
        /// copy fill. Example: pattern A with fill red, quota red and copy blue adds red and blue.
        /// A later pattern B with fill blue adds nothing, and both patterns' blue fills share one
        /// index.
        /// </summary>
        private static BrushMap<HSLColor> AddCustomBrushes(
            Canvas canvas,
            ProjectDefinition projectDefinition
        )
        {
            var brushIndexes = new BrushMap<HSLColor>();
            foreach (Pattern p in projectDefinition.Project.Patterns)
            {
                // The three checks share one map, so a color is keyed once however many roles or
                // patterns use it. Without the ContainsKey guard, Add would be called again for an
                // existing key.
                if (!brushIndexes.ContainsKey(p.PatternFillColor))
                {
                    brushIndexes.Add(p.PatternFillColor, canvas.AddBrush(p.PatternFillColor.Color));
                }

                if (!brushIndexes.ContainsKey(p.QuotaFillColor))
                {
                    brushIndexes.Add(p.QuotaFillColor, canvas.AddBrush(p.QuotaFillColor.Color));
                }

                if (!brushIndexes.ContainsKey(p.CopyFillColor))
                {
                    brushIndexes.Add(p.CopyFillColor, canvas.AddBrush(p.CopyFillColor.Color));
                }
            }

            return brushIndexes;
        }

        /// <summary>
        /// Builds a striped brush for every material template, whether or not it is ever drawn
        /// striped; the WIC Build does the same.
        /// </summary>
        private static BrushMap<MaterialTemplate> AddStripedMaterialBrushes(
            Canvas canvas,
            ProjectDefinition projectDefinition
        )
        {
            return projectDefinition.Project.Materials.Templates.ToBrushMap(
                m => canvas.AddBrush(
                    MakeLinearGradientStripeBrush(
                        canvas.RenderTarget,
                        m.Color
                    ),
                    disposeOnCleanUp: true
                )
            );
        }

        /// <summary>
        /// Builds striped brushes only for colors that some pattern marks striped in the matching
        /// role. The map is keyed by color alone: if pattern A has an unstriped red fill and a
        /// striped red quota, red still gets a striped brush through the quota check, and any role
        /// using red finds it.
        /// </summary>
        private static BrushMap<HSLColor> AddStripedCustomBrushes(
            Canvas canvas,
            ProjectDefinition projectDefinition
        )
        {
            var brushIndexes = new BrushMap<HSLColor>();
            foreach (Pattern p in projectDefinition.Project.Patterns)
            {
                // ContainsKey is checked before the flag, so a color already added is skipped
                // whichever role put it there.
                if (!brushIndexes.ContainsKey(p.PatternFillColor) && p.PatternFillStriped)
                {
                    brushIndexes.Add(
                        p.PatternFillColor,
                        canvas.AddBrush(
                            MakeLinearGradientStripeBrush(
                                canvas.RenderTarget,
                                p.PatternFillColor
                            ),
                            disposeOnCleanUp: true
                        )
                    );
                }

                if (!brushIndexes.ContainsKey(p.QuotaFillColor) && p.QuotaFillStriped)
                {
                    brushIndexes.Add(
                        p.QuotaFillColor,
                        canvas.AddBrush(
                            MakeLinearGradientStripeBrush(canvas.RenderTarget, p.QuotaFillColor),
                            disposeOnCleanUp: true
                        )
                    );
                }

                if (!brushIndexes.ContainsKey(p.CopyFillColor) && p.CopyFillStriped)
                {
                    brushIndexes.Add(
                        p.CopyFillColor,
                        canvas.AddBrush(
                            MakeLinearGradientStripeBrush(canvas.RenderTarget, p.CopyFillColor),
                            disposeOnCleanUp: true
                        )
                    );
                }
            }

            return brushIndexes;
        }

        /// <summary>
        /// Canvas path: every brush is registered with the canvas, which receives the generated
        /// gradients with disposeOnCleanUp set. Nothing is returned for the caller to release.
        /// </summary>
        public static ProjectBrushes Build(Canvas canvas, ProjectDefinition projectDefinition)
        {
            // BackgroundBrushIndex is set from the common map right after it is built, before any
            // project-specific brush is added.
            BrushMap<ProjectBrush> commonMap = AddCommonBrushes(canvas);
            canvas.BackgroundBrushIndex = commonMap[ProjectBrush.Background];

            // Arguments are evaluated left to right, so the canvas receives brushes in this order:
            // tools, materials, custom, striped materials, striped custom, grades, striped grades,
            // translucent grades, groups, striped groups.
            return new ProjectBrushes(
                commonMap,
                AddToolBrushes(canvas, projectDefinition),
                AddMaterialBrushes(canvas, projectDefinition),
                AddCustomBrushes(canvas, projectDefinition),
                AddStripedMaterialBrushes(canvas, projectDefinition),
                AddStripedCustomBrushes(canvas, projectDefinition),
                AddGradeBrushes(canvas),
                AddStripedGradeBrushes(canvas),
                AddTranslucentGradeBrushes(canvas),
                AddGroupBrushes(canvas, projectDefinition),
                AddStripedGroupBrushes(canvas, projectDefinition)
            );
        }

        /// <summary>
        /// Render-target path, with no canvas: creates each Direct2D brush on renderTarget, appends
        /// it to a list, and stores its list position as the index. The caller receives the list
        /// and must dispose its brushes; striped brushes are also registered in the returned
        /// ScalableBrushes.
        /// </summary>
        public static (
            ProjectBrushes brushes,
            ScalableBrushes scalableBrushes,
            List<Brush> disposables
            ) Build(
                WicRenderTarget renderTarget,
                ToolCollection toolCollection,
                PresentationProject project
            )
        {
            var brushMap = new List<Brush>();
            var scalableBrushes = new ScalableBrushes();
            // Called directly rather than through a dispatcher, so the resource lookup runs on the
            // calling thread.
            Dictionary<ProjectBrush, System.Windows.Media.Brush> commonBrushMap = GetCommonBrushesFromResources();
            var brushBrushMap = new BrushMap<ProjectBrush>();

            foreach (KeyValuePair<ProjectBrush, System.Windows.Media.Brush> pair in commonBrushMap)
            {
                // Only WPF SolidColorBrush values convert. A themed resource of any other brush
                // type gets -1, which uses no list slot, and whoever reads that index has to
                // handle it. The generated gradients have no dictionary entry, so this map has no
                // key for CopyOutOfBounds, CopyOverlapping or MaterialFlaw at all.
                if (pair.Value is SolidColorBrush colorBrush)
                {
                    Brush directBrush = colorBrush.ToSolidColorBrush(renderTarget);
                    brushMap.Add(directBrush);
                    // The index is the position just appended. If all 23 common entries are solid
                    // brushes, they take indexes 0 to 22 and the first tool below gets 23.
                    int index = brushMap.Count - 1;
                    brushBrushMap.Add(pair.Key, index);
                }
                else
                {
                    brushBrushMap.Add(pair.Key, -1);
                }
            }

            // Each lambda appends a brush and returns Count - 1, so indexes keep counting up
            // across all maps. With two tools at 23 and 24, the first material gets 25.
            BrushMap<Tool> toolsMap = toolCollection.ToBrushMap(t =>
            {
                brushMap.Add(t.Color.Color.ToSolidColorBrush(renderTarget));
                return brushMap.Count - 1;
            });

            BrushMap<MaterialTemplate> materialsMap = project.Materials.Templates
            .ToBrushMap(t =>
            {
                brushMap.Add(t.Color.Color.ToSolidColorBrush(renderTarget));
                return brushMap.Count - 1;
            });

            // A second pass over the same templates, so all solid material brushes come before all
            // striped ones in the list.
            BrushMap<MaterialTemplate> stripedMaterialsMap = project.Materials.Templates
                .ToBrushMap(t =>
                {
                    Brush brush = MakeLinearGradientStripeBrush(
                        renderTarget,
                        t.Color
                    );
                    brushMap.Add(brush);
                    // Only striped brushes are registered as scalable; the solid and translucent
                    // brushes in every map are not.
                    scalableBrushes.Add(brush, new ScalableBrushProperties(strokeWidthMultiplier: 1));
                    return brushMap.Count - 1;
                });

            // Same color dedupe and striped-flag rules as AddCustomBrushes and
            // AddStripedCustomBrushes, merged into one loop. For each pattern, the brushes are
            // appended in pattern, quota, copy order, with solid brushes before striped ones.
            var customMap = new BrushMap<HSLColor>();
            var stripedCustomMap = new BrushMap<HSLColor>();
            foreach (Pattern p in project.Patterns)
            {
                if (!customMap.ContainsKey(p.PatternFillColor))
                {
                    brushMap.Add(p.PatternFillColor.Color.ToSolidColorBrush(renderTarget));
                    customMap.Add(
                        p.PatternFillColor,
                        brushMap.Count - 1
                    );
                }

                if (!customMap.ContainsKey(p.QuotaFillColor))
                {
                    brushMap.Add(p.QuotaFillColor.Color.ToSolidColorBrush(renderTarget));
                    customMap.Add(
                        p.QuotaFillColor,
                        brushMap.Count - 1
                    );
                }

                if (!customMap.ContainsKey(p.CopyFillColor))
                {
                    brushMap.Add(p.CopyFillColor.Color.ToSolidColorBrush(renderTarget));
                    customMap.Add(
                        p.CopyFillColor,
                        brushMap.Count - 1
                    );
                }

                // A striped brush is added only when the pattern's flag for that role is set, and
                // it is keyed in its own map, so one color can have both a solid and a striped
                // index.
                if (!stripedCustomMap.ContainsKey(p.PatternFillColor) && p.PatternFillStriped)
                {
                    Brush brush = MakeLinearGradientStripeBrush(
                        renderTarget,
                        p.PatternFillColor
                    );
                    brushMap.Add(brush);

                    stripedCustomMap.Add(
                        p.PatternFillColor,
                        brushMap.Count - 1
                    );
                    scalableBrushes.Add(brush, new ScalableBrushProperties(strokeWidthMultiplier: 1));
                }

                if (!stripedCustomMap.ContainsKey(p.QuotaFillColor) && p.QuotaFillStriped)
                {
                    Brush brush = MakeLinearGradientStripeBrush(
                        renderTarget,
                        p.QuotaFillColor
                    );
                    brushMap.Add(brush);

                    stripedCustomMap.Add(
                        p.QuotaFillColor,
                        brushMap.Count - 1
                    );
                    scalableBrushes.Add(brush, new ScalableBrushProperties(strokeWidthMultiplier: 1));

                }

                if (!stripedCustomMap.ContainsKey(p.CopyFillColor) && p.CopyFillStriped)
                {
                    Brush brush = MakeLinearGradientStripeBrush(
                        renderTarget,
                        p.CopyFillColor
                    );
                    brushMap.Add(brush);

                    stripedCustomMap.Add(
                        p.CopyFillColor,
                        brushMap.Count - 1
                    );

                    scalableBrushes.Add(brush, new ScalableBrushProperties(strokeWidthMultiplier: 1));
                }
            }

            var gradeMap = new BrushMap<Grade>();
            var translucentGradeMap = new BrushMap<Grade>();
            var stripedGradeMap = new BrushMap<Grade>();
            // For each grade, the solid, translucent and striped brushes are appended in that
            // order; the ContainsKey guards skip a grade already seen.
            foreach (Grade grade in Grade.AvailableGrades)
            {
                if (!gradeMap.ContainsKey(grade))
                {
                    brushMap.Add(grade.Color.Color.ToSolidColorBrush(renderTarget));
                    gradeMap.Add(
                        grade,
                        brushMap.Count - 1
                    );
                }

                if (!translucentGradeMap.ContainsKey(grade))
                {
                    brushMap.Add(grade.Color.MakeTranslucentColor().ToSolidColorBrush(renderTarget));
                    translucentGradeMap.Add(
                        grade,
                        brushMap.Count - 1
                    );
                }

                if (!stripedGradeMap.ContainsKey(grade))
                {
                    Brush brush = MakeLinearGradientStripeBrush(
                        renderTarget,
                        grade.Color
                    );
                    brushMap.Add(brush);

                    stripedGradeMap.Add(
                        grade,
                        brushMap.Count - 1
                    );
                    scalableBrushes.Add(brush, new ScalableBrushProperties(strokeWidthMultiplier: 1));
                }
            }

            // Groups sharing a color share one solid and one striped brush, since both maps are
            // keyed by color.
            var groupMap = new BrushMap<HSLColor>();
            var stripedGroupMap = new BrushMap<HSLColor>();
            foreach (Group g in project.PatternGroups.Values)
            {
                if (!groupMap.ContainsKey(g.Color))
                {
                    brushMap.Add(g.Color.Color.ToSolidColorBrush(renderTarget));
                    groupMap.Add(
                        g.Color,
                        brushMap.Count - 1
                    );
                }

                if (!stripedGroupMap.ContainsKey(g.Color))
                {
                    Brush brush = MakeLinearGradientStripeBrush(
                        renderTarget,
                        g.Color
                    );
                    brushMap.Add(brush);

                    stripedGroupMap.Add(
                        g.Color,
                        brushMap.Count - 1
                    );
                    scalableBrushes.Add(brush, new ScalableBrushProperties(strokeWidthMultiplier: 1));
                }
            }


            // Same positional order as the constructor expects; brushMap is returned as the
            // disposables list.
            return (
                new ProjectBrushes(
                    brushBrushMap,
                    toolsMap,
                    materialsMap,
                    customMap,
                    stripedMaterialsMap,
                    stripedCustomMap,
                    gradeMap,
                    stripedGradeMap,
                    translucentGradeMap,
                    groupMap,
                    stripedGroupMap
                ),
                scalableBrushes,
                brushMap
            );
        }

        /// <summary>
        /// Gets the index of the brush for the given material template.
        /// </summary>
        /// <param name="material">The material template to find the brush index for.</param>
        /// <param name="isStriped">Whether the striped brush is wanted.</param>
        /// <returns>The index of the brush corresponding to the given material.</returns>
        public int GetMaterialBrush(MaterialTemplate material, bool isStriped)
        {
            // The material must already be in the chosen map, from Build or TryAddMaterial. There
            // is no fallback between the striped and solid maps.
            return isStriped ? StripedMaterials[material] : Materials[material];
        }

        /// <summary>
        /// Updates both material maps together so the solid and striped lookups keep the same keys;
        /// no brush is created here.
        /// </summary>
        public void ReplaceMaterial(MaterialTemplate oldTemplate, MaterialTemplate newTemplate)
        {
            Materials.Replace(oldTemplate, newTemplate);
            StripedMaterials.Replace(oldTemplate, newTemplate);
        }

        /// <summary>
        /// Each map is checked separately, so a material present in only one of them gets just the
        /// missing brush, and a repeated call adds nothing. The canvas passed must be the one the
        /// instance was built for, since the new index has to point into that canvas's brushes.
        /// </summary>
        public void TryAddMaterial(MaterialTemplate material, Canvas canvas)
        {
            if (!Materials.ContainsKey(material))
            {
                Materials.Add(material, canvas.AddBrush(material.Color.Color));
            }

            if (!StripedMaterials.ContainsKey(material))
            {
                StripedMaterials.Add(
                    material,
                    canvas.AddBrush(
                        MakeLinearGradientStripeBrush(canvas.RenderTarget, material.Color),
                        disposeOnCleanUp: true
                    )
                );
            }
        }

        /// <summary>
        /// Drops the material from both lookups; nothing here tells the canvas, so its brushes stay
        /// registered there.
        /// </summary>
        public void RemoveMaterial(MaterialTemplate material)
        {
            Materials.Remove(material);
            StripedMaterials.Remove(material);
        }

        #endregion
    }
}
