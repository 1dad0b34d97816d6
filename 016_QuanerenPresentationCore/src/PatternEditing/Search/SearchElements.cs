/*
 * Drives a search panel that selects pattern entities on the editing host by process tool (matched
 * through its layer), by entity type, by perimeter or internal grouping, or by the two default
 * alignment layers. The constructor subscribes to host selection changes, pattern-manager
 * completion, a selector setting and every checkbox item, and all of these lead into
 * RefreshEntities. That method rebuilds the shared candidate list and recomputes which tool and
 * type items are enabled. The select command, also reachable through the Return key, filters the
 * candidates with the current choices, clears the host selection and selects the matching
 * interactable visuals. The grouped-entity result is built in the constructor and rebuilt only
 * when the pattern manager completes, and it must exist before any refresh runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Graphs;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.PatternEditing.Tools.Selectors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Search
{
    [Obfuscation(Exclude = true)]
    public class SearchElements : ObservableObject
    {
        /// <summary>
        /// Maps each resource label to the entity types it covers, and each entry becomes one type
        /// checkbox; one label can cover several types, such as arcs together with circles. Labels
        /// must be distinct, because the collection initializer calls Add, which throws on a
        /// duplicate key.
        /// </summary>
        private static readonly Dictionary<string, Type[]> EntityTypeMap = new Dictionary<string, Type[]>
                                                                           {
                                                                               {
                                                                                   Resources.Point,
                                                                                   new[] { typeof(PointEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.Text,
                                                                                   new[] { typeof(TextEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.Line,
                                                                                   new[] { typeof(LineEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.ArcCircle,
                                                                                   new[] { typeof(ArcEntity), typeof(CircleEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.Bezier,
                                                                                   new[] {
                                                                                             typeof(BezierEntity), typeof(BezierGroupEntity)
                                                                                         }
                                                                               },
                                                                               {
                                                                                   Resources.Polyline,
                                                                                   new[] { typeof(PolyEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.Spline,
                                                                                   new[] { typeof(SplineEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.Rectangle,
                                                                                   new[] { typeof(RectangleEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.Ellipse,
                                                                                   new[] { typeof(EllipseEntity) }
                                                                               },
                                                                               {
                                                                                   Resources.Barcode,
                                                                                   new[] { typeof(BarcodeEntity) }
                                                                               }
                                                                           };

        private readonly IToolHost _host;
        /// <summary>
        /// Candidate list shared by the enablement methods and the tool/type filter;
        /// RefreshEntities clears and refills it, and leaves it empty while an alignment layer is
        /// checked.
        /// </summary>
        private readonly List<Entity> _entities = new List<Entity>();
        private readonly ReadOnlyCollection<ProcessToolItem> _processTools;
        private readonly ReadOnlyCollection<EntityTypeItem> _entityTypes;
        /// <summary>
        /// Holds perimeter, path and discrete groupings of the whole pattern; only
        /// PatternManager_Completed replaces it after construction.
        /// </summary>
        private EntityGroupResult _groupedEntities;
        /// <summary>
        /// Read by GetMutuality, which throws when this holds neither of the two operators it
        /// handles.
        /// </summary>
        private MutualityOperator _selectBasedOn;
        /// <summary>
        /// Both grouping flags start true, so at first every grouped entity is a candidate.
        /// </summary>
        private bool _internalEntities = true;
        private bool _perimeterEntities = true;
        private bool _useSelectedVisuals;
        private bool _useSelectedVisualsEnabled;
        private bool _primaryChecked;

        public SearchElements(IToolHost host)
        {
            // Checked first because every later constructor step dereferences the host.
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _host.SelectedChanged += Host_SelectedChanged;
            _host.PatternManager.Completed += PatternManager_Completed;
            // Order matters: the grouping and both item collections must exist before the
            // RefreshEntities call below reads them.
            _groupedEntities = BuildGroupedEntities();
            // ToList materialises the lazy Select once, so each tool item is created and
            // subscribed exactly once instead of again on every enumeration.
            _processTools = BuildProcessTools().ToList().AsReadOnly();
            _entityTypes = BuildEntityTypes().ToList().AsReadOnly();

            // Settings may be absent; then no subscription is made and GetEnabledOverride reports
            // false.
            var settings = _host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<SelectorSettings>();
            if (settings != null)
                settings.DisableUnsearchableEntityTypesChanged += Settings_DisableUnsearchableEntityTypesChanged;

            RefreshEntities();
        }

        private void Settings_DisableUnsearchableEntityTypesChanged(object sender, EventArgs e)
        {
            RefreshEntities();
        }

        /// <summary>
        /// True when the setting that disables unsearchable types is switched off, in which case
        /// the enablement methods keep items enabled whatever the candidates are.
        /// </summary>
        private bool GetEnabledOverride()
        {
            var settings = _host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<SelectorSettings>();
            return settings != null && !settings.DisableUnsearchableEntityTypes;
        }

        private void Host_SelectedChanged(object sender, EventArgs e)
        {
            // Searching within the selection needs more than one selected visual. When that no
            // longer holds, the backing field is cleared through Set rather than the property, so
            // only the single refresh below runs.
            UseSelectedVisualsEnabled = _host.Visuals.Selected.Count > 1;
            if (!UseSelectedVisualsEnabled)
                Set(() => UseSelectedVisuals, ref _useSelectedVisuals, false);

            RefreshEntities();
        }

        private EntityGroupResult BuildGroupedEntities()
        {
            // Groups every pattern entity with all perimeter options, no direction constraint and
            // all cycle groups; the numeric argument and null are passed unchanged.
            return _host.EditingSource.EditablePattern.Entities.GetGroupedEntities(PerimeterOptions.Everything,
                                                                                   DirectionConstraint.None,
                                                                                   CycleGroups.All,
                                                                                   0.011,
                                                                                   null);
        }

        private void PatternManager_Completed(object sender, EventArgs e)
        {
            _groupedEntities = BuildGroupedEntities();
            RefreshEntities();
            RaisePropertyChanged();
        }

        private void ProcessToolItem_IsCheckedChanged(object sender, EventArgs e)
        {
            RefreshEntities();
        }

        private ProcessToolItem MakeProcessToolItem(KeyValuePair<Layer, Tool> mapping)
        {
            // Each item keeps the layer as its key and shows the tool's name, so tool filtering
            // compares entity layers.
            var item = new ProcessToolItem(mapping.Key, mapping.Value.Name);
            item.IsCheckedChanged += ProcessToolItem_IsCheckedChanged;

            return item;
        }

        private IEnumerable<ProcessToolItem> BuildProcessTools()
        {
            return _host.EditingSource.ToolMap.Select(MakeProcessToolItem);
        }

        public ReadOnlyCollection<ProcessToolItem> ProcessTools => _processTools;

        private void EntityTypeItem_IsCheckedChanged(object sender, EventArgs e)
        {
            RefreshEntities();
        }

        private IEnumerable<EntityTypeItem> BuildEntityTypes()
        {
            foreach (var mapping in EntityTypeMap)
            {
                var item = new EntityTypeItem(mapping.Key, mapping.Value);
                item.IsCheckedChanged += EntityTypeItem_IsCheckedChanged;

                yield return item;
            }
        }

        public ReadOnlyCollection<EntityTypeItem> EntityTypes => _entityTypes;

        /// <summary>
        /// Yields perimeter entities, then entities from every path flattened in order, then
        /// discrete ones; with both flags false it yields nothing.
        /// </summary>
        private IEnumerable<Entity> GetFilteredEntitiesByGroups()
        {
            if (_perimeterEntities)
            {
                foreach (var entity in _groupedEntities.Perimeter)
                    yield return entity;
            }

            if (_internalEntities)
            {
                foreach (var entity in _groupedEntities.PathsResult.SelectMany(r => r))
                    yield return entity;

                foreach (var entity in _groupedEntities.DiscreteEntities)
                    yield return entity;
            }
        }

        /// <summary>
        /// With UseSelectedVisuals on, candidates are the entities of the selected interactable
        /// visuals, and the perimeter and internal flags are ignored.
        /// </summary>
        private IEnumerable<Entity> GetEntities()
        {
            if (UseSelectedVisuals)
            {
                foreach (var visual in _host.Visuals.SelectedInteractable)
                    yield return visual.Entity;
            }
            else
            {
                foreach (var entity in GetFilteredEntitiesByGroups())
                    yield return entity;
            }
        }

        /// <summary>
        /// A tool item is enabled when some candidate lies on its layer, or when the override is
        /// on.
        /// </summary>
        private void SetEnabledProcessTools()
        {
            var layers = _entities.Select(e => e.Layer).Distinct().ToList();
            var isOverride = GetEnabledOverride();
            foreach (var item in _processTools)
                item.IsEnabled = isOverride || layers.Contains(item.Layer);
        }

        /// <summary>
        /// Matching uses exact runtime types, so an entity whose type is a subclass of a listed
        /// type does not enable the item.
        /// </summary>
        private void SetEnabledEntityTypes()
        {
            var types = _entities.Select(e => e.GetType()).Distinct().ToList();
            var isOverride = GetEnabledOverride();
            foreach (var item in _entityTypes)
                item.IsEnabled = isOverride || item.Types.Any(types.Contains);
        }

        /// <summary>
        /// Narrows type items to those occurring on the layers of checked tools. Because it runs
        /// after SetEnabledEntityTypes it overwrites those results; for example, if the only
        /// checked tool's layer holds lines and arcs, only the Line and ArcCircle items stay
        /// enabled. It does nothing when no tool is checked or the override is on.
        /// </summary>
        private void SetEnabledEntityTypesFromProcessTools()
        {
            var items = _processTools.Where(i => i.IsChecked).ToList();
            if (items.Count == 0)
            {
                return;
            }

            if (GetEnabledOverride())
                return;

            // Pairs every checked tool with every candidate, so the cost grows with checked tools
            // times candidates.
            var types = items.SelectMany(item => _entities, (item, entity) => new {item, entity})
                             .Where(a => a.entity.Layer == a.item.Layer)
                             .Select(a => a.entity.GetType()).Distinct().ToList();

            foreach (var item in _entityTypes)
                item.IsEnabled = types.Any(item.Types.Contains);
        }

        /// <summary>
        /// Mirror of the method above: limits tool items to layers that hold at least one entity of
        /// a checked type, overwriting the earlier tool enablement.
        /// </summary>
        private void SetEnabledProcessToolsFromEntityTypes()
        {
            var items = _entityTypes.Where(i => i.IsChecked).ToList();
            if (items.Count == 0)
            {
                return;
            }

            if (GetEnabledOverride())
                return;

            var layers = items.SelectMany(item => _entities, (item, entity) => new {item, entity})
                              .Where(a => a.item.Types.Contains(a.entity.GetType()))
                              .Select(a => a.entity.Layer).Distinct().ToList();

            foreach (var item in _processTools)
                item.IsEnabled = layers.Contains(item.Layer);
        }

        /// <summary>
        /// Steps run in a fixed order: fill the candidates, set base enablement, then narrow by
        /// checked tools and then by checked types, each later step overwriting the earlier one.
        /// While an alignment layer is checked, all items are disabled and the list stays empty.
        /// </summary>
        private void RefreshEntities()
        {
            _entities.Clear();

            if (IsAlignmentChecked)
            {
                foreach (var item in _processTools)
                    item.IsEnabled = false;
                foreach (var item in _entityTypes)
                    item.IsEnabled = false;

                return;
            }

            _entities.AddRange(GetEntities());
            SetEnabledProcessTools();
            SetEnabledEntityTypes();
            SetEnabledEntityTypesFromProcessTools();
            SetEnabledProcessToolsFromEntityTypes();

            // Raised on every refresh because the value below depends on items' checked state,
            // which may have changed.
            RaisePropertyChanged(() => SelectBasedOnEnabled);
        }

        public MutualityOperator SelectBasedOn
        {
            get => _selectBasedOn;
            set => Set(() => SelectBasedOn, ref _selectBasedOn, value);
        }

        /// <summary>
        /// The operator choice matters only when both a tool and a type are checked, matching the
        /// combined branch of FilterEntitiesByToolAndType.
        /// </summary>
        public bool SelectBasedOnEnabled => _processTools.Any(i => i.IsChecked) &&
                                            _entityTypes.Any(i => i.IsChecked);

        public bool InternalEntities
        {
            get => _internalEntities;
            set
            {
                // The refresh runs even when Set finds the value unchanged.
                Set(() => InternalEntities, ref _internalEntities, value);
                RefreshEntities();
            }
        }

        public bool PerimeterEntities
        {
            get => _perimeterEntities;
            set
            {
                Set(() => PerimeterEntities, ref _perimeterEntities, value);
                RefreshEntities();
            }
        }

        public bool UseSelectedVisuals
        {
            get => _useSelectedVisuals;
            set
            {
                Set(() => UseSelectedVisuals, ref _useSelectedVisuals, value);
                RefreshEntities();
            }
        }

        public bool UseSelectedVisualsEnabled
        {
            get => _useSelectedVisualsEnabled;
            set => Set(() => UseSelectedVisualsEnabled, ref _useSelectedVisualsEnabled, value);
        }

        public bool PrimaryChecked
        {
            get => _primaryChecked;
            set
            {
                Set(() => PrimaryChecked, ref _primaryChecked, value);
                // IsAlignmentChecked has no setter, so its change is raised here by hand; the
                // refresh then disables all items.
                RaisePropertyChanged(() => IsAlignmentChecked);
                RefreshEntities();
            }
        }

        private bool _secondaryChecked;

        public bool SecondaryChecked
        {
            get => _secondaryChecked;
            set
            {
                Set(() => SecondaryChecked, ref _secondaryChecked, value);
                RaisePropertyChanged(() => IsAlignmentChecked);
                RefreshEntities();
            }
        }

        public bool IsAlignmentChecked => _primaryChecked || _secondaryChecked;

        /// <summary>
        /// Perimeter plus path entities only; discrete entities are left out, and the grouping
        /// flags are ignored.
        /// </summary>
        private IEnumerable<Entity> GetContinuousEntities()
        {
            return _groupedEntities.Perimeter.Concat(
                _groupedEntities.PathsResult.SelectMany(r => r));
        }

        /// <summary>
        /// Index 0 is taken as the primary default alignment layer and index 1 as the secondary
        /// one.
        /// </summary>
        public bool HasPrimaryLayer => GetContinuousEntities().HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(0));

        public bool HasSecondaryLayer => GetContinuousEntities().HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(1));

        /// <summary>
        /// Yields at most one entity per checked alignment layer, primary first; the lookup works
        /// on a list made once for both calls.
        /// </summary>
        private IEnumerable<Entity> FilterEntitiesByAlignments()
        {
            var entities = GetContinuousEntities().ToList();

            if (PrimaryChecked)
                yield return entities.GetAlignmentEntity(AlignmentLayer.DefaultAlignmentLayer(0));
            if (SecondaryChecked)
                yield return entities.GetAlignmentEntity(AlignmentLayer.DefaultAlignmentLayer(1));
        }

        /// <summary>
        /// Pairs each entity with the first visual that references it and keeps entities whose
        /// visual exists, is interactable and has the requested selection state; the check is lazy,
        /// so it reads selection when enumerated.
        /// </summary>
        private IEnumerable<Entity> GetEntitiesBySelectionState(IEnumerable<Entity> entities, bool state)
        {
            return entities.Select(entity => new
                                             {
                                                 entity,
                                                 visual = _host.Visuals.FirstOrDefault(v => v.Entity.References(entity))
                                             })
                           .Where(a => a.visual != null && a.visual.IsInteractable && a.visual.IsSelected == state)
                           .Select(a => a.entity);
        }

        /// <summary>
        /// AND needs every state true and OR needs any; for hasLayer true and hasType false, AND
        /// rejects the entity and OR keeps it.
        /// </summary>
        private bool GetMutuality(params bool[] states)
        {
            switch (_selectBasedOn)
            {
                case MutualityOperator.ToolAndEntityType:
                    return states.All(b => b);
                case MutualityOperator.ToolOrEntityType:
                    return states.Any(b => b);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IEnumerable<Entity> FilterEntitiesByToolAndType()
        {
            var isTool = _processTools.Any(i => i.IsChecked);
            var isType = _entityTypes.Any(i => i.IsChecked);

            // Both filters active: each candidate's layer match and type match are combined
            // through the chosen operator.
            if (isType && isTool)
            {
                return _entities.Select(entity => new
                                                  {
                                                      entity,
                                                      hasLayer = _processTools.Any(i => i.Layer == entity.Layer && i.IsChecked)
                                                  })
                                .Select(a => new
                                             {
                                                 a,
                                                 hasType = _entityTypes.Any(i => i.Types.Contains(a.entity.GetType()) && i.IsChecked)
                                             })
                                .Where(a => GetMutuality(a.a.hasLayer, a.hasType))
                                .Select(a => a.a.entity);
            }

            // Only tools checked: keep candidates on any checked tool's layer, whatever the
            // operator.
            if (isTool)
            {
                return _entities.Select(entity => new
                                                  {
                                                      entity,
                                                      hasLayer = _processTools.Any(i => i.Layer == entity.Layer && i.IsChecked)
                                                  })
                                .Where(a => a.hasLayer)
                                .Select(a => a.entity);
            }

            // Only types checked: keep candidates whose exact type belongs to any checked type
            // item.
            if (isType)
            {
                return _entities.Select(entity => new
                                                  {
                                                      entity,
                                                      hasType = _entityTypes.Any(i => i.Types.Contains(entity.GetType()) && i.IsChecked)
                                                  })
                                .Where(a => a.hasType)
                                .Select(a => a.entity);
            }

            // Nothing checked: this branch reads the grouping directly instead of the candidate
            // list. With UseSelectedVisuals on, it keeps only the grouped entities whose visuals
            // are already selected.
            return !UseSelectedVisuals ? GetFilteredEntitiesByGroups() : GetEntitiesBySelectionState(GetFilteredEntitiesByGroups(), true);
        }

        /// <summary>
        /// Alignment choices take precedence over every tool, type and grouping filter.
        /// </summary>
        private IEnumerable<Entity> FilterEntities()
        {
            if (!IsAlignmentChecked)
                return FilterEntitiesByToolAndType();

            return FilterEntitiesByAlignments();
        }

        private void Select()
        {
            // Repeats the guard because the Return-key path calls this method directly, without
            // the command's CanExecute check.
            if (!CanSelect())
                return;

            // Materialised before DeselectAll, because the selection-state filter is lazy and
            // would otherwise run after the selection was cleared. An empty result returns early
            // and leaves the current selection untouched.
            var entities = FilterEntities().ToList();
            if (entities.Count == 0)
                return;

            _host.DeselectAll();
            foreach (var entity in entities)
            {
                // Only interactable visuals are searched; entities with none are skipped silently.
                var visual = _host.Visuals.Interactable.FirstOrDefault(v => v.Entity.References(entity));
                if (visual != null)
                    visual.IsSelected = true;
            }

            // The host is notified once after the whole batch rather than per visual.
            _host.OnSelectedChanged();
        }

        /// <summary>
        /// Blocks only when both grouping flags are off and no tool or type is checked; a checked
        /// alignment layer always allows selecting.
        /// </summary>
        private bool CanSelect()
        {
            if (IsAlignmentChecked)
                return true;

            if (!(_internalEntities || _perimeterEntities))
            {
                if (!_processTools.Any(i => i.IsChecked) &&
                    !_entityTypes.Any(i => i.IsChecked))
                    return false;
            }

            return true;
        }

        private RelayCommand _selectCommand;

        /// <summary>
        /// Created on first access, with CanSelect as its CanExecute.
        /// </summary>
        public RelayCommand SelectCommand => _selectCommand ?? (_selectCommand = new RelayCommand(Select, CanSelect));

        private RelayCommand<KeyEventArgs> _keyDownCommand;

        private void KeyDown(KeyEventArgs e)
        {
            // Other keys return without setting Handled, so they continue to other handlers.
            if (e.Key != Key.Return)
                return;

            // Handled is set only after the attempt, even when Select returned early.
            Select();
            e.Handled = true;
        }

        public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ?? (_keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown));

        private RelayCommand _resetAllProcessToolsCommand;

        public RelayCommand ResetAllProcessToolsCommand => _resetAllProcessToolsCommand ?? (_resetAllProcessToolsCommand = new RelayCommand(ResetAllProcessTools));

        /// <summary>
        /// Unchecks every tool item in turn; each item keeps its IsCheckedChanged subscription from
        /// MakeProcessToolItem.
        /// </summary>
        private void ResetAllProcessTools()
        {
            foreach (var item in _processTools)
                item.IsChecked = false;
        }

        private RelayCommand _resetAllElementTypesCommand;

        public RelayCommand ResetAllElementTypesCommand => _resetAllElementTypesCommand ?? (_resetAllElementTypesCommand = new RelayCommand(ResetAllElementTypes));

        /// <summary>
        /// Unchecks every type item in turn; each item keeps its IsCheckedChanged subscription from
        /// BuildEntityTypes.
        /// </summary>
        private void ResetAllElementTypes()
        {
            foreach (var item in _entityTypes)
                item.IsChecked = false;
        }
    }
}
