/*
 * Backs a WPF properties panel for the notches on one continuous pattern element. It lists each
 * notch as a selectable item, shows the value that all selected notches share, and turns edits
 * into new element versions. Every edit follows the same path: a setter or command builds a source
 * object holding the visual, the host and the edit data, then records an undo step. It passes a
 * static builder and AddToHost to PatternManager.Replace; the builder copies the dynamic entities,
 * swaps or appends notches and returns element.With(...), and AddToHost installs the result and
 * carries the selection to a BaseProperties panel by index. A second group of members keeps
 * repeating-notch settings in native length, shows them as a length or a percentage, and generates
 * a run of default notches from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using GalaSoft.MvvmLight.CommandWpf;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;

using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;

using Elements = Quaneren.Presentation.Core.PatternEditing.Properties.Elements;
using Style = Quaneren.Core.Entities.Notches.Style;
using Position = Quaneren.Core.Entities.Notches.Position;
using LengthConverter = Quaneren.Core.LengthConverter;

using ExtensionMethods = Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches
{
    /// <summary>
    /// Panel model for the notches of one element visual. RebuildProperties can point an instance
    /// at a new visual while it keeps the same host.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class AllProperties : ObservableObject
    {
        /// <summary>
        /// Gives access to the pattern manager, undo/redo, dispatcher, tool map and settings; it is
        /// fixed for the lifetime of the instance.
        /// </summary>
        private readonly IToolHost _host;
        private EntityVisual _visual;
        /// <summary>
        /// One Item per Notch, in the order the notches appear among the element's dynamic
        /// entities. Selection is carried across rebuilds by position in this list.
        /// </summary>
        private ObservableCollection<Item> _notches;
        /// <summary>
        /// Cached result of AvailableTools; null means it must be recomputed, which
        /// ConsolidateProperties forces.
        /// </summary>
        private ReadOnlyCollection<Tool> _availableTools;
        /// <summary>
        /// Chooses whether the repeating values are shown and entered as a length or as a
        /// percentage of ElementLength; the stored fields below stay in native length either way.
        /// </summary>
        private DistanceAs _repeatingDistanceAs;
        /// <summary>
        /// Native offset from the element start; the setters keep the middle and end offsets
        /// consistent with it.
        /// </summary>
        private double _repeatingFromStartDistance;
        /// <summary>
        /// Start is the default placement; GetRepeatingPlacement checks the flags in start, middle,
        /// end order.
        /// </summary>
        private bool _isRepeatingPlacementStart = true;
        private bool _isRepeatingPlacementMiddle;
        /// <summary>
        /// Offset from the element midpoint, negative before it; it equals the start offset minus
        /// half the length.
        /// </summary>
        private double _repeatingFromMiddleDistance;
        private bool _isRepeatingPlacementEnd;
        /// <summary>
        /// Remaining length from the start offset to the element end.
        /// </summary>
        private double _repeatingFromEndDistance;
        /// <summary>
        /// Native step between repeated notches.
        /// </summary>
        private double _repeatingDistance;
        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        private RelayCommand _addCommand;
        private RelayCommand _addRepeatingCommand;
        private RelayCommand _reverseSelectedCommand;
        private RelayCommand _reverseAllCommand;
        private RelayCommand _removeAllCommand;
        /// <summary>
        /// Arc length of the element, set in the constructor and used for percentage conversion and
        /// the repeating bounds.
        /// </summary>
        private double _elementLength;

        /// <summary>
        /// Reads the arc length once, builds the item list, preselects the notch behind handle when
        /// one is given, then seeds the repeating values. handle may be null; host and visual may
        /// not.
        /// </summary>
        public AllProperties(IToolHost host, EntityVisual visual, NotchHandle handle)
        {
            if (host == null || visual == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            _host = host;
            // Subscribed for the lifetime of the instance; the handler only raises a change
            // notification.
            _host.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSourceOnLengthUnitsChanged;

            _visual = visual;

            // The cast requires the visual's entity to be a ContinuousEntity.
            var arcLength = ((ContinuousEntity)_visual.Entity).GetArcLength();
            ElementLength = arcLength;

            BuildNotchPropertiesItems();

            // The handle's position among the visual's notch handles is used as an index into
            // Notches, so the handle order must match the order of notches among the dynamic
            // entities.
            if (handle != null)
            {
                int index = GetIndexFromNotchHandle(handle);
                Notches[index].IsSelected = true;
            }

            // Puts all three offsets at the element start and the step at a tenth of the length.
            // For example, length 200 gives start 0, middle -100, end 200 and step 20. The fields
            // are written directly, so no notifications or placement flags change here.
            _repeatingFromStartDistance = 0;
            _repeatingFromMiddleDistance = -arcLength / 2;
            _repeatingFromEndDistance = arcLength;
            _repeatingDistance = arcLength * 0.1;
        }

        private void SettingsSourceOnLengthUnitsChanged(object sender, EventArgs eventArgs)
        {
            // Raises a change notification after the length unit setting changes, so bound
            // displays read their values again.
            RaisePropertyChanged();
        }

        /// <summary>
        /// Builder for single removal: it copies the element's dynamic entities, removes the first
        /// entry equal to the source's notch and returns a new element built from the shorter list.
        /// </summary>
        private static Entity RemoveNotch(object state)
        {
            var source = (SimpleValueHostSource<Notch>)state;
            var element = (ContinuousEntity)source.Visual.Entity;

            var entities = element.DynamicEntities.ToList();
            entities.Remove(source.Value);

            return element.With(null, null, entities.AsReadOnly());
        }

        /// <summary>
        /// Completion step passed to every PatternManager.Replace call here. It replaces the visual
        /// with the new entity and signals a selection change. When the panel now shown is a
        /// BaseProperties, it marks the same positions selected in that panel's notch list.
        /// </summary>
        private void AddToHost(object state, Entity entity)
        {
            var source = (HostSource)state;

            Host.ReplaceVisual(source.Visual, entity, true);
            Host.OnSelectedChanged();

            var properties = Host.PanelContent as Elements.BaseProperties;
            if (properties == null)
            {
                return;
            }

            // Indices outside the new list are dropped. For example, with items 0 and 4 selected
            // here and four notches in the new panel, only index 0 is carried over.
            var selected = (from i in Notches.Select((n, i) => new { IsSelected = n.IsSelected, index = i })
                            where i.IsSelected && i.index >= 0 && i.index < properties.Notches.Notches.Count
                            select i).ToList();

            foreach (var selection in selected)
            {
                properties.Notches.Notches[selection.index].IsSelected = true;
            }
        }

        /// <summary>
        /// Removes one notch as a single labelled undo step. Each item's RemoveCommand calls this
        /// with that item.
        /// </summary>
        private void RemoveNotch(Item item)
        {
            _host.UndoRedo.Record();

            _host.PatternManager.Replace(this._visual.Entity, new SimpleValueHostSource<Notch>(this._visual, this._host, item.Notch), RemoveNotch, this.AddToHost);

            _host.UndoRedo.Stop("Removed notch.");

            // Queued instead of run inline, so the RemoveAll can-execute check runs after this
            // call has returned.
            _host.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.RemoveAllCommand.RaiseCanExecuteChanged();
            }));
        }

        /// <summary>
        /// Replaces Notches with a new collection holding one Item per Notch, in entity order;
        /// non-notch dynamic entities are skipped. The previous selection is lost here, and
        /// RebuildProperties restores it afterwards.
        /// </summary>
        private void BuildNotchPropertiesItems()
        {
            var notches = ((ContinuousEntity)this._visual.Entity).DynamicEntities.OfType<Notch>();

            this.Notches = new ObservableCollection<Item>();

            foreach (var notch in notches)
            {
                this.Notches.Add(new Item(this, this._host, this._visual, notch)
                {
                    RemoveCommand = new RelayCommand<Item>(this.RemoveNotch)
                });
            }
        }

        /// <summary>
        /// Returns -1 when handle is not a NotchHandle or is not among the visual's notch handles.
        /// </summary>
        private int GetIndexFromNotchHandle(GeometryHandle handle)
        {
            var notchHandle = handle as NotchHandle;
            return notchHandle == null ? -1 : this._visual.Handles.Where(NotchHandle.Is).ToList().IndexOf(notchHandle);
        }

        /// <summary>
        /// Lazy query; it reads Notches when enumerated, not when called.
        /// </summary>
        private IEnumerable<int> GetSelectedIndices()
        {
            return from n in Notches.Select((n, i) => new { Item = n, Index = i })
                   where n.Item.IsSelected
                   select n.Index;
        }

        /// <summary>
        /// Points the panel at a new visual and restores the selection by position. For example, if
        /// items 1 and 3 were selected and the new visual has three notches, only item 1 is
        /// selected again.
        /// </summary>
        public void RebuildProperties(EntityVisual visual)
        {
            // Materialized before the rebuild, because the lazy query would otherwise read the
            // new, unselected list.
            var selected = GetSelectedIndices().ToArray();

            _visual = visual;

            BuildNotchPropertiesItems();

            foreach (int i in selected.Where(i => i < Notches.Count))
            {
                Notches[i].IsSelected = true;
            }

            // These values depend on the selection, which was restored without going through the
            // property setters.
            RaisePropertyChanged(() => IsTeeEnabled);
            RaisePropertyChanged(() => IsSlitEnabled);
            RaisePropertyChanged(() => IsExternalEnabled);
            RaisePropertyChanged(() => Placements);
        }

        /// <summary>
        /// Sets the fill of every notch handle on the current visual to transparent, which undoes
        /// the highlight that BuildSelectedNotchPreviews applies.
        /// </summary>
        private void ClearPreviewHandles()
        {
            _visual.Handles.OfType<NotchHandle>().ForEach(h => h.SetFill(Brushes.Transparent));
        }

        /// <summary>
        /// Removes any highlight this panel left on the handles.
        /// </summary>
        public override void Cleanup()
        {
            ClearPreviewHandles();
        }

        public ObservableCollection<Item> Notches
        {
            get { return _notches; }
            private set { Set(() => Notches, ref _notches, value); }
        }

        /// <summary>
        /// Lazy; it reflects IsSelected at the moment it is enumerated.
        /// </summary>
        public IEnumerable<Item> SelectedNotches
        {
            get { return _notches.Where(n => n.IsSelected); }
        }

        public double ElementLength
        {
            get { return _elementLength; }
            set { Set(() => ElementLength, ref _elementLength, value); }
        }

        /// <summary>
        /// Binds the handle's fill to the host's EndHandleFillBrush property instead of setting a
        /// fixed brush.
        /// </summary>
        private void BindNotchHandleFill(GeometryHandle handle)
        {
            var binding = new Binding("EndHandleFillBrush") { Source = Host };
            handle.Shape.SetBinding(Shape.FillProperty, binding);
        }

        /// <summary>
        /// Clears all highlights, then highlights each handle whose Notch is the same object as a
        /// selected item's notch.
        /// </summary>
        private void BuildSelectedNotchPreviews()
        {
            ClearPreviewHandles();

            //highlights selected notches
            this._visual.Handles.OfType<NotchHandle>().Where(h => SelectedNotches.Any(n => ReferenceEquals(n.Notch, h.Notch))).ForEach(BindNotchHandleFill);
        }

        /// <summary>
        /// Refreshes everything derived from the selection: it drops the cached tool list, raises a
        /// change notification and highlights the selected handles again.
        /// </summary>
        public void ConsolidateProperties()
        {
            _availableTools = null;

            RaisePropertyChanged();

            BuildSelectedNotchPreviews();
        }

        /// <summary>
        /// True only when at least one notch is selected and every selected notch satisfies
        /// predicate. An empty selection gives false, and a mixed one makes opposing flags such as
        /// IsInternal and IsExternal both read false.
        /// </summary>
        private bool IsTrue(Func<Notch, bool> predicate)
        {
            var items = SelectedNotches.ToList();

            return items.Count > 0 && items.All(i => predicate(i.Notch));
        }

        /// <summary>
        /// Returns the value shared by every selected notch. It returns defaultValue when nothing
        /// is selected, when the first value is null, or when any notch differs from the first by
        /// compareFunction. For example, depths 0.2 and 0.2 give the first depth's text, while 0.2
        /// and 0.3 give defaultValue.
        /// </summary>
        private T GetConsolidated<T>(Func<Notch, T> defaultFunction, Func<Notch, Notch, bool> compareFunction, T defaultValue)
        {
            var items = SelectedNotches.ToList();

            if (items.Count == 0)
            {
                return defaultValue;
            }

            var value = defaultFunction(items[0].Notch);
            if (value == null)
            {
                return defaultValue;
            }

            // A single selection needs no comparison.
            if (items.Count == 1)
            {
                return value;
            }

            var first = items[0];
            if (!items.Skip(1).All(i => compareFunction(i.Notch, first.Notch)))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Tools from the tool map whose process type suits the style that all selected notches
        /// share. Each notch has one style, so at most one of the four style flags is true, and a
        /// mixed or empty selection gives an empty list. The list stays cached until
        /// ConsolidateProperties clears it.
        /// </summary>
        public ReadOnlyCollection<Tool> AvailableTools
        {
            get
            {
            	if (_availableTools == null)
                {
                    _availableTools = _host.EditingSource.ToolMap.Values.Where(tool => IsVee && ToolSettings.CompatibilityMap[Style.V].Contains(tool.ProcessType)
                                                                                     || IsSlit && ToolSettings.CompatibilityMap[Style.Slit].Contains(tool.ProcessType)
                                                                                     || IsTee && ToolSettings.CompatibilityMap[Style.T].Contains(tool.ProcessType)
                                                                                     || IsCastle && ToolSettings.CompatibilityMap[Style.Castle].Contains(tool.ProcessType)).ToList().AsReadOnly();
                }

                return _availableTools;
            }
        }

        /// <summary>
        /// Returns the tool mapped to layer, or null when the map has no entry for it.
        /// </summary>
        private Tool GetAvailableTool(Layer layer)
        {
            ToolMap toolMap = this._host.EditingSource.ToolMap;
            return !toolMap.Keys.Contains(layer) ? null : toolMap[layer];
        }

        /// <summary>
        /// Builder that moves every notch in the source to the source layer. Each replacement is
        /// inserted at the index of the notch it replaces, so the list order, and with it
        /// index-based selection, stays the same.
        /// </summary>
        private static Entity ReplaceLayer(object state)
        {
            var source = (NotchCollectionSource<Layer>)state;

            var element = (ContinuousEntity)source.Visual.Entity;
            var entities = element.DynamicEntities.ToList();

            foreach (var notch in source.Notches)
            {
                int index = entities.IndexOf(notch);
                entities.Remove(notch);
                entities.Insert(index, notch.WithLayer(source.Value));
            }

            return element.With(null, null, entities.AsReadOnly());
        }

        /// <summary>
        /// Converts a stored distance to native length. With length 200, Fractional 0.25 and
        /// Percentage 25 both give 50; Native passes through unchanged.
        /// </summary>
        private static double GetDistanceAsNative(Position position, double length)
        {
            switch (position.DistanceUnits)
            {
                case DistanceUnits.Native:
                    return position.Distance;
                case DistanceUnits.Fractional:
                    return position.Distance * length;
                case DistanceUnits.Percentage:
                    return position.Distance / 100.0 * length;
                default:
                    throw new NotSupportedException("Distance units not supported.");
            }
        }

        /// <summary>
        /// Inverse of GetDistanceAsNative. With length 200, Native 50 and Fractional 0.25 both give
        /// 25.
        /// </summary>
        private static double GetDistanceAsPercentage(Position position, double length)
        {
            switch (position.DistanceUnits)
            {
                case DistanceUnits.Native:
                    return position.Distance / length * 100.0;
                case DistanceUnits.Fractional:
                    return position.Distance * 100.0;
                case DistanceUnits.Percentage:
                    return position.Distance;
                default:
                    throw new NotSupportedException("Distance units not supported.");
            }
        }

        /// <summary>
        /// Only Native and Percentage are valid targets, matching DistanceUnitsCollection; a
        /// Fractional target throws.
        /// </summary>
        private static double GetDistanceAs(DistanceUnits targetUnit, Position position, double length)
        {
            switch (targetUnit)
            {
                case DistanceUnits.Native:
                    return GetDistanceAsNative(position, length);

                case DistanceUnits.Fractional:
                    throw new NotSupportedException("Fractional distance unit not supported.");

                case DistanceUnits.Percentage:
                    return GetDistanceAsPercentage(position, length);

                default:
                    throw new NotSupportedException("Distance unit not supported.");
            }
        }

        /// <summary>
        /// Shared builder for per-notch edits. notchFunction maps the edit value, the old notch and
        /// the arc length to a new notch, which replaces the old one at the same index.
        /// </summary>
        private static Entity Replace<T>(object state, Func<T, Notch, double, Notch> notchFunction)
        {
            var source = (NotchCollectionSource<T>)state;

            var element = (ContinuousEntity)source.Visual.Entity;
            var entities = element.DynamicEntities.ToList();
            // Computed once, before any replacement, and passed to every call of notchFunction.
            var arcLength = element.GetArcLength();

            foreach (var notch in source.Notches)
            {
                var newNotch = notchFunction(source.Value, notch, arcLength);

                // Runs only when the selection shared one tool at the time of the edit. With mixed
                // layers SelectedTool is null and no layer changes.
                if (source.SelectedTool != null)
                {
                    // If the shared tool does not support the new style, the notch moves to the
                    // layer of the first compatible tool in ToolCollection. For example, switching
                    // to Slit while the shared tool cannot make slits picks another tool that can.
                    var tools = ToolSettings.CompatibilityMap[newNotch.Style];
                    if (!tools.Contains(source.SelectedTool.ProcessType))
                    {
                        Tool tool = source.ToolCollection.FirstOrDefault(t => tools.Contains(t.ProcessType));
                        if (tool == null)
                        {
                            // With no compatible tool, or none mapped to a layer, this notch is
                            // skipped and stays unchanged in the list; the other notches are still
                            // replaced.
                            continue;
                        }

                        var layer = source.ToolMap.GetLayer(tool);
                        if (layer == null)
                        {
                            continue;
                        }

                        newNotch = newNotch.WithLayer(layer);
                    }
                }

                int index = entities.IndexOf(notch);
                entities.Remove(notch);
                entities.Insert(index, newNotch);
            }

            return element.With(null, null, entities.AsReadOnly());
        }

        /// <summary>
        /// Re-expresses each notch's distance in unit u through GetDistanceAs and keeps its
        /// placement and side. For example, Native 50 on length 200 becomes Percentage 25.
        /// </summary>
        private static Entity ReplaceDistanceUnit(object state)
        {
            return Replace<DistanceUnits>(state, (u, n, l) =>
            {
                var position = new Position(GetDistanceAs(u, n.Position, l), n.Position.Placement, u, n.Position.Side, -1);
                return n.WithPosition(position);
            });
        }

        /// <summary>
        /// Changing the side also resets the execution style: External gives Inline and Internal
        /// gives Discrete. All other notch fields are carried over.
        /// </summary>
        private static Entity ReplaceSide(object state)
        {
            return Replace<Side>(state, (s, n, l) =>
            {
                var executionStyle = s == Side.External ? ExecutionStyle.Inline : ExecutionStyle.Discrete;
                return new Notch(n.Layer, n.Style, n.Depth, n.Width, new Position(n.Position.Distance, n.Position.Placement, n.Position.DistanceUnits, s, -1), executionStyle);
            });
        }

        private static Entity ReplaceExecutionStyle(object state)
        {
            return Replace<ExecutionStyle>(state, (s, n, l) => n.WithExecutionStyle(s));
        }

        /// <summary>
        /// Style changes still pass through the tool compatibility check in Replace, so a restyled
        /// notch may also change layer.
        /// </summary>
        private static Entity ReplaceStyle(object state)
        {
            return Replace<Style>(state, (s, n, l) => n.WithStyle(s));
        }

        /// <summary>
        /// Parsing and the 0.02 floor happen in the Depth setter, not here.
        /// </summary>
        private static Entity ReplaceDepth(object state)
        {
            return Replace<PositiveDouble>(state, (d, n, l) => n.WithDepth(d));
        }

        /// <summary>
        /// Width parsing and the sign check happen in the Width setter.
        /// </summary>
        private static Entity ReplaceWidth(object state)
        {
            return Replace<NonnegativeDouble>(state, (w, n, l) => n.WithWidth(w));
        }

        /// <summary>
        /// Common path for the property setters. It puts the selection, the edit value, the current
        /// shared tool and the tool lookup into one source object, then runs replaceFunction inside
        /// a single undo step.
        /// </summary>
        private void InvokeReplace<T>(Func<object, Entity> replaceFunction, T data)
        {
            var notches = SelectedNotches.Select(i => i.Notch);
            var source = new NotchCollectionSource<T>(_visual, _host, notches, data, SelectedTool, _host.EditingSource.SettingsSource.ToolCollection, _host.EditingSource.ToolMap);

            _host.UndoRedo.Record();

            _host.PatternManager.Replace(this._visual.Entity, source, replaceFunction, this.AddToHost);

            _host.UndoRedo.Stop("Replaced notch.");
        }

        /// <summary>
        /// Tool shared by all selected notches, compared by layer reference. It is null when
        /// nothing is selected, the layers differ, or the layer has no tool. Setting null or a tool
        /// without a layer does nothing; any other tool moves every selected notch to that tool's
        /// layer.
        /// </summary>
        public Tool SelectedTool
        {
            get
            {
                return GetConsolidated(n => GetAvailableTool(n.Layer), (n1, n2) => ReferenceEquals(n1.Layer, n2.Layer), null);
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                var layer = _host.EditingSource.ToolMap.GetLayer(value);
                if (layer == null)
                {
                    return;
                }

                InvokeReplace(ReplaceLayer, layer);
            }
        }

        /// <summary>
        /// Black when no single tool is shared.
        /// </summary>
        public Brush SelectedToolBrush
        {
            get
            {
                if (SelectedTool == null)
                {
                    return Brushes.Black;
                }

                return SelectedTool.Color.Brush;
            }
        }

        /// <summary>
        /// Radio-style flag: the getter reports whether every selected notch uses that unit. The
        /// setter acts only on true and converts the whole selection; false is ignored.
        /// </summary>
        public bool IsLocationAsDistance
        {
            get
            {
                return IsTrue(n => n.Position.DistanceUnits == DistanceUnits.Native);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceDistanceUnit, DistanceUnits.Native);
            }
        }

        public bool IsLocationAsPercentage
        {
            get
            {
                // Fractional notches count as percentage here, so setting percentage on them
                // converts their values to Percentage units.
                return IsTrue(n => n.Position.DistanceUnits == DistanceUnits.Percentage || n.Position.DistanceUnits == DistanceUnits.Fractional);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceDistanceUnit, DistanceUnits.Percentage);
            }
        }

        /// <summary>
        /// Only the two units that GetDistanceAs can convert to.
        /// </summary>
        public IEnumerable<DistanceUnits> DistanceUnitsCollection
        {
            get
            {
                yield return DistanceUnits.Native;
                yield return DistanceUnits.Percentage;
            }
        }

        /// <summary>
        /// Any selection that is not wholly percentage, including a mixed or empty one, reads as
        /// Native.
        /// </summary>
        public DistanceUnits SelectedDistanceUnits
        {
            get
            {
                return IsLocationAsPercentage ? DistanceUnits.Percentage : DistanceUnits.Native;
            }
            set
            {
                // Any value other than Percentage converts the selection to Native.
                if (value == DistanceUnits.Percentage)
                {
                    IsLocationAsPercentage = true;
                }
                else
                {
                    IsLocationAsDistance = true;
                }

                // Raised after the conversion so the binding reads the getter again.
                RaisePropertyChanged(() => SelectedDistanceUnits);
            }
        }

        /// <summary>
        /// Same radio-style pattern as the unit flags, over Side; ReplaceSide also changes the
        /// execution style.
        /// </summary>
        public bool IsInternal
        {
            get
            {
                return IsTrue(n => n.Position.Side == Side.Internal);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceSide, Side.Internal);
            }
        }

        public bool IsExternal
        {
            get
            {
                return IsTrue(n => n.Position.Side == Side.External);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceSide, Side.External);
            }
        }

        /// <summary>
        /// False for an empty selection and whenever any selected notch is T or Slit.
        /// </summary>
        public bool IsExternalEnabled
        {
            get
            {
                return IsTrue(n => n.Style != Style.T && n.Style != Style.Slit);
            }
        }

        /// <summary>
        /// External is offered only when IsExternalEnabled holds.
        /// </summary>
        public IEnumerable<Side> Placements
        {
            get
            {
                yield return Side.Internal;

                if (IsExternalEnabled)
                {
                    yield return Side.External;
                }
            }
        }

        /// <summary>
        /// Any selection that is not wholly internal, including a mixed or empty one, reads as
        /// External.
        /// </summary>
        public Side SelectedPlacement
        {
            get
            {
                return IsInternal ? Side.Internal : Side.External;
            }
            set
            {
                if (value == Side.Internal)
                {
                    IsInternal = true;
                }
                else
                {
                    IsExternal = true;
                }

                RaisePropertyChanged(() => SelectedPlacement);
            }
        }

        /// <summary>
        /// Execution style can be set directly here, and ReplaceSide also overwrites it whenever
        /// the side is set.
        /// </summary>
        public bool IsDiscrete
        {
            get
            {
                return IsTrue(n => n.ExecutionStyle == ExecutionStyle.Discrete);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceExecutionStyle, ExecutionStyle.Discrete);
            }
        }

        public bool IsInline
        {
            get
            {
                return IsTrue(n => n.ExecutionStyle == ExecutionStyle.Inline);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceExecutionStyle, ExecutionStyle.Inline);
            }
        }

        /// <summary>
        /// Style flags: each setter restyles the whole selection and may change layers through the
        /// compatibility check in Replace.
        /// </summary>
        public bool IsVee
        {
            get
            {
                return IsTrue(n => n.Style == Style.V);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceStyle, Style.V);
            }
        }

        public bool IsTee
        {
            get
            {
                return IsTrue(n => n.Style == Style.T);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceStyle, Style.T);
            }
        }

        /// <summary>
        /// Requires every selected notch to be internal and one tool to be shared across them.
        /// </summary>
        public bool IsTeeEnabled
        {
            get
            {
                return IsTrue(n => n.Position.Side == Side.Internal) && SelectedTool != null;
            }
        }

        public bool IsSlit
        {
            get
            {
                return IsTrue(n => n.Style == Style.Slit);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceStyle, Style.Slit);
            }
        }

        /// <summary>
        /// Requires every selected notch to be internal; there is no tool condition.
        /// </summary>
        public bool IsSlitEnabled
        {
            get
            {
                return IsTrue(n => n.Position.Side == Side.Internal);
            }
        }

        public bool IsCastle
        {
            get
            {
                return IsTrue(n => n.Style == Style.Castle);
            }
            set
            {
                if (!value)
                {
                    return;
                }

                InvokeReplace(ReplaceStyle, Style.Castle);
            }
        }

        /// <summary>
        /// Requires one tool to be shared across the selection.
        /// </summary>
        public bool IsCastleEnabled
        {
            get
            {
                return SelectedTool != null;
            }
        }

        /// <summary>
        /// Text of the shared depth, or empty when the depths differ or nothing is selected. Input
        /// that does not parse is ignored. Parsed values are raised to at least 0.02, so "0.01" and
        /// "-1" both become 0.02.
        /// </summary>
        public string Depth
        {
            // Equality is checked on the numeric values, not on their text.
            get { return GetConsolidated(n => n.Depth.ToString(), (n1, n2) => (double)n1.Depth == (double)n2.Depth, ""); }
            set
            {
                double result;
                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
                {
                    return;
                }

                result = Math.Max(result, 0.02);
                InvokeReplace(ReplaceDepth, new PositiveDouble(result));
            }
        }

        /// <summary>
        /// Works like Depth, but negative values are rejected and ignored instead of being clamped;
        /// zero is accepted.
        /// </summary>
        public string Width
        {
            get { return GetConsolidated(n => n.Width.ToString(), (n1, n2) => (double)n1.Width == (double)n2.Width, ""); }
            set
            {
                double result;
                if (!(double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result) && result >= 0))
                {
                    return;
                }

                InvokeReplace(ReplaceWidth, new NonnegativeDouble(result, 1e-05));
            }
        }

        /// <summary>
        /// Builder that appends a default notch on the source layer: V style, depth and width 0.2,
        /// native distance 0 from the start, internal and discrete. Appending puts it last, which
        /// SelectLast relies on.
        /// </summary>
        private static Entity AddNotch(object state)
        {
            var source = (LayerHostSource)state;

            var element = (ContinuousEntity)source.Visual.Entity;
            var entities = element.DynamicEntities.ToList();
            var notch = new Notch(source.Layer, Style.V, new PositiveDouble(0.2), new NonnegativeDouble(0.2, 1e-05), new Position(0, Placement.Start, DistanceUnits.Native, Side.Internal, -1), ExecutionStyle.Discrete);
            entities.Add(notch);

            return element.With(null, null, entities.AsReadOnly());
        }

        /// <summary>
        /// The default layer is chosen in this order: the first Cut tool, then any marking
        /// process, and finally the reference layer.
        /// </summary>
        private Layer GetDefaultLayer()
        {
            var processType = ProcessType.Cut;

            ToolMap toolMap = _host.EditingSource.ToolMap;
            // When nothing matches, FirstOrDefault yields a default pair whose Key is null, which
            // moves the search on to the next rule.
            var pair = toolMap.FirstOrDefault(p => p.Value.ProcessType == processType);
            if (pair.Key != null)
                return pair.Key;

            pair = toolMap.FirstOrDefault(p => p.Value.ProcessType.IsMarkingProcess());
            if (pair.Key != null)
                return pair.Key;

            return _host.EditingSource.ReferenceLayer;
        }

        /// <summary>
        /// Finds the item holding each notch and skips notches with no item. SingleOrDefault
        /// expects at most one item per notch.
        /// </summary>
        private void Select(IEnumerable<Notch> notches, bool isSelected)
        {
            var items = notches.Select(n => Notches.SingleOrDefault(i => i.Notch == n))
                               .Where(item => item != null);

            foreach (var item in items)
            {
                item.IsSelected = isSelected;
            }
        }

        private void Deselect()
        {
            // The snapshot keeps the loop from enumerating a filter whose condition it is
            // changing.
            foreach (var item in SelectedNotches.ToArray())
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Leaves exactly the last item selected, or nothing when the list is empty.
        /// </summary>
        private void SelectLast()
        {
            Deselect();

            if (Notches.Count == 0)
            {
                return;
            }

            var item = Notches.Last();
            item.IsSelected = true;
        }

        /// <summary>
        /// Adds one default notch on the layer chosen by GetDefaultLayer, as a single undo step.
        /// </summary>
        private void Add()
        {
            var entity = _visual.Entity;
            var layer = GetDefaultLayer();
            var source = new LayerHostSource(_visual, _host, layer);

            _host.UndoRedo.Record();

            _host.PatternManager.Replace(entity, source, AddNotch, AddToHost);

            _host.UndoRedo.Stop("Added notch.");
            // Queued at Background priority after the replace, so selecting the last notch and
            // refreshing RemoveAll happen once the dispatcher reaches them.
            _host.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                SelectLast();
                RemoveAllCommand.RaiseCanExecuteChanged();
            }));
        }

        public RelayCommand AddCommand
        {
            get { return _addCommand ?? (_addCommand = new RelayCommand(Add)); }
        }

        /// <summary>
        /// Percent to native; for example, 25 on length 200 gives 50.
        /// </summary>
        private double ConvertToNative(double value)
        {
            return value / 100.0 * ElementLength;
        }

        /// <summary>
        /// Native to percent; for example, 50 on length 200 gives 25.
        /// </summary>
        private double ConvertToPercentage(double value)
        {
            return value / ElementLength * 100.0;
        }

        /// <summary>
        /// Every repeating getter depends on the display mode, so all of them are refreshed
        /// together.
        /// </summary>
        private void RaiseDistanceProperties()
        {
            RaisePropertyChanged(() => RepeatingFromStartDistance);
            RaisePropertyChanged(() => RepeatingFromMiddleDistance);
            RaisePropertyChanged(() => RepeatingFromEndDistance);
            RaisePropertyChanged(() => RepeatingDistance);
            RaisePropertyChanged(() => IsRepeatingDistanceAsPercent);
        }

        /// <summary>
        /// Changing the mode only changes how the stored native values are shown; nothing is
        /// converted.
        /// </summary>
        public DistanceAs RepeatingDistanceAs
        {
            get
            {
                return _repeatingDistanceAs;
            }
            set
            {
                Set(() => RepeatingDistanceAs, ref _repeatingDistanceAs, value);
                RaiseDistanceProperties();
            }
        }

        public bool IsRepeatingDistanceAsPercent
        {
            get
            {
                return _repeatingDistanceAs == DistanceAs.Percentage;
            }
        }

        public bool IsRepeatingPlacementStart
        {
            get
            {
                return _isRepeatingPlacementStart;
            }
            set
            {
                _isRepeatingPlacementStart = value;
                RaisePropertyChanged(() => IsRepeatingPlacementStart);
            }
        }

        /// <summary>
        /// Setting the start offset recomputes the other two so that all three describe the same
        /// point. With length 200 and start 50, middle becomes -50 and end 150.
        /// </summary>
        public double RepeatingFromStartDistance
        {
            get
            {
                return IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingFromStartDistance) : _repeatingFromStartDistance;
            }
            set
            {
                var result = IsRepeatingDistanceAsPercent ? ConvertToNative(value) : value;
                var a = ElementLength;

                Set(() => RepeatingFromStartDistance, ref _repeatingFromStartDistance, result);
                Set(() => RepeatingFromMiddleDistance, ref _repeatingFromMiddleDistance, result - (a / 2));
                Set(() => RepeatingFromEndDistance, ref _repeatingFromEndDistance, a - result);

                // Turns the start flag on without clearing the other flags; GetRepeatingPlacement
                // gives start precedence.
                if (!IsRepeatingPlacementStart)
                {
                    IsRepeatingPlacementStart = true;
                }
            }
        }

        public bool IsRepeatingPlacementMiddle
        {
            get
            {
                return _isRepeatingPlacementMiddle;
            }
            set
            {
                _isRepeatingPlacementMiddle = value;
                RaisePropertyChanged(() => IsRepeatingPlacementMiddle);
            }
        }

        /// <summary>
        /// The middle offset is measured from half the length. With length 200 and middle -50,
        /// start becomes 50 and end 150.
        /// </summary>
        public double RepeatingFromMiddleDistance
        {
            get
            {
                return IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingFromMiddleDistance) : _repeatingFromMiddleDistance;
            }
            set
            {
                var middleDistance = IsRepeatingDistanceAsPercent ? ConvertToNative(value) : value;
                var a = ElementLength;

                Set(() => RepeatingFromMiddleDistance, ref _repeatingFromMiddleDistance, middleDistance);
                Set(() => RepeatingFromStartDistance, ref _repeatingFromStartDistance, a / 2 + middleDistance);
                Set(() => RepeatingFromEndDistance, ref _repeatingFromEndDistance, a - (a / 2 + middleDistance));

                // Turns the middle flag on; it takes effect only while the start flag is off.
                if (!IsRepeatingPlacementMiddle)
                {
                    IsRepeatingPlacementMiddle = true;
                }
            }
        }

        public bool IsRepeatingPlacementEnd
        {
            get
            {
                return _isRepeatingPlacementEnd;
            }
            set
            {
                _isRepeatingPlacementEnd = value;
                RaisePropertyChanged(() => IsRepeatingPlacementEnd);
            }
        }

        /// <summary>
        /// The end offset is the length left after the start offset. With length 200 and end 150,
        /// start becomes 50 and middle -50.
        /// </summary>
        public double RepeatingFromEndDistance
        {
            get
            {
                return IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingFromEndDistance) : _repeatingFromEndDistance;
            }
            set
            {
                var endDistance = IsRepeatingDistanceAsPercent ? ConvertToNative(value) : value;
                var a = ElementLength;

                Set(() => RepeatingFromEndDistance, ref _repeatingFromEndDistance, endDistance);
                Set(() => RepeatingFromStartDistance, ref _repeatingFromStartDistance, a - endDistance);
                Set(() => RepeatingFromMiddleDistance, ref _repeatingFromMiddleDistance, a - endDistance - (a / 2));

                // Takes effect only while the start and middle flags are both off.
                if (!IsRepeatingPlacementEnd)
                {
                    IsRepeatingPlacementEnd = true;
                }
            }
        }

        /// <summary>
        /// Step between notches; unlike the offsets, it changes no other field.
        /// </summary>
        public double RepeatingDistance
        {
            get
            {
                return IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingDistance) : _repeatingDistance;
            }
            set
            {
                var distance = IsRepeatingDistanceAsPercent ? ConvertToNative(value) : value;
                Set(() => RepeatingDistance, ref _repeatingDistance, distance);
            }
        }

        /// <summary>
        /// The first flag that is set wins, in start, middle, end order; it throws when no flag is
        /// set.
        /// </summary>
        private Placement GetRepeatingPlacement()
        {
            if (_isRepeatingPlacementStart)
            {
                return Placement.Start;
            }
            if (_isRepeatingPlacementMiddle)
            {
                return Placement.Middle;
            }
            if (_isRepeatingPlacementEnd)
            {
                return Placement.End;
            }
            throw new NotSupportedException("Placement not supported.");
        }

        /// <summary>
        /// Maps the display mode to the unit stored on generated notches, so percentage mode
        /// produces Percentage notches.
        /// </summary>
        private DistanceUnits GetRepeatingUnit()
        {
            switch (_repeatingDistanceAs)
            {
                case DistanceAs.Length:
                    return DistanceUnits.Native;
                case DistanceAs.Percentage:
                    return DistanceUnits.Percentage;
                default:
                    throw new NotSupportedException("Distance unit not supported.");
            }
        }

        /// <summary>
        /// Same defaults as AddNotch, but with the generated distance, the current repeating
        /// placement and the unit of the display mode.
        /// </summary>
        private Notch MakeDefaultRepeatingNotch(Layer layer, double distance)
        {
            return new Notch(layer, Style.V, new PositiveDouble(0.2), new NonnegativeDouble(0.2, 1e-05), new Position(distance, GetRepeatingPlacement(), GetRepeatingUnit(), Side.Internal, -1), ExecutionStyle.Discrete);
        }

        /// <summary>
        /// In percentage mode the length, step and offset are all converted first, so the bound
        /// becomes 100 and the yielded values are percentages.
        /// </summary>
        private IEnumerable<double> GetRepeatingDistancesFromStart()
        {
            var arcLength = ElementLength;
            var length = IsRepeatingDistanceAsPercent ? ConvertToPercentage(arcLength) : arcLength;
            var distance = IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingDistance) : _repeatingDistance;
            var position = IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingFromStartDistance) : _repeatingFromStartDistance;

            // Start mode walks from the start offset up to and including the element length. With
            // a length of 100, a start of 0 and a step of 10, this yields 0, 10, ... 100, which is
            // 11 notches. A step of zero or below yields no distances.
            while (distance > 0 && position <= length)
            {
                yield return position;
                position += distance;
            }
        }

        /// <summary>
        /// Yields offsets from the midpoint in the current display unit. With length 200, middle
        /// -100 and step 50, it yields -100, -50, 0, 50, 100.
        /// </summary>
        private IEnumerable<double> GetRepeatingDistancesFromMiddle()
        {
            var arcLength = ElementLength;
            var length = IsRepeatingDistanceAsPercent ? ConvertToPercentage(arcLength) : arcLength;
            var distance = IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingDistance) : _repeatingDistance;
            var position = IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingFromMiddleDistance) : _repeatingFromMiddleDistance;

            // Middle offsets are measured from the midpoint, so they run from minus half the
            // length up to plus half. The default middle offset of -length/2 therefore starts at
            // the element start. A step of zero or below yields no distances.
            while (distance > 0 && position <= length / 2)
            {
                yield return position;
                position += distance;
            }
        }

        /// <summary>
        /// The stored end offset is the starting count; in percentage mode the length becomes 100.
        /// </summary>
        private IEnumerable<double> GetRepeatingDistancesFromEnd()
        {
            var arcLength = ElementLength;
            var length = IsRepeatingDistanceAsPercent ? ConvertToPercentage(arcLength) : arcLength;
            var distance = IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingDistance) : _repeatingDistance;
            var position = IsRepeatingDistanceAsPercent ? ConvertToPercentage(_repeatingFromEndDistance) : _repeatingFromEndDistance;

            // End mode counts down the remaining distance and yields length minus it, so results
            // are still measured from the start. With a length of 100, an end offset of 100 and a
            // step of 30, the yield is 0, 30, 60, 90. A step of zero or below yields no distances.
            while (distance > 0 && position >= 0)
            {
                yield return length - position;
                position -= distance;
            }
        }

        /// <summary>
        /// Lazy: nothing is computed until the caller enumerates the result.
        /// </summary>
        private IEnumerable<double> GetRepeatingDistances()
        {
            switch (GetRepeatingPlacement())
            {
                case Placement.Start:
                    return GetRepeatingDistancesFromStart();
                case Placement.Middle:
                    return GetRepeatingDistancesFromMiddle();
                case Placement.End:
                    return GetRepeatingDistancesFromEnd();
                default:
                    throw new NotSupportedException("Placement not supported.");
            }
        }

        /// <summary>
        /// Builder that appends the generated notches after the existing dynamic entities, in the
        /// order they were generated.
        /// </summary>
        private static Entity AddNotches(object state)
        {
            var source = (NotchCollectionSource<object>)state;

            var element = (ContinuousEntity)source.Visual.Entity;
            var entities = element.DynamicEntities.ToList();
            entities.AddRange(source.Notches);

            return element.With(null, null, entities.AsReadOnly());
        }

        /// <summary>
        /// Generates notches from the repeating settings, adds them as one undo step, then selects
        /// just the new ones.
        /// </summary>
        private void AddRepeating()
        {
            var entity = _visual.Entity;
            var layer = GetDefaultLayer();

            var notches = GetRepeatingDistances().Select(d => MakeDefaultRepeatingNotch(layer, d)).ToArray(); // run once with ToArray() to compute the literal distances
            var source = new NotchCollectionSource<object>(_visual, _host, notches, null, SelectedTool, _host.EditingSource.SettingsSource.ToolCollection, _host.EditingSource.ToolMap);

            // Clearing the selection first means AddToHost carries no old selection over to the
            // new panel.
            Deselect();

            _host.UndoRedo.Record();

            _host.PatternManager.Replace(entity, source, AddNotches, AddToHost);

            _host.UndoRedo.Stop("Added repeating notches.");
            // Select matches the same Notch instances that were passed to Replace, which the
            // materialized array provides.
            _host.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                Select(notches, true);
                RemoveAllCommand.RaiseCanExecuteChanged();
            }));
        }

        public RelayCommand AddRepeatingCommand
        {
            get { return _addRepeatingCommand ?? (_addRepeatingCommand = new RelayCommand(AddRepeating)); }
        }

        /// <summary>
        /// For example, with length 200 a native Start distance of 50 gives 150, a Middle offset of
        /// -50 gives 50, and a Percentage Start distance of 25 gives 75.
        /// </summary>
        private static double GetReversedDistance(Notch notch, double length)
        {
            // The distance is reflected against the full extent in its own units: the arc length,
            // 100 for a Percentage notch or 1 for a Fractional notch.
            var full = notch.Position.DistanceUnits == DistanceUnits.Percentage ? 100.0 : notch.Position.DistanceUnits == DistanceUnits.Fractional ? 1.0 : length;
            switch (notch.Position.Placement)
            {
                case Placement.Start:
                    return full - notch.Position.Distance;
                case Placement.Middle:
                    return -notch.Position.Distance;
                case Placement.End:
                    return full - notch.Position.Distance;
                default:
                    throw new NotSupportedException("Notch placement not supported.");
            }
        }

        /// <summary>
        /// Builder that mirrors each listed notch along the element. Only the distance changes;
        /// placement and units stay, and the notch keeps its list index.
        /// </summary>
        private static Entity ReverseNotches(object state)
        {
            var source = (NotchCollectionSource<object>)state;

            var element = (ContinuousEntity)source.Visual.Entity;
            var arcLength = element.GetArcLength();
            var entities = element.DynamicEntities.ToList();

            foreach (var n in source.Notches)
            {
                var distance = GetReversedDistance(n, arcLength);
                var position = n.Position.WithDistance(distance);

                int index = entities.IndexOf(n);
                entities.Remove(n);
                entities.Insert(index, n.WithPosition(position));
            }

            return element.With(null, null, entities.AsReadOnly());
        }

        /// <summary>
        /// Mirrors the given items' notches as a single undo step.
        /// </summary>
        private void Reverse(IEnumerable<Item> notchPropertiesItems)
        {
            var entity = _visual.Entity;
            var notches = notchPropertiesItems.Select(i => i.Notch);
            var source = new NotchCollectionSource<object>(_visual, _host, notches, null, SelectedTool, _host.EditingSource.SettingsSource.ToolCollection, _host.EditingSource.ToolMap);

            _host.UndoRedo.Record();

            _host.PatternManager.Replace(entity, source, ReverseNotches, AddToHost);

            _host.UndoRedo.Stop("Reversed notches");
        }

        private void ReverseSelected()
        {
            Reverse(SelectedNotches);
        }

        /// <summary>
        /// True when at least one notch is selected.
        /// </summary>
        private bool CanReverseSelected()
        {
            return SelectedNotches.ToArray().Length != 0;
        }

        public RelayCommand ReverseSelectedCommand
        {
            get { return _reverseSelectedCommand ?? (_reverseSelectedCommand = new RelayCommand(ReverseSelected, CanReverseSelected)); }
        }

        private void ReverseAll()
        {
            Reverse(Notches);
        }

        /// <summary>
        /// Reads the item list, so it reflects the last rebuild.
        /// </summary>
        private bool CanReverseAll()
        {
            return _notches.Count > 0;
        }

        public RelayCommand ReverseAllCommand
        {
            get { return _reverseAllCommand ?? (_reverseAllCommand = new RelayCommand(ReverseAll, CanReverseAll)); }
        }

        /// <summary>
        /// Builder that drops every Notch from the element's dynamic entities and keeps the other
        /// entries.
        /// </summary>
        private static Entity RemoveAllNotches(object state)
        {
            var source = (HostSource)state;

            var element = (ContinuousEntity)source.Visual.Entity;

            var notches = element.DynamicEntities.OfType<Notch>().ToList();
            var entities = element.DynamicEntities.Except(notches).ToList();

            return element.With(null, null, entities.AsReadOnly());
        }

        /// <summary>
        /// Asks for confirmation first; any answer other than Yes leaves the element untouched and
        /// records no undo step.
        /// </summary>
        private void RemoveAll()
        {
            if (UniformMessageBox.ShowConfirmation(Quaneren.Presentation.Core.Properties.Resources.RemoveAllNotchesConfirmation, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            var entity = _visual.Entity;
            var source = new HostSource(_visual, _host);

            _host.UndoRedo.Record();

            _host.PatternManager.Replace(entity, source, RemoveAllNotches, AddToHost);

            _host.UndoRedo.Stop("Removed all notches.");

            _host.Dispatcher.BeginInvoke(new Action(() =>
            {
                RemoveAllCommand.RaiseCanExecuteChanged();
            }));
        }

        private bool CanRemoveAll()
        {
            return _notches.Count > 0;
        }

        public RelayCommand RemoveAllCommand
        {
            get { return _removeAllCommand ?? (_removeAllCommand = new RelayCommand(RemoveAll, CanRemoveAll)); }
        }

        public IToolHost Host
        {
            get { return _host; }
        }

        /// <summary>
        /// Read through the settings source on every access, so it follows the current length unit
        /// setting.
        /// </summary>
        public LengthConverter LengthConverter
        {
            get { return Host.EditingSource.SettingsSource.LengthConverter; }
        }

        public IPresentationSettingsSource SettingsSource
        {
            get
            {
                return _host.EditingSource.SettingsSource;
            }
        }
    }
}
