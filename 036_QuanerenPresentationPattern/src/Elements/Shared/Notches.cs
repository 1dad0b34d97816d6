/*
 * Shows the notches of one continuous entity as selectable items and edits the selected notches'
 * style, side, width, depth, distance units and tool layer. Every edit rebuilds the entity's
 * dynamic-entity list and passes the new entity to the editor's ReplaceEntity together with an
 * operation report. Refresh then takes the replacement, rebuilds the items and restores the
 * selection by index. Selection changes are debounced by a timer whose callback redraws the canvas
 * preview and re-evaluates side and tool availability. Previews travel as a parameter through
 * Editor.Canvas.RequestChanges into Canvas_ChangesRequested, which draws a marker and a number
 * label per notch and records them on the canvas dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Tools.Creating;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using Entity = Quaneren.Core.Entities.Entity;
    using LengthConverter = Quaneren.Core.LengthConverter;
    using Style = Quaneren.Core.Entities.Notches.Style;

    [Obfuscation(Exclude = true)]
    public class Notches : ObservableObject, IScrollIntoViewWithContextItem
    {
        /// <summary>
        /// Non-null only while a debounce interval is pending after a selection change; the
        /// callback clears it so the next change starts a new interval.
        /// </summary>
        DispatcherTimer _selectionPreviewTimer;

        /// <summary>
        /// Maps each preview render description to its notch. Every previewed notch owns two keys,
        /// its marker rectangle and its label, so Values can list a notch twice.
        /// </summary>
        private readonly Dictionary<RenderDescription, Notch> _previewRenderDescriptions = new Dictionary<RenderDescription, Notch>();

        /// <summary>
        /// Cleanup undoes the subscriptions made here. Items come from the entity passed in, and a
        /// tool becomes an available item only if its process type appears in some style's
        /// compatibility list.
        /// </summary>
        public Notches(IPatternEditor editor, ContinuousEntity entity)
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            Editor.Canvas.ChangesRequested += Canvas_ChangesRequested;
            Editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;

            Editor.NotchPointSelectionRequested += Editor_NotchPointSelectionRequested;
            Editor.CurrentModifierFlagsChanged += Editor_CurrentModifierFlagsChanged;

            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            EntityId = Entity.PersistentId;
            NotchItems = Entity.DynamicEntities.OfType<Notch>().Select(MakeNotchItem).ToList().AsReadOnly();

            SideItems = new List<NotchSideItem> { new NotchSideItem(Side.Internal), new NotchSideItem(Side.External) }.AsReadOnly();
            // Union of every process type that any notch style accepts, without duplicates.
            var processTypes = Notch.CompatibilityMap.Values.SelectMany(l => l).Distinct().ToList();
            AvailableToolItems = Editor.EditingSource.ToolCollection.Where(t => processTypes.Contains(t.ProcessType)).Select(t => new ProcessToolItem(t, false)).ToList().AsReadOnly();

            // With at least one notch the first starts out selected; with none, every consolidated
            // property shows its default.
            if(NotchItems.Any())
            {
                NotchItems[0].IsSelected = true;
            }
        }
        
        public Visibility SelectedDistanceUnitsVisibility { get => Visibility.Visible; }

        protected virtual void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            // Only preview requests are handled; other change parameters and requests that are
            // already cancelled pass through untouched.
            if (!(e.Parameter is BuildNotchPointPreviewParameter par) || par.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            var dictionary = new Dictionary<RenderDescription, Notch>();
            var allNotches = par.Entity.DynamicEntities.OfType<Notch>().ToList();

            foreach (Notch n in par.Notches)
            {
                if (par.CancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Each label is the notch's 1-based place among all notches of the entity, so the
                // third notch in the list is labelled "3" even if it is the only one previewed.
                var p = par.Entity.GetPosition(n).Location;
                var perpendicularPoint = NotchPoint.GetPerpendicularPoint(n.GetNotchPrimitives(par.Entity).ToList(), n.Style);
                var distanceVector = new Line2d(p, perpendicularPoint);
                // Offsets the label away from the notch's perpendicular point: for a unit
                // direction (0, 1) and LabelPadding 4 the padding is (0, -4).
                var padding = -(distanceVector.V.Unit() * par.LabelPadding).ToVector2();
                var label = $"{allNotches.IndexOf(n) + 1}";

                var rd1 = NotchPointBuilder.BuildSelectionRectangle(p.ToVector2(), Editor.GeometryPointSelectionSize, par.NotchBrush, par.BackgroundBrush);
                var rd2 = NotchPointBuilder.BuildLabel(Editor.Canvas, p.ToVector2(), padding, label, Editor.DefaultFontFamily, Editor.DefaultFontSize, par.LabelBrush);

                // Descriptions reach the canvas before they are recorded, so on cancellation they
                // must be removed again through the local dictionary.
                Editor.Canvas.AddRenderDescriptions(new[] { rd1, rd2 }, RenderDescriptionFlags.None);

                dictionary.Add(rd1, n);
                dictionary.Add(rd2, n);
            }

            // cancellation token can be cancelled while the queue is waiting, after change happens on canvas

            if (par.CancellationToken.IsCancellationRequested)
            {
                // When cancelled, anything the loop already drew is removed from the canvas and
                // nothing is recorded.
                if (dictionary.Keys.Any())
                {
                    Editor.Canvas.RemoveRenderDescriptions(dictionary.Keys, true);
                }
            }
            else
            {
                // the next change is a bit tricky: dictionary is read and the corresponding items are added to _previewRenderDescriptions collection. We only
                // perform it on the dispatcher thread. 
                // BUT we also have to do a last minute cancellation token check. If that is performed now, then we can remove the elements from
                // the render canvas and we are done. If not, it doesn't really matter if the elements are added to which render description container.
                // they will recognised and removed the next time a cancellation is requested. :)

                Editor.Canvas.Dispatcher?.Invoke(() =>
                {
                    // Checked again on the canvas dispatcher, where _previewRenderDescriptions is
                    // written; this check uses the shared source that Cleanup cancels.
                    if (_cts.IsCancellationRequested)
                    {
                        Editor.Canvas.RemoveRenderDescriptions(dictionary.Keys, true);
                    }
                    else
                    {
                        // Add throws on a key that is already present, so each render description
                        // must be newly built in this handler.
                        foreach (var p in dictionary)
                        {
                            _previewRenderDescriptions.Add(p.Key, p.Value);
                        }
                    }
                });
            }
        }

        private void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        /// <summary>
        /// A null notch selects every item; otherwise an item is selected exactly when its notch
        /// references the requested one, which deselects all others.
        /// </summary>
        private void Editor_NotchPointSelectionRequested(object sender, NotchPointSelectionRequestedEventArgs e)
        {
            foreach (NotchItem item in NotchItems)
            {
                item.IsSelected = (e.Notch == null) || item.Notch.References(e.Notch);
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Cancelling first makes any preview still being built discard its results. Then every
        /// existing preview is removed and item handlers are detached and cleaned up, before the
        /// editor subscriptions are released.
        /// </summary>
        public override void Cleanup()
        {
            _cts.Cancel();
            RemoveNotchSelectionPreview(true);
            NotchItems.ForEach(i =>
            {
                RegisterNotchItemEvents(i, false);
                i.Cleanup();
            });

            Editor.Canvas.ChangesRequested -= Canvas_ChangesRequested;
            Editor.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;

            Editor.NotchPointSelectionRequested -= Editor_NotchPointSelectionRequested;
            Editor.CurrentModifierFlagsChanged -= Editor_CurrentModifierFlagsChanged;
        }

        #endregion

        public IPatternEditor Editor { get; }
        public Guid EntityId { get; private set; }
        public ContinuousEntity Entity { get; private set; }
        public LengthConverter LengthConverter => Editor.EditingSource.SettingsSource.LengthConverter;
        public Quaneren.Presentation.Core.Data.IPresentationSettingsSource SettingsSource => Editor.EditingSource.SettingsSource;
        public ReadOnlyCollection<NotchItem> NotchItems { get; private set; }
        public IEnumerable<Notch> SelectedNotches => NotchItems.Where(i => i.IsSelected).Select(i => i.Notch);
        public bool AnySelectedNotches => NotchItems.Any(i => i.IsSelected);
        public object ScrollIntoViewItem { get; set; }
        public event EventHandler FocusRequested;

        /// <summary>
        /// Anything other than a ContinuousEntity is ignored. All previews are removed because they
        /// are keyed on the old notch instances, which the rebuilt items no longer hold.
        /// </summary>
        public void Refresh(Entity entity)
        {
            if (!(entity is ContinuousEntity e))
            {
                return;
            }

            RemoveNotchSelectionPreview(true);

            var previousNotches = Entity.DynamicEntities.OfType<Notch>().ToList();
            // Selection is remembered by position in the old notch list rather than by notch
            // identity, because the replacement entity carries new notch instances.
            var previousSelectedIndices = SelectedNotches.Select(n => previousNotches.IndexOf(n)).Where(i => i >= 0 && i < NotchItems.Count).ToList();

            Entity = e;
            EntityId = e.PersistentId;
            NotchItems = e.DynamicEntities.OfType<Notch>().Select(MakeNotchItem).ToList().AsReadOnly();
            RaisePropertyChanged(() => NotchItems);

            // Queued at background priority so it runs after the rebuilt list has been published.
            // Remembered indices beyond the new list are skipped, for example index 4 after one of
            // five notches was removed. The first notch is selected only when nothing was
            // remembered at all.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (previousSelectedIndices.Any())
                {
                    foreach (var index in previousSelectedIndices.Where(i => i < NotchItems.Count))
                    {
                        NotchItems[index].IsSelected = true;
                    }
                }
                else if (NotchItems.Any())
                {
                    NotchItems[0].IsSelected = true;
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Requests previews only for selected notches that are not yet drawn. The entity is
        /// fetched again by id so positions come from the editor's current entity; drawing happens
        /// later in Canvas_ChangesRequested.
        /// </summary>
        private void CreateNotchSelectionPreview()
        {
            var availableNotches = SelectedNotches.Except(_previewRenderDescriptions.Values).ToArray();

            if (availableNotches.Length == 0)
            {
                return;
            }

            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

            if (entity == null)
            {
                return;
            }

            var par = new BuildNotchPointPreviewParameter(
                _cts.Token,
                Editor.DefaultFontPadding,
                Editor.Brushes.Common[PatternBrush.NotchPoint],
                Editor.Brushes.Common[PatternBrush.GeometryPoint],
                Editor.Brushes.Common[PatternBrush.Background],
                entity,
                availableNotches);

            Editor.Canvas.RequestChanges(par);
        }

        /// <summary>
        /// With removeAll every recorded preview is returned; otherwise only those whose notch is
        /// no longer selected, so previews of notches that stay selected remain on the canvas.
        /// </summary>
        private IList<RenderDescription> GetRenderDescriptionsToRemove(bool removeAll)
        {
            if (removeAll)
            {
                // removing render descriptions of notches using RemoveAll

                return _previewRenderDescriptions.Keys.ToList();
            }
            else
            {
                // removing render descriptions of notches using .Remove

                var selected = SelectedNotches.ToList(); // -> must make a copy here

                return _previewRenderDescriptions.Where(p => !selected.Contains(p.Value)).Select(p => p.Key).ToList();
            }
        }

        /// <summary>
        /// Removes from the canvas first and then from the map, which keeps the map in step with
        /// what is drawn; an empty list does nothing.
        /// </summary>
        private void RemoveNotchSelectionPreview(bool removeAll = false)
        {
            var removables = GetRenderDescriptionsToRemove(removeAll);

            if (removables.Count == 0)
            {
                return;
            }

            Editor.Canvas.RemoveRenderDescriptions(removables, true);

            foreach (var r in removables)
            {
                _previewRenderDescriptions.Remove(r);
            }
        }

        /// <summary>
        /// Removing stale previews before creating new ones lets CreateNotchSelectionPreview skip
        /// notches that still have one.
        /// </summary>
        private void RefreshNotchSelectionPreview()
        {
            RemoveNotchSelectionPreview();

            if (SelectedNotches.Any())
            {
                CreateNotchSelectionPreview();
            }
        }

        private void Editor_CurrentModifierFlagsChanged(object sender, System.EventArgs e)
        {
            // Holding Shift hides all previews; any other modifier change rebuilds them from the
            // current selection.
            if (Editor.CurrentModifierFlags.HasFlag(ModifierFlags.Shift))
            {
                RemoveNotchSelectionPreview(true);
            }
            else
            {
                RefreshNotchSelectionPreview();
            }
        }

        /// <summary>
        /// Both known sides are always enabled; any other Side value throws.
        /// </summary>
        private void RefreshPlacementAvailability()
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
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// A tool is enabled only when every selected notch's style lists the tool's process type.
        /// With nothing selected TestAllSelected is false, so every tool is disabled.
        /// </summary>
        private void RefreshProcessToolAvailability()
        {
            foreach (var item in AvailableToolItems)
            {
                item.IsEnabled = TestAllSelected(n => Notch.CompatibilityMap[n.Style].Contains(item.Tool.ProcessType));
            }
        }

        /// <summary>
        /// Runs once per debounce interval. The timer is stopped and cleared before refreshing, so
        /// a selection change during the refresh starts a fresh interval.
        /// </summary>
        private void RefreshNotchSelectionPreviewTimerCallback(object sender, EventArgs e)
        {
            _selectionPreviewTimer.Stop();
            _selectionPreviewTimer = null;
            RefreshNotchSelectionPreview();
            RefreshPlacementAvailability();
            RefreshProcessToolAvailability();
            RaisePropertyChanged();
        }

        /// <summary>
        /// The first selection change starts a 50 ms timer, since this DispatcherTimer constructor
        /// starts it. Further changes before it fires are absorbed, so selecting many items
        /// triggers a single refresh. A canvas without a dispatcher throws
        /// InvalidOperationException.
        /// </summary>
        private void NotchItem_IsSelectedChanged(object sender, System.EventArgs e)
        {
            if (_selectionPreviewTimer != null)
            {
                return;
            }

            _selectionPreviewTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Normal, RefreshNotchSelectionPreviewTimerCallback, Editor.Canvas.Dispatcher ?? throw new InvalidOperationException());
        }

        /// <summary>
        /// Removes only this item's notch from the entity the editor currently holds. The item list
        /// stays as it is here and changes only when Refresh is called with the new entity.
        /// </summary>
        private void NotchItem_RemoveRequested(object sender, EventArgs e)
        {
            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

            if (entity == null)
            {
                return;
            }

            var item = (NotchItem)sender;
            var dynamicEntities = entity.DynamicEntities.ToList();

            dynamicEntities.Remove(item.Notch);

            var newEntity = entity.With(dynamicEntities: dynamicEntities.AsReadOnly());
            Editor.ReplaceEntity(entity, newEntity, new RemoveNotchReport(entity, item.Notch));
        }

        /// <summary>
        /// Returns the item so the call can sit inside the Select that builds the list.
        /// </summary>
        private NotchItem RegisterNotchItemEvents(NotchItem item, bool register)
        {
            if (register)
            {
                item.IsSelectedChanged += NotchItem_IsSelectedChanged;
                item.RemoveRequested += NotchItem_RemoveRequested;
            }
            else
            {
                item.IsSelectedChanged -= NotchItem_IsSelectedChanged;
                item.RemoveRequested -= NotchItem_RemoveRequested;
            }

            return item;
        }

        private NotchItem MakeNotchItem(Notch notch)
        {
            return RegisterNotchItemEvents(new NotchItem(Editor, EntityId, notch), true);
        }

        /// <summary>
        /// False for an empty selection, unlike All alone, which would return true.
        /// </summary>
        private bool TestAllSelected(Func<Notch, bool> predicate)
        {
            return SelectedNotches.Any() && SelectedNotches.All(predicate);
        }

        /// <summary>
        /// Returns the first selected notch's value when every other selected notch compares equal
        /// to it, otherwise defaultValue. An empty selection or a null first value also gives
        /// defaultValue. For example, widths 2 and 3 give "", while widths 2 and 2 give "2".
        /// </summary>
        private T GetConsolidated<T>(Func<Notch, T> defaultFunction, Func<Notch, Notch, bool> compareFunction, T defaultValue)
        {
            var notches = SelectedNotches.ToList();

            if (notches.Count == 0)
            {
                return defaultValue;
            }

            var defaultValueTest = defaultFunction(notches.First());

            if (defaultValueTest == null)
            {
                return defaultValue;
            }

            if (notches.Count == 1)
            {
                return defaultValueTest;
            }

            var areConsolidated = notches.Skip(1).All(n => compareFunction(n, notches.First()));

            if (!areConsolidated)
            {
                return defaultValue;
            }

            return defaultValueTest;
        }

        /// <summary>
        /// Each selected notch is swapped in place at its old index, which keeps notch order and
        /// therefore label numbers. A notch missing from the current entity, or one for which
        /// replaceFunction returns null, is left alone. The entity is replaced and reported even if
        /// every notch was skipped, and the report function receives the whole updated
        /// dynamic-entity list.
        /// </summary>
        private void ChangeSelectedNotches(Func<Notch, Notch> replaceFunction, Func<IEnumerable<DynamicEntity>, OperationReport> getReportFunction)
        {
            if (!SelectedNotches.Any())
            {
                return;
            }

            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

            if (entity == null)
            {
                return;
            }

            var dynamicEntities = entity.DynamicEntities.ToList();

            foreach (var notch in SelectedNotches)
            {
                var oldIndex = dynamicEntities.IndexOf(notch);

                if(oldIndex == -1)
                {
                    continue;
                }

                var newNotch = replaceFunction(notch);

                if (newNotch == null)
                {
                    continue;
                }

                dynamicEntities.Remove(notch);
                dynamicEntities.Insert(oldIndex, newNotch);
            }

            var newEntity = entity.With(dynamicEntities: dynamicEntities.AsReadOnly());
            Editor.ReplaceEntity(entity, newEntity, getReportFunction(dynamicEntities));
        }

        /// <summary>
        /// Fixes the order in which style choices are offered.
        /// </summary>
        private static IEnumerable<NotchStyleItem> GetNotchStyleItems()
        {
            yield return new NotchStyleItem(Style.V);
            yield return new NotchStyleItem(Style.Slit);
            yield return new NotchStyleItem(Style.T);
            yield return new NotchStyleItem(Style.Castle);
        }

        private ReadOnlyCollection<NotchStyleItem> _notchStyleItems;
        /// <summary>
        /// Built on first access and reused afterwards.
        /// </summary>
        public ReadOnlyCollection<NotchStyleItem> NotchStyleItems => _notchStyleItems ?? (_notchStyleItems = GetNotchStyleItems().ToList().AsReadOnly());

        public NotchStyleItem SelectedNotchStyleItem
        {
            // Null when the selected notches do not share one style.
            get => SelectedStyle.HasValue ? NotchStyleItems.First(i => i.Style == SelectedStyle.Value) : null;
            set => SelectedStyle = value.Style;
        }

        /// <summary>
        /// Returns null, which ChangeSelectedNotches treats as a skip, when no style is given or no
        /// mapped tool supports the new style. If the tool on the notch's current layer already
        /// supports the style, only the style changes; otherwise the notch also moves to the layer
        /// of the first tool that does.
        /// </summary>
        private Notch ChangeNotchStyle(Notch notch, Style? style)
        {
            if (!style.HasValue)
            {
                return null;
            }

            var toolMap = Editor.EditingSource.ToolMap;
            var supportedProcessTypes = Notch.CompatibilityMap[style.Value];

            if (!toolMap.ContainsKey(notch.Layer) || !supportedProcessTypes.Contains(toolMap[notch.Layer].ProcessType))
            {
                var tool = toolMap.Values.FirstOrDefault(t => supportedProcessTypes.Contains(t.ProcessType));

                if (tool == null)
                {
                    return null;
                }

                var layer = toolMap.GetLayer(tool);

                if (layer == null)
                {
                    return null;
                }

                return notch.WithStyle(style.Value).WithLayer(layer);
            }

            return notch.WithStyle(style.Value);
        }

        public Style? SelectedStyle
        {
            // Null when nothing is selected or the selected styles differ.
            get => GetConsolidated(n => n?.Style, (n1, n2) => n1.Style == n2.Style, null);
            set
            {
                var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

                if (entity == null)
                {
                    return;
                }

                // The entity fetched here is the pre-change entity given to the report.
                ChangeSelectedNotches(n => ChangeNotchStyle(n, value), c => new ChangeNotchStyleReport(entity, c.OfType<Notch>()));
            }
        }

        public ReadOnlyCollection<NotchSideItem> SideItems { get; }

        /// <summary>
        /// Null when the selection mixes sides or is empty, because SelectedSide is then null.
        /// </summary>
        public NotchSideItem SelectedSideItem
        {
            get => SideItems.FirstOrDefault(i => i.Side.Equals(SelectedSide));
            set => SelectedSide = value?.Side;
        }

        public Side? SelectedSide
        {
            // Internal or External only when every selected notch shares that side; mixed or empty
            // selections give null.
            get
            {
                if (TestAllSelected(n => n.Position.Side == Side.Internal))
                {
                    return Side.Internal;
                }

                if (TestAllSelected(n => n.Position.Side == Side.External))
                {
                    return Side.External;
                }

                return null;
            }
            set
            {
                // A null value changes nothing.
                if (!value.HasValue)
                {
                    return;
                }

                var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

                if (entity == null)
                {
                    return;
                }

                ChangeSelectedNotches(n => n.WithSide(value.Value), c => new ChangeNotchSideReport(entity, c.OfType<Notch>()));
            }
        }

        public string Width
        {
            get
            {
                // Widths count as equal only when their difference is below double.Epsilon, which
                // in practice means identical values.
                return GetConsolidated(n => n.Width.ToString(), (n1, n2) => Math.Abs(n1.Width - n2.Width) < double.Epsilon, "");
            }
            set
            {
                // Setting the text that is already shown changes nothing, so no replacement or
                // report is produced.
                if (Width == value)
                {
                    return;
                }

                var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

                if (entity == null)
                {
                    return;
                }

                // Text that does not parse leaves the notches untouched. Parsed values are raised
                // to at least 0.0195, so "0.01" becomes 0.0195 while "3" stays 3.
                if (value.TryParse(CultureInfo.InvariantCulture.NumberFormat, out var d))
                {
                    d = Math.Max(d, 0.0195);
                    ChangeSelectedNotches(n => n.WithWidth(new NonnegativeDouble(d, 1e-05)), c => new ChangeNotchWidthReport(entity, c.OfType<Notch>()));
                }
            }
        }

        public string Depth
        {
            get
            {
                return GetConsolidated(n => n.Depth.ToString(), (n1, n2) => Math.Abs(n1.Depth - n2.Depth) < double.Epsilon, "");
            }
            set
            {
                if (Depth == value)
                {
                    return;
                }

                var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

                if (entity == null)
                {
                    return;
                }

                if (value.TryParse(CultureInfo.InvariantCulture.NumberFormat, out var d))
                {
                    // Same lower bound as Width; the result is wrapped in a PositiveDouble.
                    d = Math.Max(d, 0.0195);
                    ChangeSelectedNotches(n => n.WithDepth(new PositiveDouble(d)), c => new ChangeNotchDepthReport(entity, c.OfType<Notch>()));
                }
            }
        }

        /// <summary>
        /// The two units offered for positions, produced again on each enumeration.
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
            // Same all-or-nothing rule as SelectedSide: a unit is reported only when every
            // selected notch uses it.
            get
            {
                if (TestAllSelected(n => n.Position.DistanceUnits == DistanceUnits.Native))
                {
                    return DistanceUnits.Native;
                }

                if (TestAllSelected(n => n.Position.DistanceUnits == DistanceUnits.Percentage))
                {
                    return DistanceUnits.Percentage;
                }

                return null;
            }
            set
            {
                if (!value.HasValue)
                {
                    return;
                }

                var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

                if (entity == null)
                {
                    return;
                }

                // Distances are converted only when the whole selection shares the opposite unit.
                // With a mixed selection only the unit changes and each distance keeps its number.
                // SelectedDistanceUnits is read from the items, which still hold the old notches
                // while this runs, so every notch sees the same starting unit.
                ChangeSelectedNotches(n =>
                {
                    if (SelectedDistanceUnits.HasValue)
                    {
                        if (SelectedDistanceUnits.Value == DistanceUnits.Percentage && value.Value == DistanceUnits.Native)
                        {
                            // For an arc length of 200, a distance of 25 percent becomes 50.
                            double newDistance = ConvertPercentageToNative(n.Position.Distance);
                            return n.WithPosition(n.Position.WithDistanceUnits(value.Value).WithDistance(newDistance));
                        }
                        else if (SelectedDistanceUnits.Value == DistanceUnits.Native && value.Value == DistanceUnits.Percentage)
                        {
                            // For an arc length of 200, a distance of 50 becomes 25 percent.
                            double newDistance = ConvertNativeToPercentage(n.Position.Distance);
                            return n.WithPosition(n.Position.WithDistanceUnits(value.Value).WithDistance(newDistance));
                        }
                    }

                    return n.WithPosition(n.Position.WithDistanceUnits(value.Value));

                },
                c => new ChangeNotchDistanceUnitsReport(entity, c.OfType<Notch>()));
            }
        }
        
        public ReadOnlyCollection<ProcessToolItem> AvailableToolItems { get; }

        public ProcessToolItem SelectedToolItem
        {
            // Matched by reference to the consolidated tool, so mixed layers select no item.
            get => AvailableToolItems.FirstOrDefault(i => i.Tool.References(SelectedTool));
            set => SelectedTool = value?.Tool;
        }

        /// <summary>
        /// Null when there is no tool map or the layer is not mapped.
        /// </summary>
        private Tool GetToolFromLayer(Layer layer)
        {
            if (Editor.EditingSource.ToolMap is null)
            {
                return null;
            }

            if (!Editor.EditingSource.ToolMap.Keys.Contains(layer))
            {
                return null;
            }

            return Editor.EditingSource.ToolMap[layer];
        }

        public Tool SelectedTool
        {
            // Consolidated only when every selected notch shares the first notch's layer by
            // reference; the tool shown is the one mapped to that layer.
            get => GetConsolidated(n => GetToolFromLayer(n.Layer), (n1, n2) => n1.Layer.References(n2.Layer), null);
            set
            {
                if (value is null)
                {
                    return;
                }

                // The tool is turned back into its layer; a tool with no layer changes nothing.
                var layer = Editor.EditingSource.ToolMap.GetLayer(value);

                if (layer is null)
                {
                    return;
                }

                var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

                if (entity == null)
                {
                    return;
                }

                ChangeSelectedNotches(n => n.WithLayer(layer), c => new Features.Tools.ChangeNotchToolReport(entity, c.OfType<Notch>()));
            }
        }

        /// <summary>
        /// Ignored while the editor is busy. The new notch copies the creation tool's settings with
        /// its distance reset to 0. If its layer is not in the tool map, it takes the first layer
        /// whose tool cuts, and First throws when there is none. The notch is appended, so it gets
        /// the highest label number.
        /// </summary>
        private void AddNotch()
        {
            if (Editor.IsBusy)
            {
                return;
            }

            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

            if (entity == null)
            {
                return;
            }

            var settings = Editor.GetSettings<NotchCreationToolSettings>(true);
            var notch = settings.Notch.WithPosition(settings.Notch.Position.WithDistance(0));

            if (!Editor.EditingSource.ToolMap.ContainsKey(notch.Layer))
            {
                notch = notch.WithLayer(Editor.EditingSource.ToolMap.First(p => p.Value.ProcessType == ProcessType.Cut).Key);
            }

            var dynamicEntities = entity.DynamicEntities.Concat(new[] { notch }).ToList().AsReadOnly();
            var newEntity = entity.With(dynamicEntities: dynamicEntities);
            Editor.ReplaceEntity(entity, newEntity, new Features.Tools.AddNotchReport(entity, notch));
        }

        private RelayCommand _addNotchCommand;
        public RelayCommand AddNotchCommand => _addNotchCommand ?? (_addNotchCommand = new RelayCommand(AddNotch));

        private void RemoveAllNotches()
        {
            if (Editor.IsBusy)
            {
                return;
            }

            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

            if (entity == null)
            {
                return;
            }

            // Only notches are dropped; other dynamic entities keep their order.
            var dynamicEntities = entity.DynamicEntities.Where(e => !(e is Notch)).ToList();
            var newEntity = entity.With(dynamicEntities: dynamicEntities.AsReadOnly());

            Editor.ReplaceEntity(entity, newEntity, new RemoveNotchesReport(entity));
        }

        /// <summary>
        /// Gates the command on the current item list, which reflects the last entity given to the
        /// constructor or to Refresh.
        /// </summary>
        private bool CanRemoveAllNotches()
        {
            return NotchItems.Count > 0;
        }

        private RelayCommand _removeAllNotchesCommand;
        public RelayCommand RemoveAllNotchesCommand => _removeAllNotchesCommand ?? (_removeAllNotchesCommand = new RelayCommand(RemoveAllNotches, CanRemoveAllNotches));

        /// <summary>
        /// Returns 0 when the entity is no longer found.
        /// </summary>
        private double ConvertPercentageToNative(double value)
        {
            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

            if (entity == null)
            {
                return 0;
            }

            return value / 100 * entity.GetArcLength();
        }

        /// <summary>
        /// Returns 0 when the entity is no longer found. A zero arc length gives Infinity, or NaN
        /// for a zero distance.
        /// </summary>
        private double ConvertNativeToPercentage(double value)
        {
            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);

            if (entity == null)
            {
                return 0;
            }

            return value / entity.GetArcLength() * 100;
        }

        /// <summary>
        /// Shared by every preview request and cancelled only in Cleanup, never replaced, so after
        /// Cleanup every preview request is dropped.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
    }
}
