/*
 * Backs a window that edits several notches at once. Style, side, width, depth, distance units and
 * tool are each read as one aggregated value across the items and written to every item. Changing
 * the style sets off a chain: side availability is recomputed, notches on a now-disabled side are
 * moved, the cached tool list is cleared and tools that are no longer offered are replaced. The
 * offered tools start from a set filtered once in the constructor and are narrowed by the style
 * compatibility map. GetNotches turns the changed items into replacement notches and converts the
 * position distance when its units switch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project.Features
{
    public sealed class ReplaceNotchesWindowContext : MultiItemContext<NotchProperties>
    {
        private readonly ToolMap _toolMap;
        /// <summary>
        /// Tools whose process type suits at least one notch style. This set is built once and is
        /// the base that AvailableTools filters.
        /// </summary>
        private readonly IReadOnlyCollection<Tool> _notchTools;
        /// <summary>
        /// Cache for AvailableTools. Null means it is rebuilt on the next read, which
        /// RefreshProcessToolAvailability forces.
        /// </summary>
        private IReadOnlyCollection<Tool> _availableTools;

        public ReplaceNotchesWindowContext(IPresentationSettingsSource settingsSource,
            IReadOnlyList<NotchProperties> notches, ToolMap toolMap)
            : base(notches)
        {
            SettingsSource = settingsSource;
            _toolMap = toolMap;
            NotchStyleItems = new[]
            {
                new NotchStyleItem(Style.V),
                new NotchStyleItem(Style.Slit),
                new NotchStyleItem(Style.T),
                new NotchStyleItem(Style.Castle)
            };
            SideItems = new[]
            {
                new NotchSideItem(Side.External),
                new NotchSideItem(Side.Internal)
            };
            // The union of process types over every style in the compatibility map, without
            // repeats, so a tool is kept if any style accepts it.
            var processTypes = Notch.CompatibilityMap.Values.SelectMany(l => l).Distinct().ToList();
            _notchTools = toolMap.Values.Where(t => processTypes.Contains(t.ProcessType)).ToList();
        }

        public override void ConsolidateItems(IReadOnlyList<NotchProperties> items = null)
        {
            base.ConsolidateItems(items);
            // After the items are consolidated, side states and the tool cache are refreshed
            // before each property change is announced, so bound views read availability that
            // matches the new items.
            RaiseAllProperties();
        }

        public void RaiseAllProperties()
        {
            RefreshPlacementAvailability();
            RefreshProcessToolAvailability();
            RaisePropertyChanged(() => SelectedNotchStyleItem);
            RaisePropertyChanged(() => SelectedSideItem);
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => Depth);
            RaisePropertyChanged(() => SelectedDistanceUnits);
            RaisePropertyChanged(() => SelectedTool);
        }

        public IPresentationSettingsSource SettingsSource { get; }

        public IReadOnlyCollection<NotchStyleItem> NotchStyleItems { get; }

        public NotchStyleItem SelectedNotchStyleItem
        {
            get
            {
                // A null aggregate is treated as the items holding different styles, and the
                // getter then reports no selected style.
                var style = GetAggregatedProperty(n => n.SelectedNotchStyle as Style?, null);
                if (!style.HasValue)
                    return null;
                return NotchStyleItems.FirstOrDefault(s => s.Style == style.Value);
            }
            set
            {
                // A null value leaves every notch's style unchanged.
                if (value == null)
                    return;
                SetMultipleProperties(n => n.SelectedNotchStyle, value.Style);
                // This must run before the loop below, so that each side's IsEnabled reflects the
                // style just set.
                RefreshPlacementAvailability();
                // Changing the style can disable the outside side, so each notch that holds a
                // now-disabled side is moved to the first enabled one (Internal is always enabled).
                DoForEach(n =>
                {
                    if (!SideItems.First(s => s.Side == n.SelectedSide).IsEnabled)
                        n.SelectedSide = SideItems.First(s => s.IsEnabled).Side;
                });
                RaisePropertyChanged(() => SelectedSideItem);
                // Clears the tool cache so that AvailableTools, read in the loop below, is rebuilt
                // for the new style. A notch whose tool is no longer offered gets the first
                // offered tool, or null if none is offered.
                RefreshProcessToolAvailability();
                DoForEach(n =>
                {
                    if (!AvailableTools.Contains(n.SelectedTool))
                        n.SelectedTool = AvailableTools.FirstOrDefault();
                });
                RaisePropertyChanged(() => SelectedTool);
            }
        }

        public IReadOnlyCollection<NotchSideItem> SideItems { get; }

        public NotchSideItem SelectedSideItem
        {
            get
            {
                var side = GetAggregatedProperty(n => n.SelectedSide as Side?, null);
                if (!side.HasValue)
                    return null;
                return SideItems.FirstOrDefault(s => s.Side == side.Value);
            }
            set
            {
                if (value != null)
                    SetMultipleProperties(n => n.SelectedSide, value.Side);
            }
        }

        public string Width
        {
            // Widths are compared with NotchProperties.IsSame when they are aggregated into a
            // single shown value.
            get => GetAggregatedString(GetAggregatedProperty(i => i.Width, -1d, -1d, NotchProperties.IsSame), null, null);
            set
            {
                // The text is parsed with the invariant number format, and no notch changes if
                // parsing fails. Parsed values are raised to at least 0.0195, so "0" or "-3" both
                // store 0.0195 while "2.5" stores 2.5.
                if (value.TryParse(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out double d))
                    SetMultipleProperties(i => i.Width, Math.Max(d, 0.0195));
            }
        }

        public string Depth
        {
            get => GetAggregatedString(GetAggregatedProperty(i => i.Depth, -1d, -1d, NotchProperties.IsSame), null, null);
            set
            {
                // Uses the same parsing and the same 0.0195 floor as Width.
                if (value.TryParse(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out double d))
                    SetMultipleProperties(i => i.Depth, Math.Max(d, 0.0195));
            }
        }

        /// <summary>
        /// Only the two units that GetNotches converts between are offered.
        /// </summary>
        public IEnumerable<DistanceUnits> DistanceUnitsCollection
        {
            get
            {
                yield return DistanceUnits.Native;
                yield return DistanceUnits.Percentage;
            }
        }

        public DistanceUnits? SelectedDistanceUnits
        {
            get => GetAggregatedProperty(n => n.SelectedDistanceUnits as DistanceUnits?, null);
            set
            {
                if (value.HasValue)
                    SetMultipleProperties(n => n.SelectedDistanceUnits, value.Value);
            }
        }

        public IReadOnlyCollection<Tool> AvailableTools
        {
            get
            {
                // The cached list is returned until RefreshProcessToolAvailability clears it.
                if (_availableTools != null)
                    return _availableTools;
                var aggregatedStyle = SelectedNotchStyleItem;
                // With mixed styles, only the tools compatible with every one of the distinct
                // styles are offered.
                if(aggregatedStyle == null)
                {
                    var styles = GetProperties(n => n.SelectedNotchStyle).Distinct().ToList();
                    // For example, if one item is V and another is Castle, a tool survives only if
                    // its process type appears in both styles' map entries.
                    _availableTools = _notchTools.Where(t => styles.All(s => Notch.CompatibilityMap[s].Contains(t.ProcessType))).ToList();
                }
                else
                    _availableTools = _notchTools.Where(t => Notch.CompatibilityMap[aggregatedStyle.Style].Contains(t.ProcessType)).ToList();
                return _availableTools;
            }
        }

        public Tool SelectedTool
        {
            get => GetAggregatedProperty(n => n.SelectedTool, null);
            set
            {
                if (value != null)
                    SetMultipleProperties(n => n.SelectedTool, value);
            }
        }

        private void RefreshPlacementAvailability()
        {
            // Uses the single common style when there is one, and otherwise the distinct styles of
            // all items.
            var aggregatedStyle = SelectedNotchStyleItem;
            var aggregatedStyles = aggregatedStyle != null ?
                new List<Style>
                {
                    aggregatedStyle.Style
                } :
                GetProperties(n => n.SelectedNotchStyle).Distinct().ToList();
            foreach (var side in SideItems)
            {
                switch (side.Side)
                {
                    case Side.External:
                        // Slit and T notches can only sit inside (only V and Castle notches can
                        // be external), so External is disabled as soon as any selected notch has
                        // one of those styles.
                        side.IsEnabled = 
                            !aggregatedStyles.Contains(Style.Slit) 
                            && !aggregatedStyles.Contains(Style.T);
                        break;
                    case Side.Internal:
                        side.IsEnabled = true;
                        break;
                    default:
                        // Only reached if SideItems holds a side other than External or Internal.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void RefreshProcessToolAvailability()
        {
            // Clearing the cache instead of recomputing it defers the work to the next
            // AvailableTools read.
            _availableTools = null;
            RaisePropertyChanged(() => AvailableTools);
        }

        public Dictionary<Notch, Notch> GetNotches()
        {
            var dict = new Dictionary<Notch, Notch>();
            foreach (var n in Items)
            {
                // Unchanged notches are skipped, so the dictionary holds only the notches to
                // replace, each keyed by its original notch.
                if (!n.HasChanged(_toolMap))
                    continue;
                // The new notch takes the layer that the tool map links to the selected tool.
                var layer = _toolMap.GetLayer(n.SelectedTool);
                // Keeps the original position but applies the chosen side and units. The distance
                // value is still in the old units until the conversion below runs.
                var position = n.OriginalNotch.Position
                    .WithSide(n.SelectedSide)
                    .WithDistanceUnits(n.SelectedDistanceUnits);
                // Converts only when the units actually switch; otherwise the distance is kept as
                // it is.
                if (n.OriginalNotch.Position.DistanceUnits == DistanceUnits.Percentage && n.SelectedDistanceUnits == DistanceUnits.Native)
                    position = position.WithDistance(ConvertPercentageToNative(position.Distance, n.ParentEntity));
                else if (n.OriginalNotch.Position.DistanceUnits == DistanceUnits.Native && n.SelectedDistanceUnits == DistanceUnits.Percentage)
                    position = position.WithDistance(ConvertNativeToPercentage(position.Distance, n.ParentEntity));
                // The execution style is carried over from the original notch.
                dict[n.OriginalNotch] = new Notch(
                    layer, n.SelectedNotchStyle,
                    new PositiveDouble(n.Depth),
                    new NonnegativeDouble(n.Width, 1e-05),
                    position,
                    n.OriginalNotch.ExecutionStyle);
            }
            return dict;
        }

        private static double ConvertPercentageToNative(double value, ContinuousEntity entity)
        {
            // For example, 25 percent on an entity with an arc length of 200 gives 25 / 100 * 200
            // = 50.
            return value / 100 * entity.GetArcLength();
        }

        private static double ConvertNativeToPercentage(double value, ContinuousEntity entity)
        {
            // For example, 50 on an arc length of 200 gives 50 / 200 * 100 = 25 percent.
            return value / entity.GetArcLength() * 100;
        }
    }
}
