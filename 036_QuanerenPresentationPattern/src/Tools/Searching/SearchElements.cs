/*
 * Drives a search-and-select panel for a pattern editor. It builds a candidate list of entities
 * and lets the user narrow it by plotting tool (layer), entity type, notches, anchors, fiducials
 * or alignment layers, then selects the matches in the editor. The constructor subscribes to
 * editor selection and change events and to a settings flag, and builds the tool and type checkbox
 * items, each of which calls RefreshEntities when toggled. RefreshEntities rebuilds the cached
 * candidates and recomputes which checkboxes stay enabled, so only options that match something
 * remain available. Select, reached through SelectCommand or the Return key, runs the filters and
 * passes the result with an undo report to the editor. Cleanup detaches the editor and settings
 * handlers that the constructor attached.
 */
namespace Quaneren.Presentation.Pattern.Tools.Searching
{
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

[Obfuscation(Exclude = true)]
public class SearchElements : ObservableObject, IEditingHeaderTool, IContextWithBindImage
{
    /// <summary>
    /// Fetched once from the editor; its DisableUnsearchableEntityTypes flag decides whether
    /// checkboxes are narrowed to options that match candidates.
    /// </summary>
    readonly SelectorToolSettings _settings;
    SelectionOperator _selectionOperator;
    bool _useSelectedEntities;
    bool _selectWithNotches;
    bool _selectWithAnchors;
    bool _primaryChecked;
    bool _secondaryChecked;
    bool _selectAllWithFiducials;
    RelayCommand _selectCommand;
    RelayCommand<KeyEventArgs> _keyDownCommand;
    RelayCommand _resetAllProcessToolsCommand;
    RelayCommand _resetAllElementTypesCommand;

    /// <summary>
    /// Candidate cache, refilled only by RefreshEntities; the enable computations and the tool/type
    /// filter read it, so it reflects the state at the last refresh.
    /// </summary>
    readonly List<Entity> _entities = new List<Entity>();

    /// <summary>
    /// Both group sources start included, so the first candidate set covers perimeter and internal
    /// entities.
    /// </summary>
    bool _internalEntities = true;
    bool _perimeterEntities = true;
    bool _selectWithNotchesEnabled = true;
    bool _selectWithAnchorsEnabled = true;

    /// <summary>
    /// Maps a display label to the runtime types it matches; matching uses the exact GetType
    /// result, so Text covers both text and font entities and Bezier covers single and grouped
    /// curves.
    /// </summary>
    static readonly Dictionary<string, Type[]> EntityTypeMap = new Dictionary<string, Type[]>
    {
        { Resources.Point, new[] { typeof(PointEntity) } },
        { Resources.Text, new[] { typeof(TextEntity), typeof(FontEntity) } },
        { Resources.Line, new[] { typeof(LineEntity) } },
        { Resources.Arc, new[] { typeof(ArcEntity) } },
        { Resources.Circle, new[] { typeof(CircleEntity) } },
        { Resources.Bezier, new[] { typeof(BezierEntity), typeof(BezierGroupEntity) } },
        { Resources.Polyline, new[] { typeof(PolyEntity) } },
        { Resources.Spline, new[] { typeof(SplineEntity) } },
        { Resources.Rectangle, new[] { typeof(RectangleEntity) } },
        { Resources.Ellipse, new[] { typeof(EllipseEntity) } },
        { Resources.Barcode, new[] { typeof(BarcodeEntity) } },
    };

    public SearchElements(IEditor editor)
    {
        // Editor must be assigned first because every later step casts it to IPatternEditor.
        Editor = editor ?? throw new ArgumentNullException(nameof(editor));
        ((IPatternEditor)Editor).SelectedEntitiesChanged += Editor_SelectedEntitiesChanged;
        ((IPatternEditor)Editor).ChangesCompleted += Editor_ChangesCompleted;
        _settings = ((IPatternEditor)Editor).GetSettings<SelectorToolSettings>(true);
        _settings.DisableUnsearchableEntityTypesChanged += Settings_DisableUnsearchableEntityTypesChanged;
        // ToList materialises the items once, so each item has exactly one handler attached;
        // GetEntityTypeItems yields lazily and would otherwise build fresh items on every
        // enumeration.
        PlottingToolItems = GetPlottingToolItems().ToList().AsReadOnly();
        EntityTypeItems = GetEntityTypeItems().ToList().AsReadOnly();
        // Runs after both item collections exist, since the refresh enumerates them to set their
        // enabled state.
        RefreshEntities();
    }

    /// <summary>
    /// Unhooks the three handlers added in the constructor so the editor and settings stop calling
    /// into this instance.
    /// </summary>
    public override void Cleanup()
    {
        ((IPatternEditor)Editor).SelectedEntitiesChanged -= Editor_SelectedEntitiesChanged;
        ((IPatternEditor)Editor).ChangesCompleted -= Editor_ChangesCompleted;
        _settings.DisableUnsearchableEntityTypesChanged -= Settings_DisableUnsearchableEntityTypesChanged;
        base.Cleanup();
    }

    public IEditor Editor { get; }

    #region IHasImage

    public string ImageName => "Search";

    public int ImageWidth => 32;

    public int ImageHeight => 32;

    #endregion IHasImage

    #region IEditingHeaderTool

    public string Name => Resources.SearchElements;

    /// <summary>
    /// The tool shows no plotting-tool picker in the header, hence null and a collapsed picker.
    /// </summary>
    public ReadOnlyCollection<Tool> AvailablePlottingTools => null;

    public Tool SelectedPlottingTool { get; set; }

    public Visibility PlottingToolVisibility => Visibility.Collapsed;

    #endregion IEditingHeaderTool

    /// <summary>
    /// Switching the narrowing setting changes which checkboxes may be enabled, so the enabled
    /// state is recomputed.
    /// </summary>
    void Settings_DisableUnsearchableEntityTypesChanged(object sender, EventArgs e)
    {
        RefreshEntities();
    }

    /// <summary>
    /// When true, every tool and type checkbox stays enabled, and the two cross-narrowing steps
    /// return early.
    /// </summary>
    bool GetEnabledOverride()
    {
        return !_settings.DisableUnsearchableEntityTypes;
    }

    /// <summary>
    /// UseSelectedEntitiesEnabled is re-evaluated first; if the selection dropped to one entity or
    /// fewer, the flag is cleared through Set on the field instead of the setter, so
    /// RefreshEntities runs only once at the end.
    /// </summary>
    void Editor_SelectedEntitiesChanged(object sender, EventArgs e)
    {
        RaisePropertyChanged(() => UseSelectedEntitiesEnabled);
        if (!UseSelectedEntitiesEnabled)
            Set(() => UseSelectedEntities, ref _useSelectedEntities, false);
        RefreshEntities();
    }

    void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
    {
        RefreshEntities();
        RaisePropertyChanged();
    }

    #region Tools

    void PlottingToolItem_IsCheckedChanged(object sender, EventArgs e)
    {
        RefreshEntities();
    }

    /// <summary>
    /// Each item carries the layer the editing source's tool map assigns to the tool, which is what
    /// entities are matched against.
    /// </summary>
    PlottingToolItem MakePlottingToolItem(Tool tool)
    {
        var item = new PlottingToolItem(((IPatternEditor)Editor).EditingSource.ToolMap.GetLayer(tool), tool.Name);
        item.IsCheckedChanged += PlottingToolItem_IsCheckedChanged;
        return item;
    }

    IEnumerable<PlottingToolItem> GetPlottingToolItems()
    {
        return ((IPatternEditor)Editor).EditingSource.ToolCollection.Select(MakePlottingToolItem);
    }

    public ReadOnlyCollection<PlottingToolItem> PlottingToolItems { get; }

    #endregion Tools

    #region Entity Types

    void EntityTypeItem_IsCheckedChanged(object sender, EventArgs e)
    {
        RefreshEntities();
    }

    IEnumerable<EntityTypeItem> GetEntityTypeItems()
    {
        foreach (var pair in EntityTypeMap)
        {
            var item = new EntityTypeItem(pair.Key, pair.Value);
            item.IsCheckedChanged += EntityTypeItem_IsCheckedChanged;
            yield return item;
        }
    }

    public ReadOnlyCollection<EntityTypeItem> EntityTypeItems { get; }

    #endregion Entity Types

    /// <summary>
    /// Nothing is yielded without a group result. Perimeter entities come only when
    /// _perimeterEntities is set; flattened path entities plus discrete entities come only when
    /// _internalEntities is set, so with both flags off the result is empty.
    /// </summary>
    IEnumerable<Entity> GetFilteredEntitiesByGroups()
    {
        if (((IPatternEditor)Editor).EntityGroupResult == null)
            yield break;

        if (_perimeterEntities)
            foreach (var entity in ((IPatternEditor)Editor).EntityGroupResult.Perimeter)
                yield return entity;
        if (_internalEntities)
        {
            foreach (var entity in ((IPatternEditor)Editor).EntityGroupResult.PathsResult.SelectMany(r => r))
                yield return entity;
            foreach (var entity in ((IPatternEditor)Editor).EntityGroupResult.DiscreteEntities)
                yield return entity;
        }
    }

    /// <summary>
    /// With UseSelectedEntities on, the candidates are the current interactive selection, and the
    /// perimeter/internal flags do not apply.
    /// </summary>
    IEnumerable<Entity> GetEntities()
    {
        return !UseSelectedEntities ? GetFilteredEntitiesByGroups() : Editor.EntityVisuals.SelectedInteractive;
    }

    /// <summary>
    /// Baseline: a tool is enabled when any candidate lies on its layer. For example, candidates on
    /// layers A and B enable tools on A and B and disable a tool on C.
    /// </summary>
    void SetEnabledProcessTools()
    {
        var distinctLayers = _entities.Select(e => e.Layer).Distinct().ToList();
        foreach (var toolItem in PlottingToolItems)
            toolItem.IsEnabled = GetEnabledOverride() || distinctLayers.Contains(toolItem.Layer);
    }

    /// <summary>
    /// Baseline: a type item is enabled when any of its mapped types occurs among the candidates.
    /// </summary>
    void SetEnabledEntityTypes()
    {
        var distinctTypes = _entities.Select(e => e.GetType()).Distinct().ToList();
        foreach (var typeItem in EntityTypeItems)
            typeItem.IsEnabled = GetEnabledOverride() || typeItem.Types.Any(distinctTypes.Contains);
    }

    /// <summary>
    /// Overwrites the baseline type state: only types found on the layers of checked tools stay
    /// enabled. For example, a checked tool whose layer holds only lines and arcs leaves just Line
    /// and Arc enabled. This is skipped when no tool is checked or narrowing is off.
    /// </summary>
    void SetEnabledEntityTypesFromProcessTools()
    {
        var checkedItems = PlottingToolItems.Where(i => i.IsChecked).ToList();
        if (checkedItems.Count == 0 || GetEnabledOverride())
            return;

        var innerTypes = checkedItems
            .SelectMany(item => _entities, (item, entity) => new { item, entity })
            .Where(a => a.entity.Layer == a.item.Layer)
            .Select(a => a.entity.GetType())
            .Distinct()
            .ToList();

        foreach (var typeItem in EntityTypeItems)
            typeItem.IsEnabled = innerTypes.Any(typeItem.Types.Contains);
    }

    /// <summary>
    /// Mirror of the previous step: only tools whose layer holds an entity of a checked type stay
    /// enabled, overwriting the baseline tool state.
    /// </summary>
    void SetEnabledProcessToolsFromEntityTypes()
    {
        var checkedItems = EntityTypeItems.Where(i => i.IsChecked).ToList();
        if (checkedItems.Count == 0 || GetEnabledOverride())
            return;

        var layers = checkedItems
            .SelectMany(item => _entities, (item, entity) => new { item, entity })
            .Where(a => a.item.Types.Contains(a.entity.GetType()))
            .Select(a => a.entity.Layer)
            .Distinct()
            .ToList();

        foreach (var toolItem in PlottingToolItems)
            toolItem.IsEnabled = layers.Contains(toolItem.Layer);
    }

    /// <summary>
    /// Order matters: clear the cache, drop alignment checks whose layer no longer exists (by
    /// writing the fields, avoiding the setters' own refresh), notify, then either enter alignment
    /// mode or rebuild candidates and enabled states.
    /// </summary>
    void RefreshEntities()
    {
        _entities.Clear();

        if (!HasPrimaryLayer)
            _primaryChecked = false;
        if (!HasSecondaryLayer)
            _secondaryChecked = false;

        RaisePropertyChanged(() => PrimaryChecked);
        RaisePropertyChanged(() => SecondaryChecked);
        RaisePropertyChanged(() => IsAlignmentChecked);

        // The SelectAllWithFiducials setter does not refresh, so assigning it here cannot recurse.
        if (!HasFiducials)
            SelectAllWithFiducials = false;

        // Alignment mode disables every tool and type checkbox and leaves _entities empty;
        // alignment selection does not read the cache.
        if (IsAlignmentChecked)
        {
            foreach (var toolItem in PlottingToolItems)
                toolItem.IsEnabled = false;
            foreach (var typeItem in EntityTypeItems)
                typeItem.IsEnabled = false;
            return;
        }

        _entities.AddRange(GetEntities());

        SetEnabledProcessTools();
        SetEnabledEntityTypes();

        // These run after the baseline so they override it; types are narrowed by checked tools
        // first, then tools by checked types.
        SetEnabledEntityTypesFromProcessTools();
        SetEnabledProcessToolsFromEntityTypes();

        // Run last so the notch and anchor availability reflects the final candidate set and
        // checkbox states.
        SetNotchesEnabledFromEntityTypesAndProcessTools();
        SetAnchorsEnabledFromEntityTypesAndProcessTools();

        RaisePropertyChanged(() => SelectionOperatorEnabled);
    }

    public SelectionOperator SelectionOperator
    {
        get => _selectionOperator;
        set => Set(() => SelectionOperator, ref _selectionOperator, value);
    }

    /// <summary>
    /// The operator only matters when at least one tool and one type are checked, which is the only
    /// branch of FilterEntitiesByToolAndType that consults it.
    /// </summary>
    public bool SelectionOperatorEnabled
    {
        get =>
            PlottingToolItems.Any(i => i.IsChecked) &&
            EntityTypeItems.Any(i => i.IsChecked);
    }

    public bool InternalEntities
    {
        get => _internalEntities;
        set
        {
            // The setter refreshes even when the value is unchanged, because candidates depend on
            // this flag.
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

    public bool UseSelectedEntities
    {
        get => _useSelectedEntities;
        set
        {
            Set(() => UseSelectedEntities, ref _useSelectedEntities, value);
            RefreshEntities();
        }
    }

    /// <summary>
    /// Requires more than one selected interactive entity; with a single selection the option is
    /// unavailable.
    /// </summary>
    public bool UseSelectedEntitiesEnabled => Editor.EntityVisuals.SelectedInteractive.Count() > 1;

    public bool SelectWithNotches
    {
        get => _selectWithNotches;
        set
        {
            Set(() => SelectWithNotches, ref _selectWithNotches, value);
            RefreshEntities();
        }
    }

    public bool SelectWithNotchesEnabled
    {
        get => _selectWithNotchesEnabled;
        // Disabling also clears SelectWithNotches through its field, so a notch filter cannot stay
        // active while its checkbox is disabled.
        set
        {
            Set(() => SelectWithNotchesEnabled, ref _selectWithNotchesEnabled, value);
            if (!value)
                Set(() => SelectWithNotches, ref _selectWithNotches, false);
        }
    }

    /// <summary>
    /// With nothing checked, the option is enabled when any candidate has notches. Otherwise, only
    /// candidates on a checked tool's layer (if any tool is checked) and of a checked type (if any
    /// type is checked) count.
    /// </summary>
    void SetNotchesEnabledFromEntityTypesAndProcessTools()
    {
        var checkedTypeItems = EntityTypeItems.Where(i => i.IsChecked).ToList();
        var checkedToolItems = PlottingToolItems.Where(i => i.IsChecked).ToList();
        if (checkedTypeItems.Count == 0 && checkedToolItems.Count == 0)
        {
            SelectWithNotchesEnabled = _entities.Any(e => e.HasNotches());
            return;
        }

        SelectWithNotchesEnabled = _entities
            .Where(entity => checkedToolItems.Count == 0 || checkedToolItems.Any(i => i.Layer == entity.Layer))
            .Where(entity => checkedTypeItems.Count == 0 ||
                             checkedTypeItems.Any(i => i.Types.Contains(entity.GetType())))
            .Where(entity => entity.HasNotches())
            .Distinct()
            .Any();
    }

    public bool SelectWithAnchors
    {
        get => _selectWithAnchors;
        set
        {
            Set(() => SelectWithAnchors, ref _selectWithAnchors, value);
            RefreshEntities();
        }
    }

    public bool SelectWithAnchorsEnabled
    {
        get => _selectWithAnchorsEnabled;
        // Disabling clears SelectWithAnchors the same way the notch option is cleared.
        set
        {
            Set(() => SelectWithAnchorsEnabled, ref _selectWithAnchorsEnabled, value);
            if (!value)
                Set(() => SelectWithAnchors, ref _selectWithAnchors, false);
        }
    }

    /// <summary>
    /// Same rule as the notch computation, applied to anchors.
    /// </summary>
    void SetAnchorsEnabledFromEntityTypesAndProcessTools()
    {
        var checkedTypeItems = EntityTypeItems.Where(i => i.IsChecked).ToList();
        var checkedToolItems = PlottingToolItems.Where(i => i.IsChecked).ToList();
        if (checkedTypeItems.Count == 0 && checkedToolItems.Count == 0)
        {
            SelectWithAnchorsEnabled = _entities.Any(e => e.HasAnchors());
            return;
        }

        SelectWithAnchorsEnabled = _entities
            .Where(entity => checkedToolItems.Count == 0 || checkedToolItems.Any(i => i.Layer == entity.Layer))
            .Where(entity => checkedTypeItems.Count == 0 ||
                             checkedTypeItems.Any(i => i.Types.Contains(entity.GetType())))
            .Where(entity => entity.HasAnchors())
            .Distinct()
            .Any();
    }

    public bool PrimaryChecked
    {
        get => _primaryChecked;
        // Toggling either alignment check flips IsAlignmentChecked, and the refresh then switches
        // the whole tool into or out of alignment mode.
        set
        {
            Set(() => PrimaryChecked, ref _primaryChecked, value);
            RaisePropertyChanged(() => IsAlignmentChecked);
            RefreshEntities();
        }
    }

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

    public bool SelectAllWithFiducials
    {
        get => _selectAllWithFiducials;
        set => Set(() => SelectAllWithFiducials, ref _selectAllWithFiducials, value);
    }

    /// <summary>
    /// Only perimeter and path entities are examined, so a fiducial that exists only among discrete
    /// entities does not count; without a group result this is false.
    /// </summary>
    public bool HasFiducials => GetContinuousEntities()?.Any(FiducialLayer.HasFiducialLayer) == true;

    /// <summary>
    /// Perimeter plus flattened path entities, excluding discrete entities; an empty list when
    /// there is no group result.
    /// </summary>
    IEnumerable<Entity> GetContinuousEntities()
    {
        return ((IPatternEditor)Editor).EntityGroupResult == null
            ? new List<Entity>()
            : ((IPatternEditor)Editor).EntityGroupResult.Perimeter
                .Concat(((IPatternEditor)Editor).EntityGroupResult.PathsResult.SelectMany(r => r));
    }

    /// <summary>
    /// Alignment layer index 0 is treated as primary and index 1 as secondary.
    /// </summary>
    public bool HasPrimaryLayer => GetContinuousEntities().HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(0));

    public bool HasSecondaryLayer => GetContinuousEntities().HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(1));

    /// <summary>
    /// Yields at most two entities, the alignment entity for each checked layer, and ignores every
    /// tool, type, notch and anchor filter.
    /// </summary>
    IEnumerable<Entity> FilterEntitiesByAlignments()
    {
        var entities = GetContinuousEntities()?.ToList();
        if (entities == null)
            yield break;

        if (PrimaryChecked)
        {
            var primary = entities.GetAlignmentEntity(AlignmentLayer.DefaultAlignmentLayer(0));
            if (primary != null)
                yield return primary;
        }

        if (SecondaryChecked)
        {
            var secondary = entities.GetAlignmentEntity(AlignmentLayer.DefaultAlignmentLayer(1));
            if (secondary != null)
                yield return secondary;
        }
    }

    /// <summary>
    /// Keeps only entities that are also in the current interactive selection.
    /// </summary>
    IEnumerable<Entity> GetEntitiesSelected(IEnumerable<Entity> entities)
    {
        return entities.Where(e => Editor.EntityVisuals.SelectedInteractive.Contains(e));
    }

    /// <summary>
    /// AND needs every state true, OR needs any. For example, with hasLayer true and hasType false,
    /// AND excludes the entity and OR includes it. Any other operator value throws.
    /// </summary>
    bool GetSelectionOperator(params bool[] states)
    {
        switch (_selectionOperator)
        {
            case SelectionOperator.ToolAndEntityType: return states.All(b => b);
            case SelectionOperator.ToolOrEntityType: return states.Any(b => b);
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Picks one of four sources depending on which checkbox groups are active, then ANDs the
    /// notch, anchor and fiducial filters on top.
    /// </summary>
    IEnumerable<Entity> FilterEntitiesByToolAndType()
    {
        var toolActive = PlottingToolItems.Any(i => i.IsChecked);
        var entityTypeActive = EntityTypeItems.Any(i => i.IsChecked);

        IEnumerable<Entity> entities;
        if (entityTypeActive && toolActive)
        {
            entities = _entities
                .Select(entity => new
                {
                    entity,
                    hasLayer = PlottingToolItems.Any(i => i.Layer == entity.Layer && i.IsChecked)
                })
                .Select(a => new
                {
                    a.entity,
                    a.hasLayer,
                    hasType = EntityTypeItems.Any(i => i.Types.Contains(a.entity.GetType()) && i.IsChecked)
                })
                .Where(a => GetSelectionOperator(a.hasLayer, a.hasType))
                .Select(a => a.entity);
        }
        else if (toolActive)
        {
            entities = _entities
                .Select(entity => new
                {
                    entity,
                    hasLayer = PlottingToolItems.Any(i => i.Layer == entity.Layer && i.IsChecked)
                })
                .Where(a => a.hasLayer)
                .Select(a => a.entity);
        }
        else if (entityTypeActive)
        {
            entities = _entities
                .Select(entity => new
                {
                    entity,
                    hasType = EntityTypeItems.Any(i => i.Types.Contains(entity.GetType()) && i.IsChecked)
                })
                .Where(a => a.hasType)
                .Select(a => a.entity);
        }
        else
        {
            // With nothing checked, candidates are rebuilt from the group flags instead of the
            // cache. When UseSelectedEntities is on, they are intersected with the selection, so
            // both the group flags and the selection apply.
            entities = _useSelectedEntities
                ? GetEntitiesSelected(GetFilteredEntitiesByGroups())
                : GetFilteredEntitiesByGroups();
        }

        // The filters are chained lazily and evaluated only when Select calls ToList.
        if (_selectWithNotches)
            entities = entities.Where(e => e.HasNotches());
        if (_selectWithAnchors)
            entities = entities.Where(e => e.HasAnchors());

        if (_selectAllWithFiducials)
            entities = entities.Where(FiducialLayer.HasFiducialLayer);

        return entities;
    }

    IEnumerable<Entity> FilterEntities()
    {
        return !IsAlignmentChecked ? FilterEntitiesByToolAndType() : FilterEntitiesByAlignments();
    }

    /// <summary>
    /// Does nothing when selection is not allowed or nothing matches, so no empty undo step is
    /// recorded. Otherwise it selects with an undo report, shows the Properties panel, refreshes it
    /// and returns focus to the view if one exists.
    /// </summary>
    void Select()
    {
        if (!CanSelect())
            return;
        var entities = FilterEntities().ToList();
        if (entities.Count == 0)
            return;

        var report = new SelectEntitiesReport(Properties.Resources.SelectElementBySearchUndoTitle,
            Properties.Resources.SelectElementsBySearchUndoTitle, Properties.Resources.SelectElementsBySearchUndoDescription, entities);
        ((IPatternEditor)Editor).SelectEntities(entities, report);
        ((IPanelContentHost)Editor).ActivatePanelContent(PanelContentType.Properties);
        ((IPatternEditor)Editor).RefreshPanelContent();
        ((IPatternEditor)Editor).View?.Focus();
    }

    /// <summary>
    /// Always allowed in alignment mode or when either group flag is on; otherwise a tool or type
    /// must be checked.
    /// </summary>
    bool CanSelect()
    {
        if (IsAlignmentChecked || _internalEntities || _perimeterEntities)
            return true;

        return PlottingToolItems.Any(i => i.IsChecked) || EntityTypeItems.Any(i => i.IsChecked);
    }

    public RelayCommand SelectCommand =>
        _selectCommand ?? (_selectCommand = new RelayCommand(Select, CanSelect));

    /// <summary>
    /// Only Return triggers a search; the event is marked handled so the key is not processed
    /// further.
    /// </summary>
    void KeyDown(KeyEventArgs e)
    {
        if (e.Key != Key.Return)
            return;
        Select();
        e.Handled = true;
    }

    public RelayCommand<KeyEventArgs> KeyDownCommand =>
        _keyDownCommand ?? (_keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown));

    public RelayCommand ResetAllProcessToolsCommand =>
        _resetAllProcessToolsCommand ?? (_resetAllProcessToolsCommand = new RelayCommand(ResetAllProcessTools));

    /// <summary>
    /// Clears every plotting-tool checkbox.
    /// </summary>
    void ResetAllProcessTools()
    {
        foreach (var item in PlottingToolItems)
            item.IsChecked = false;
    }

    public RelayCommand ResetAllElementTypesCommand =>
        _resetAllElementTypesCommand ?? (_resetAllElementTypesCommand = new RelayCommand(ResetAllElementTypes));

    /// <summary>
    /// Clears every entity-type checkbox.
    /// </summary>
    void ResetAllElementTypes()
    {
        foreach (var item in EntityTypeItems)
            item.IsChecked = false;
    }

    public event EventHandler FocusRequested;

    /// <summary>
    /// Raises FocusRequested so a listener can move keyboard focus into the panel.
    /// </summary>
    public void Focus()
    {
        FocusRequested?.Invoke(this, EventArgs.Empty);
    }
}
}
