/*
 * Provides the shared base for editing tools that put notches on continuous entities. It keeps the
 * notch being configured in persisted settings: its style, side, width, depth, distance units and
 * process tool, with the layer taken from that tool. The constructor builds process-tool items,
 * copies the saved values into fields, refreshes side and tool availability, chooses a tool and
 * adds two hidden point-highlight render descriptions to the canvas. Property setters send their
 * changes through the Notch property. Notch writes Settings.Notch and calls RebuildVisualPreview.
 * Notch previews are drawn when a RebuildNotchPreviewParameter request reaches
 * Canvas_ChangesRequested. Static helpers format distance labels, convert distances between start,
 * middle and end placements, and build entity copies with notches added, removed or replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using Style = Quaneren.Core.Entities.Notches.Style;
using Position = Quaneren.Core.Entities.Notches.Position;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Derived tools build on the shared selection state and preview handling here. They can
    /// override the preview, hover, removal and distance-unit hooks, which are virtual.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class NotchCreationTool : EditingTool
    {
        /// <summary>
        /// Both point previews are drawn at the same list of positions through MultipleRenders. The
        /// first draws an enlarged centre point and the second a selection rectangle.
        /// ShowPointPreview sets their positions and visibility together.
        /// </summary>
        private readonly RenderDescription _pointRenderDescription1;
        private readonly RenderDescription _pointRenderDescription2;
        /// <summary>
        /// Holds every process-tool item, built once in the constructor. Availability and check
        /// state are changed on these same objects. AvailableToolItems is the enabled subset of
        /// this collection.
        /// </summary>
        private readonly IReadOnlyCollection<ProcessToolItem> _toolItems;

        /// <summary>
        /// A static cache shared by all instances, created on the first read of NotchStyleItems.
        /// </summary>
        private static ReadOnlyCollection<NotchStyleItem> _notchStyleItems;

        /// <summary>
        /// These fields mirror the parts of Settings.Notch that are shown in the UI. A null style
        /// or side means nothing is selected.
        /// </summary>
        private Style? _selectedStyle;
        private ReadOnlyCollection<NotchSideItem> _sideItems;
        private Side? _selectedSide;
        private double _width;
        private double _depth;
        private DistanceUnits _selectedDistanceUnits;
        private Tool _selectedTool;

        /// <summary>
        /// Holds the notch preview descriptions currently on the canvas, so they can be removed as
        /// one group before the next rebuild.
        /// </summary>
        protected List<RenderDescription> PreviewRenderDescriptions { get; } = new List<RenderDescription>();

        /// <summary>
        /// NotchPoints is included in the selection-visibility flags, so the base tool shows
        /// existing notch points along with the geometry points.
        /// </summary>
        protected NotchCreationTool(IEditor editor, string helpUrl, EditingToolFlags flags)
            : base(editor, helpUrl, flags, int.MaxValue, SelectionVisibilityFlags.StartGeometryPoint | SelectionVisibilityFlags.OtherGeometryPoints | SelectionVisibilityFlags.EndGeometryPoint | SelectionVisibilityFlags.NotchPoints)
        {
            // Collects every process type that is compatible with at least one style, with
            // duplicates removed. For example, if one style maps to {A, B} and another to {B}, the
            // result is {A, B}.
            var processTypes = Notch.CompatibilityMap.Values.SelectMany(l => l).Distinct().ToList();

            // Only tools whose process type can cut some notch style become items. Each item gets
            // a command that selects it.
            _toolItems = EditingSource.ToolCollection
                .Where(t => processTypes.Contains(t.ProcessType))
                .Select(MakeProcessToolItem)
                .ToList();

            // When the loaded settings have no source, the editing source's settings are used.
            // Later GetTool and GetToolReference calls rely on that source.
            Settings = this.GetSettings<NotchCreationToolSettings>(true);
            if (Settings.SettingsSource == null)
            {
                Settings.SettingsSource = EditingSource.SettingsSource;
            }

            // Saved values are written to the backing fields directly, not through the setters.
            // This avoids notifications and preview rebuilds while the tool is still being built.
            _selectedStyle = Settings.Notch.Style;
            _selectedSide = Settings.Notch.Position.Side;
            _width = (double)Settings.Notch.Width;
            _depth = (double)Settings.Notch.Depth;
            _selectedDistanceUnits = Settings.SelectedDistanceUnits;

            RefreshSideAvailability();
            RefreshProcessToolAvailability();

            var requestedTool = EditingSource.SettingsSource.ToolCollection.GetTool(Settings.SelectedToolReference, null);
            // Uses the saved tool if it is among the items available for the current style.
            // Otherwise it takes the first enabled available item, and the result is null when
            // none exists.
            _selectedTool = AvailableToolItems.FirstOrDefault(i => i.Tool.References(requestedTool))?.Tool ?? AvailableToolItems.FirstOrDefault(i => i.IsEnabled)?.Tool;

            // SelectedToolItem searches AvailableToolItems for _selectedTool, so it is null when
            // no tool could be chosen.
            if (SelectedToolItem != null)
            {
                SelectedToolItem.IsChecked = true;
            }

            // Puts the layer that the tool map gives for the chosen tool into the notch, so the
            // saved notch and the selected tool agree.
            Settings.Notch = Settings.Notch.WithLayer(EditingSource.ToolMap.GetLayer(_selectedTool));

            // Both highlights start at the origin with no flags and the IntersectionPoint z-order.
            // They stay hidden until ShowPointPreview gives them positions. Cleanup removes them.
            _pointRenderDescription1 = GeometryPointBuilder.BuildLargerCenterGeometryPoint(this, Point2d.Zero, ((IPatternEditor)editor).Brushes.Common[PatternBrush.GeometryPoint], ((IPatternEditor)editor).Brushes.Common[PatternBrush.Background], false);
            _pointRenderDescription2 = GeometryPointBuilder.BuildLargerGeometryPointSelectionRectangle(this, Point2d.Zero, ((IPatternEditor)editor).Brushes.Common[PatternBrush.GeometryPoint], -1, false);
            _pointRenderDescription1.Flags = RenderDescriptionFlags.None;
            _pointRenderDescription2.Flags = RenderDescriptionFlags.None;
            _pointRenderDescription1.ZOrder = PatternRenderingZOrders.IntersectionPoint;
            _pointRenderDescription2.ZOrder = PatternRenderingZOrders.IntersectionPoint;
            Canvas.AddRenderDescriptions(new[] { _pointRenderDescription1, _pointRenderDescription2 });
        }

        public override void Cleanup()
        {
            Settings.SelectedToolReference = EditingSource.SettingsSource.ToolCollection.GetToolReference(_selectedTool);
            Settings.Notch.WithStyle(_selectedStyle ?? Style.V).WithDepth(new PositiveDouble(_depth)).WithWidth(new NonnegativeDouble(_width)).WithPosition(Settings.Notch.Position.WithSide(_selectedSide ?? Side.Internal).WithDistanceUnits(_selectedDistanceUnits));
            // Sends a new rebuild request through the canvas, which Canvas_ChangesRequested then
            // handles.
            Canvas.RequestChanges(new RebuildNotchPreviewParameter());
            // Removes the two point highlights added in the constructor and resets the cursor
            // before the base cleanup runs.
            Canvas.RemoveRenderDescriptions(new[] { _pointRenderDescription1, _pointRenderDescription2 }, true);
            SetCursor(null);
            base.Cleanup();
        }

        public NotchCreationToolSettings Settings { get; }

        /// <summary>
        /// Only ContinuousEntity instances are usable. This matches the ContinuousEntity casts in
        /// RemoveNotches and the static notch helpers.
        /// </summary>
        protected override bool IsEntityTypeUsable(Quaneren.Core.Entities.Entity entity) => entity is ContinuousEntity;

        /// <summary>
        /// After any completed editor change, this hides the point highlights, releases the mouse
        /// capture and re-checks whether AcceptCommand can run.
        /// </summary>
        protected override void Editor_ChangesCompleted(object sender, Quaneren.Presentation.Core.Editors.ChangesCompletedEventArgs e)
        {
            ShowPointPreview(null);

            ReleaseMouseCapture(null);
            AcceptCommand.RaiseCanExecuteChanged();
            base.Editor_ChangesCompleted(sender, e);
        }

        /// <summary>
        /// The base handler runs first. Entering marquee selection then triggers a notch preview
        /// rebuild.
        /// </summary>
        protected override void Editor_CurrentStateChanged(object sender, Quaneren.Presentation.Core.Editors.StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            if (e.CurrentState is MarqueeSelecting)
            {
                Canvas.RequestChanges(new RebuildNotchPreviewParameter());
            }
        }

        /// <summary>
        /// Converts each notch point of the interactive entities to view space and keeps those
        /// inside the marquee bounds. Each kept point becomes a translation, so the highlights
        /// follow the marquee live.
        /// </summary>
        protected override void SelectionMarquee_Resizing(object sender, MarqueeResizeEventArgs e)
        {
            var positions = EntityVisuals.Interactive.SelectMany(entity => EntityVisuals[entity].NotchPoints).Where(p => e.Bounds.Contains(Canvas.Viewer.GetViewPoint(p.Position.ToVector2()).ToPoint())).Select(p => Matrix3x2.Translation(p.Position.ToVector2())).ToList();

            ShowPointPreview(positions);
        }

        /// <summary>
        /// Formats the notch's stored distance. Native units add the length label, Fractional adds
        /// nothing, and Percentage adds the percent symbol. Any other unit throws. With
        /// placementLetter set, the first letter of the placement name is prefixed. For example, if
        /// the formatted text is "12.5" with Start placement and label "in", the result is "S: 12.5
        /// in".
        /// </summary>
        public static string GetNotchDistanceText(Notch notch, IPresentationUnitSettings unitSettings, bool placementLetter)
        {
            var text = notch.Position.Distance.FormatBasedOnDistanceUnits(notch.Position.DistanceUnits);

            string distanceText;
            switch (notch.Position.DistanceUnits)
            {
                case DistanceUnits.Native:
                    distanceText = string.Concat(text, ' ', unitSettings.LengthUnitsLabel);
                    break;
                case DistanceUnits.Fractional:
                    distanceText = text;
                    break;
                case DistanceUnits.Percentage:
                    distanceText = string.Concat(text, ' ', Resources.PercentSymbol);
                    break;
                default: throw new ArgumentOutOfRangeException();
            }

            if (!placementLetter)
            {
                return distanceText;
            }

            var placementChar = notch.Position.Placement.ToString()[0];
            return $"{placementChar}: {distanceText}";
        }

        /// <summary>
        /// Formats a given distance instead of the stored one, with no placement letter. For
        /// Percentage the distance becomes a share of length: distance 3 on length 12 gives 25
        /// before formatting. With length 0, double division gives Infinity or NaN.
        /// </summary>
        public static string GetNotchDistanceText(Notch notch, IPresentationUnitSettings unitSettings, double distance, double length)
        {
            var text = (notch.Position.DistanceUnits == DistanceUnits.Percentage ? (distance / length) * 100 : distance).FormatBasedOnDistanceUnits(notch.Position.DistanceUnits);

            switch (notch.Position.DistanceUnits)
            {
                case DistanceUnits.Native:
                    return string.Concat(text, ' ', unitSettings.LengthUnitsLabel);
                case DistanceUnits.Fractional:
                    return text;
                case DistanceUnits.Percentage:
                    return string.Concat(text, ' ', Resources.PercentSymbol);
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Fills the primitive's geometry with the brush of the tool mapped to the primitive's
        /// layer, at the NotchPoint z-order. It returns null when no geometry can be built, and
        /// callers skip that primitive.
        /// </summary>
        public static RenderDescription BuildNotchPrimitiveRenderDescription(Entity entity, ToolMap toolMap, PatternBrushes brushes)
        {
            var geometry = GeometryBuilders.Get(entity, toolMap, Matrix3x2.Identity);

            if (geometry == null)
            {
                return null;
            }

            return new RenderDescription(new GeometryElement(geometry, brushes.Tools[toolMap[entity.Layer]]))
            {
                ZOrder = PatternRenderingZOrders.NotchPoint
            };
        }

        /// <summary>
        /// A lazy iterator. For each bundle and each of its notches, it yields the notch's
        /// primitive descriptions and, if enabled, a label.
        /// </summary>
        public static IEnumerable<RenderDescription> BuildNotchPreviewRenderDescriptions(RebuildNotchPreviewParameter parameter)
        {
            foreach (var bundle in parameter.Bundles)
            {
                foreach (var notch in bundle.Notches)
                {
                    // A notch whose distance from the start exceeds the entity's arc length is
                    // skipped entirely, with neither primitives nor label.
                    if (bundle.Entity.GetDistanceFromStart(notch) > bundle.Entity.GetArcLength())
                    {
                        continue;
                    }

                    // The primitives are materialized because they are used twice: once for
                    // rendering and once for finding the label direction.
                    var notchPrimitives = notch.GetNotchPrimitives(bundle.Entity).ToList();

                    foreach (var notchPrimitive in notchPrimitives)
                    {
                        var renderDescription = BuildNotchPrimitiveRenderDescription(notchPrimitive, parameter.ToolMap, parameter.Brushes);

                        if (renderDescription == null)
                        {
                            continue;
                        }

                        yield return renderDescription;
                    }

                    if (!parameter.ShowLabel)
                    {
                        continue;
                    }

                    var notchPoint = bundle.Entity.GetPosition(notch).Location;

                    // Uses the bundle's precomputed distance when there is one, formatted against
                    // bundle.Length. Otherwise it formats the notch's stored position, with an
                    // optional placement letter.
                    var distanceText = bundle.Distances != null && bundle.Distances.TryGetValue(notch, out var distance) ?
                        GetNotchDistanceText(notch, parameter.UnitSettings, distance, bundle.Length) :
                        GetNotchDistanceText(notch, parameter.UnitSettings, parameter.ShowPlacementLetter);

                    var label = NotchPointBuilder.BuildLabel(parameter.DpiScaleProvider, notchPoint.ToVector2(), Vector2.Zero, distanceText, parameter.FontFamily, parameter.FontSize, parameter.Brushes.Common[PatternBrush.MeasureText]);

                    // The label is yielded before its displacement is set below. The change
                    // happens when enumeration resumes, so a consumer that enumerates everything,
                    // such as AddRange, sees the final offset.
                    yield return label;

                    var element = (TextElement)label.Element;
                    // The label is moved away from the notch point along the line to the
                    // perpendicular point from the primitives and style. The distance is 1.5 times
                    // the font padding, so a padding of 4 gives an offset of 6 in view space.
                    var notchPerpendicularPoint = NotchPoint.GetPerpendicularPoint(notchPrimitives, notch.Style);
                    var directionLine = new Line2d(notchPoint, notchPerpendicularPoint);
                    element.ViewSpaceDisplacement = TextPlacementHelpers.GetViewSpaceDisplacementVector(element.LayoutRectangle, directionLine.V, parameter.FontPadding + (parameter.FontPadding * 0.5));
                }
            }
        }

        /// <summary>
        /// Removes the current preview descriptions from both the canvas and the list. It does
        /// nothing when the list is empty.
        /// </summary>
        protected virtual void ClearNotchPreviewRenderDescriptions()
        {
            if (!PreviewRenderDescriptions.Any())
            {
                return;
            }

            Canvas.RemoveRenderDescriptions(PreviewRenderDescriptions, true);
            PreviewRenderDescriptions.Clear();
        }

        /// <summary>
        /// Old previews are always cleared first, so repeated rebuilds never pile up. The canvas is
        /// only called when something was built.
        /// </summary>
        protected virtual void RebuildNotchPreviewRenderDescriptions(RebuildNotchPreviewParameter parameter)
        {
            ClearNotchPreviewRenderDescriptions();

            PreviewRenderDescriptions.AddRange(BuildNotchPreviewRenderDescriptions(parameter));

            if (PreviewRenderDescriptions.Count == 0)
            {
                return;
            }

            Canvas.AddRenderDescriptions(PreviewRenderDescriptions);
        }

        /// <summary>
        /// Only RebuildNotchPreviewParameter requests are handled. Any other parameter is ignored.
        /// </summary>
        protected override void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            switch (e.Parameter)
            {
                case RebuildNotchPreviewParameter p:
                    RebuildNotchPreviewRenderDescriptions(p);
                    break;
            }
        }

        /// <summary>
        /// The single write path for the configured notch. Each assignment stores the notch in
        /// Settings, raises the change and rebuilds the preview, so a setter that assigns Notch
        /// several times rebuilds several times.
        /// </summary>
        public virtual Notch Notch
        {
            get => Settings.Notch;
            set
            {
                Settings.Notch = value;
                RaisePropertyChanged(() => Notch);
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// A null or empty list hides both highlights. Passing renderFrame false lets the caller
        /// hold back the canvas render. The null guard covers calls made before both descriptions
        /// exist.
        /// </summary>
        protected void ShowPointPreview(List<Matrix3x2> positions, bool renderFrame = true)
        {
            if (_pointRenderDescription1 == null || _pointRenderDescription2 == null)
            {
                return;
            }

            _pointRenderDescription1.Element.MultipleRenders = positions;
            _pointRenderDescription2.Element.MultipleRenders = positions;
            _pointRenderDescription1.IsVisible = positions?.Any() == true;
            _pointRenderDescription2.IsVisible = positions?.Any() == true;

            if (renderFrame)
            {
                Canvas.Render();
            }
        }

        #region Notch Styles
        /// <summary>
        /// Offers the four styles in a fixed order. The list is built once and shared by every tool
        /// instance.
        /// </summary>
        public static ReadOnlyCollection<NotchStyleItem> NotchStyleItems => _notchStyleItems ?? (_notchStyleItems = new List<NotchStyleItem>
        {
            new NotchStyleItem(Style.V),
            new NotchStyleItem(Style.Slit),
            new NotchStyleItem(Style.T),
            new NotchStyleItem(Style.Castle)
        }.AsReadOnly());

        /// <summary>
        /// The getter finds the item for the current style, and First throws if that style is not
        /// among the four listed.
        /// </summary>
        public NotchStyleItem SelectedNotchStyleItem
        {
            get => SelectedStyle == null ? null : NotchStyleItems.First(i => i.Style == SelectedStyle);
            set => SelectedStyle = value.Style;
        }

        /// <summary>
        /// When a style is set, it is stored and announced, and null stops there. Otherwise it is
        /// applied to the notch and availability is refreshed. A side or tool that is no longer
        /// allowed is replaced by the first enabled one before the final preview rebuild.
        /// </summary>
        public Style? SelectedStyle
        {
            get => _selectedStyle;
            set
            {
                Set(() => SelectedStyle, ref _selectedStyle, value);
                RaisePropertyChanged(() => SelectedNotchStyleItem);

                if (value == null)
                {
                    return;
                }

                Notch = Notch.WithStyle(value.Value);

                RefreshSideAvailability();
                RefreshProcessToolAvailability();

                if (!SelectedSideItem.IsEnabled)
                {
                    // The side is written to the backing field instead of through the SelectedSide
                    // setter, so the notch and the change notifications are updated by hand here.
                    _selectedSide = SideItems.First(i => i.IsEnabled).Side;
                    Notch = Notch.WithSide(_selectedSide.Value);
                    RaisePropertyChanged(() => SelectedSide);
                    RaisePropertyChanged(() => SelectedSideItem);
                }

                if (SelectedToolItem == null || !SelectedToolItem.IsEnabled)
                {
                    // First throws InvalidOperationException if the new style has no enabled tool.
                    // The check marks and the notch layer are then updated by hand, because the
                    // SelectedTool setter is bypassed.
                    _selectedTool = AvailableToolItems.First(i => i.IsEnabled).Tool;

                    foreach (var item in _toolItems)
                    {
                        item.IsChecked = false;
                    }

                    if (SelectedToolItem != null)
                    {
                        SelectedToolItem.IsChecked = true;
                    }

                    Notch = Notch.WithLayer(EditingSource.ToolMap.GetLayer(_selectedTool));
                    RaisePropertyChanged(() => SelectedTool);
                    RaisePropertyChanged(() => SelectedToolItem);
                }

                RebuildVisualPreview();
            }
        }
        #endregion

        #region Notch Sides
        /// <summary>
        /// The command target for both side items. It routes through SelectedSideItem to the
        /// SelectedSide setter.
        /// </summary>
        private void ApplySide(NotchSideItem item) => SelectedSideItem = item;

        /// <summary>
        /// Built the first time it is read. In the constructor that read happens in
        /// RefreshSideAvailability, after _selectedSide is loaded, so the initial check marks match
        /// the saved side.
        /// </summary>
        public ReadOnlyCollection<NotchSideItem> SideItems => _sideItems ?? (_sideItems = new List<NotchSideItem>
        {
            new NotchSideItem(Side.Internal)
            {
                ApplyCommand = new RelayCommand<NotchSideItem>(ApplySide),
                IsChecked = _selectedSide == Side.Internal
            },
            new NotchSideItem(Side.External)
            {
                ApplyCommand = new RelayCommand<NotchSideItem>(ApplySide),
                IsChecked = _selectedSide == Side.External
            }
        }.AsReadOnly());

        /// <summary>
        /// A null side gives a null item. The setter passes a null item through as a null side,
        /// which SelectedSide ignores.
        /// </summary>
        public NotchSideItem SelectedSideItem
        {
            get => SelectedSide == null ? null : SideItems.First(i => i.Side == SelectedSide);
            set => SelectedSide = value?.Side;
        }

        /// <summary>
        /// A null value is ignored, so once a side is chosen one always stays selected. After the
        /// notch is updated, every side item is unchecked and only the matching one is checked.
        /// </summary>
        public Side? SelectedSide
        {
            get => _selectedSide;
            set
            {
                if (value == null)
                {
                    return;
                }

                Set(() => SelectedSide, ref _selectedSide, value);
                Notch = Notch.WithSide(value.Value);
                RebuildVisualPreview();
                RaisePropertyChanged(() => SelectedSideItem);

                foreach (var item in SideItems)
                {
                    item.IsChecked = false;
                }

                if (SelectedSideItem != null)
                {
                    SelectedSideItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Every style allows both sides, so both items are always enabled. A Side value outside
        /// the two handled cases throws.
        /// </summary>
        protected void RefreshSideAvailability()
        {
            foreach (var item in SideItems)
            {
                switch (item.Side)
                {
                    case Side.Internal:
                    case Side.External:
                        // Every notch style sits on either side.
                        item.IsEnabled = true;
                        break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion

        #region Width and Depth
        /// <summary>
        /// Values below 0.0195 are raised to 0.0195 before they are stored, so 0 becomes 0.0195.
        /// The stored value is then wrapped in NonnegativeDouble.
        /// </summary>
        public double Width
        {
            get => _width;
            set
            {
                Set(() => Width, ref _width, Math.Max(value, 0.0195));
                Notch = Notch.WithWidth(new NonnegativeDouble(_width));
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// The same lower bound of 0.0195 keeps the value above zero, which PositiveDouble
        /// requires.
        /// </summary>
        public double Depth
        {
            get => _depth;
            set
            {
                Set(() => Depth, ref _depth, Math.Max(value, 0.0195));
                Notch = Notch.WithDepth(new PositiveDouble(_depth));
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Only Native and Percentage are offered for selection, though the formatting and
        /// conversion helpers also handle Fractional.
        /// </summary>
        public static IEnumerable<DistanceUnits> DistanceUnitsCollection
        {
            get
            {
                yield return DistanceUnits.Native;
                yield return DistanceUnits.Percentage;
            }
        }

        /// <summary>
        /// The old value is captured before Set. IsDistanceAsPercent is announced even when nothing
        /// changed. The hook runs only on a real change and receives the previous units.
        /// </summary>
        public DistanceUnits SelectedDistanceUnits
        {
            get => _selectedDistanceUnits;
            set
            {
                var previousSelectedDistanceUnits = _selectedDistanceUnits;

                Set(() => SelectedDistanceUnits, ref _selectedDistanceUnits, value);
                RaisePropertyChanged(() => IsDistanceAsPercent);

                if (previousSelectedDistanceUnits == value)
                {
                    return;
                }

                OnSelectedDistanceUnitsChanged(previousSelectedDistanceUnits);
            }
        }

        /// <summary>
        /// A hook for derived tools when the units change. The base version does nothing.
        /// </summary>
        protected virtual void OnSelectedDistanceUnitsChanged(DistanceUnits previousUnits) { }

        /// <summary>
        /// Visible by default. Derived tools can override it to hide the units selector.
        /// </summary>
        public virtual Visibility SelectedDistanceUnitsVisibility => Visibility.Visible;

        public bool IsDistanceAsPercent => SelectedDistanceUnits == DistanceUnits.Percentage;
        #endregion

        #region Plotting
        /// <summary>
        /// The command handler for tool items. It assigns through SelectedToolItem, which forwards
        /// to SelectedTool, and then announces the item again.
        /// </summary>
        private void ApplyPlottingTool(ProcessToolItem item)
        {
            SelectedToolItem = item;
            RaisePropertyChanged(() => SelectedToolItem);
        }

        private ProcessToolItem MakeProcessToolItem(Tool tool) => new ProcessToolItem(tool) { ApplyCommand = new RelayCommand<ProcessToolItem>(ApplyPlottingTool) };

        /// <summary>
        /// The enabled subset of _toolItems for the current style. It is an empty array when no
        /// style is selected.
        /// </summary>
        public IReadOnlyCollection<ProcessToolItem> AvailableToolItems { get; private set; }

        /// <summary>
        /// Found by tool reference among the available items, so it is null when the selected tool
        /// is not usable with the current style.
        /// </summary>
        public ProcessToolItem SelectedToolItem
        {
            get => AvailableToolItems.FirstOrDefault(i => i.Tool.References(SelectedTool));
            set => SelectedTool = value?.Tool;
        }

        /// <summary>
        /// The value is stored even when it is null. If it is null, or the tool map gives no layer
        /// for it, the method returns and leaves the notch and check marks unchanged.
        /// </summary>
        public Tool SelectedTool
        {
            get => _selectedTool;
            set
            {
                Set(() => SelectedTool, ref _selectedTool, value);

                if (value == null)
                {
                    return;
                }

                var layer = EditingSource.ToolMap.GetLayer(value);

                if (layer == null)
                {
                    return;
                }

                Notch = Notch.WithLayer(layer);
                RebuildVisualPreview();

                foreach (var item in _toolItems)
                {
                    item.IsChecked = false;
                }

                if (SelectedToolItem != null)
                {
                    SelectedToolItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// With no style, every item is disabled and the list emptied, and no notifications are
        /// raised. Otherwise an item is enabled only if the style's compatibility list holds its
        /// process type.
        /// </summary>
        protected void RefreshProcessToolAvailability()
        {
            if (!_selectedStyle.HasValue)
            {
                _toolItems.ForEach(i => i.IsEnabled = false);
                AvailableToolItems = Array.Empty<ProcessToolItem>();
                return;
            }

            foreach (var item in _toolItems)
            {
                item.IsEnabled = Notch.CompatibilityMap[_selectedStyle.Value].Contains(item.Tool.ProcessType);
            }

            AvailableToolItems = _toolItems.Where(t => t.IsEnabled).ToList();
            RaisePropertyChanged(() => AvailableToolItems);
            RaisePropertyChanged(() => SelectedToolItem);
        }
        #endregion

        /// <summary>
        /// Compares the tracked pointer with each notch point in view space. It returns the first
        /// point within GeometryPointSize plus InteractivePointInflation, so list order decides
        /// between overlapping points. It returns null when the entity has no visual or no point is
        /// close enough.
        /// </summary>
        protected virtual NotchPoint DetectNotchPointHover(Quaneren.Core.Entities.Entity entity)
        {
            var visual = GetEntityVisual(entity);

            if (visual == null)
            {
                return null;
            }

            foreach (var notchPoint in visual.NotchPoints)
            {
                var position = Canvas.Viewer.GetViewPoint(notchPoint.Position.ToVector2()).ToPoint();

                if ((InputEventManager.TrackedPoint - position).Length <= GeometryPointSize + InteractivePointInflation)
                {
                    return notchPoint;
                }
            }

            return null;
        }

        /// <summary>
        /// The marquee from the click point to the release point is applied and hidden. Notches
        /// whose view-space location lies inside it are removed in one replacement with a
        /// RemoveNotchesReport. It returns false, and leaves the entity untouched, if none are
        /// inside.
        /// </summary>
        protected virtual bool RemoveNotches(MarqueeSelecting state, ContinuousEntity entity)
        {
            var bounds = SelectionMarquee.SelectAndHide(state.ClickPoint, InputEventManager.ReleasePoint);
            var notches = entity.DynamicEntities.OfType<Notch>().Where(n => bounds.Contains(Canvas.Viewer.GetViewPoint(entity.GetPosition(n).Location.ToVector2()).ToPoint())).ToArray();

            if (!notches.Any())
            {
                return false;
            }

            var newEntity = GetEntityWithoutNotches(entity, notches);
            var changeAction = new RemoveNotchesReport(entity, notches);
            ReplaceEntity(entity, newEntity, changeAction, true);

            return true;
        }

        /// <summary>
        /// Removes each group's notches from its key entity, whose cast throws if it is not a
        /// ContinuousEntity. Empty groups are skipped. All replacements go through one
        /// ReplaceEntities call, and the method returns false if none were made.
        /// </summary>
        protected virtual bool RemoveNotches(MarqueeSelecting state, List<System.Linq.IGrouping<Quaneren.Core.Entities.Entity, NotchPoint>> groups)
        {
            var oldEntities = new List<ContinuousEntity>();
            var newEntities = new List<ContinuousEntity>();

            foreach (var group in groups)
            {
                var notches = group.Select(p => p.Notch).ToArray();

                if (!notches.Any())
                {
                    continue;
                }

                var oldEntity = (ContinuousEntity)group.Key;
                oldEntities.Add(oldEntity);
                newEntities.Add((ContinuousEntity)GetEntityWithoutNotches(oldEntity, notches));
            }

            if (!newEntities.Any())
            {
                return false;
            }

            var changeAction = new RemoveNotchesReport(newEntities);
            ReplaceEntities(oldEntities, newEntities, changeAction, false, false);

            return true;
        }

        /// <summary>
        /// Expresses the same spot relative to the target placement, keeping the units and side.
        /// For example, Native Start 30 on length 100 becomes Middle -20 or End 70.
        /// </summary>
        public static Position GetPositionFromPlacement(Notch notch, double elementLength, Placement placement) => placement switch
        {
            Placement.Start => new Position(ConvertToStartDistance(notch, elementLength), Placement.Start, notch.Position.DistanceUnits, notch.Position.Side),
            Placement.Middle => new Position(ConvertToMiddleDistance(notch, elementLength), Placement.Middle, notch.Position.DistanceUnits, notch.Position.Side),
            Placement.End => new Position(ConvertToEndDistance(notch, elementLength), Placement.End, notch.Position.DistanceUnits, notch.Position.Side),
            _ => throw new ArgumentOutOfRangeException(nameof(placement))
        };

        /// <summary>
        /// Middle distances range around the centre, so the minimum is negative half the length in
        /// any unit: -40 native for length 80, -0.5, or -50. Start and End begin at 0.
        /// </summary>
        public static double GetMinimumDistanceByPlacement(Notch notch, double elementLength) => notch.Position.Placement switch
        {
            Placement.Middle => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => -(elementLength / 2.0),
                DistanceUnits.Fractional => -0.5,
                DistanceUnits.Percentage => -50.0,
                _ => throw new ArgumentOutOfRangeException()
            },
            Placement.Start or Placement.End => 0.0,
            _ => throw new ArgumentOutOfRangeException()
        };

        /// <summary>
        /// Middle can reach half the length on either side. Start and End can reach the full length
        /// in the notch's units.
        /// </summary>
        public static double GetMaximumDistanceByPlacement(Notch notch, double elementLength) => notch.Position.Placement switch
        {
            Placement.Middle => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => (elementLength / 2.0),
                DistanceUnits.Fractional => 0.5,
                DistanceUnits.Percentage => 50.0,
                _ => throw new ArgumentOutOfRangeException()
            },
            Placement.Start or Placement.End => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => elementLength,
                DistanceUnits.Fractional => 1.0,
                DistanceUnits.Percentage => 100.0,
                _ => throw new ArgumentOutOfRangeException()
            },
            _ => throw new ArgumentOutOfRangeException()
        };

        /// <summary>
        /// Measures from the start. A Middle percentage of 10 gives 60, and End native 25 on length
        /// 100 gives 75.
        /// </summary>
        public static double ConvertToStartDistance(Notch notch, double elementLength) => notch.Position.Placement switch
        {
            Placement.Start => notch.Position.Distance,
            Placement.Middle => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => (elementLength / 2.0) + notch.Position.Distance,
                DistanceUnits.Fractional => 0.5 + notch.Position.Distance,
                DistanceUnits.Percentage => 50.0 + notch.Position.Distance,
                _ => throw new ArgumentOutOfRangeException()
            },
            Placement.End => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => elementLength - notch.Position.Distance,
                DistanceUnits.Fractional => 1.0 - notch.Position.Distance,
                DistanceUnits.Percentage => 100.0 - notch.Position.Distance,
                _ => throw new ArgumentOutOfRangeException()
            },
            _ => throw new ArgumentOutOfRangeException(nameof(Placement))
        };

        /// <summary>
        /// Measures from the centre, with negative values before it. Start fractional 0.8 gives
        /// 0.3, and End native 20 on length 100 gives 30.
        /// </summary>
        public static double ConvertToMiddleDistance(Notch notch, double elementLength) => notch.Position.Placement switch
        {
            Placement.Start => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => notch.Position.Distance - (elementLength / 2.0),
                DistanceUnits.Fractional => notch.Position.Distance - 0.5,
                DistanceUnits.Percentage => notch.Position.Distance - 50.0,
                _ => throw new ArgumentOutOfRangeException()
            },
            Placement.Middle => notch.Position.Distance,
            Placement.End => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => (elementLength / 2.0) - notch.Position.Distance,
                DistanceUnits.Fractional => 0.5 - notch.Position.Distance,
                DistanceUnits.Percentage => 50.0 - notch.Position.Distance,
                _ => throw new ArgumentOutOfRangeException()
            },
            _ => throw new ArgumentOutOfRangeException(nameof(Placement))
        };

        /// <summary>
        /// Measures back from the end. Middle native 10 on length 100 gives 100 - (50 + 10) = 40.
        /// </summary>
        public static double ConvertToEndDistance(Notch notch, double elementLength) => notch.Position.Placement switch
        {
            Placement.Start => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => elementLength - notch.Position.Distance,
                DistanceUnits.Fractional => 1.0 - notch.Position.Distance,
                DistanceUnits.Percentage => 100.0 - notch.Position.Distance,
                _ => throw new ArgumentOutOfRangeException()
            },
            Placement.Middle => notch.Position.DistanceUnits switch
            {
                DistanceUnits.Native => elementLength - ((elementLength / 2.0) + notch.Position.Distance),
                DistanceUnits.Fractional => 1.0 - (0.5 + notch.Position.Distance),
                DistanceUnits.Percentage => 100.0 - (50.0 + notch.Position.Distance),
                _ => throw new ArgumentOutOfRangeException()
            },
            Placement.End => notch.Position.Distance,
            _ => throw new ArgumentOutOfRangeException(nameof(Placement))
        };

        /// <summary>
        /// Appends the notches after the existing dynamic entities in a new list and returns the
        /// result of With. The input's list is only read.
        /// </summary>
        public static Quaneren.Core.Entities.Entity GetEntityWithNotches(ContinuousEntity entity, params Notch[] notches) => entity.With(dynamicEntities: entity.DynamicEntities.Concat(notches).ToList().AsReadOnly());

        /// <summary>
        /// Adds one copy of the notch for each distance, changing only the distance. Distances {10,
        /// 20} add two notches, and an empty sequence adds none.
        /// </summary>
        public static Quaneren.Core.Entities.Entity GetEntityWithNotches(ContinuousEntity entity, Notch notch, IEnumerable<double> distances)
        {
            var dynamicEntities = entity.DynamicEntities.ToList();
            var notches = distances.Select(d => notch.WithPosition(notch.Position.WithDistance(d)));
            dynamicEntities.AddRange(notches);

            return entity.With(dynamicEntities: dynamicEntities.AsReadOnly());
        }

        /// <summary>
        /// With no notches given, every Notch is removed. Otherwise List.Remove drops the first
        /// equal entry for each given notch, and ones not found are ignored.
        /// </summary>
        public static Quaneren.Core.Entities.Entity GetEntityWithoutNotches(ContinuousEntity entity, params Notch[] notches)
        {
            var dynamicEntities = entity.DynamicEntities.ToList();
            
            // Enumerates the input's own list while removing from the copy, so the list being
            // enumerated is never modified.
            foreach (var notch in notches.Length > 0 ? notches : entity.DynamicEntities.OfType<Notch>())
            {
                dynamicEntities.Remove(notch);
            }

            return entity.With(dynamicEntities: dynamicEntities.AsReadOnly());
        }

        /// <summary>
        /// The new notch is appended at the end, not in the old notch's slot. It is still added if
        /// oldNotch is not found.
        /// </summary>
        public static Quaneren.Core.Entities.Entity GetEntityWithReplacedNotch(ContinuousEntity entity, Notch oldNotch, Notch newNotch)
        {
            var dynamicEntities = entity.DynamicEntities.ToList();
            dynamicEntities.Remove(oldNotch);
            dynamicEntities.Add(newNotch);

            return entity.With(dynamicEntities: dynamicEntities.AsReadOnly());
        }

        /// <summary>
        /// True by default. Derived tools can override it to report that they do not support
        /// labels.
        /// </summary>
        public virtual bool IsLabelsSupported => true;
    }
}
