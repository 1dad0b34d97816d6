/*
 * Backs an anchor editing panel for one continuous pattern entity, exposing anchor type, tool,
 * sizes, distances and count as bindable properties. The constructor and Refresh take the entity's
 * first Anchor among its dynamic entities, falling back to the last anchor built by any instance
 * and then to one built from tool settings, and copy its values into backing fields. Each setter
 * that changes a value builds a new anchor with With, swaps it into a fresh copy of the latest
 * entity, and hands that copy to the editor together with an undo report. Changes go through
 * replacement entities rather than mutating Entity, so Entity and Anchor stay as they were until
 * Refresh is given the new entity.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Tools.Creating;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Quaneren.Presentation.Pattern.Elements.Shared; 

[Obfuscation(Exclude=true)]
public class AnchorProperties : ObservableObject, IContentFocusable
{
   /// <summary>
   /// Gets an anchor that was used before creating anchor entity.
   /// </summary>
   private static Anchor? _lastAnchor;
   
   /// <summary>
   /// Fetched lazily from the pattern editor settings and then cached for the life of this
   /// instance.
   /// </summary>
   private AnchorCreationToolSettings? _settings;

   private bool _isAnchorEnabled;
   private ReadOnlyCollection<Presentation.Pattern.Elements.Shared.AnchorEntityTypeItem>? _anchorEntityTypesItems;
   private ICollectionView? _availableTools;

   /// <summary>
   /// These fields hold the raw values typed by the user; the anchor built from them may be
   /// clamped, e.g. a Length of 0.01 stays 0.01 here while the anchor gets 0.0195.
   /// </summary>
   private double _length;
   private double _radius;
   private double _distanceFromStart;
   private double _distanceFromEnd;
   private int _count;

   private RelayCommand? _convertToElements;
   
   public AnchorProperties(IPatternEditor editor, Entity entity)
   {
      // The editor is checked before subscribing, so a null editor throws ArgumentNullException
      // instead of a NullReferenceException.
      Editor = editor ?? throw new ArgumentNullException(nameof(editor));
      editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
      // Any entity that is not a ContinuousEntity, not only null, ends in ArgumentNullException.
      Entity = entity as ContinuousEntity ?? throw new ArgumentNullException(nameof(entity));

      Anchor = Entity.DynamicEntities.FirstOrDefault(d => d is Anchor) as Anchor ?? _lastAnchor ?? BuildAnchorFromSettings();

      // Enabled reflects only whether the entity itself carries an anchor; a fallback anchor from
      // _lastAnchor or the settings still leaves this false.
      _isAnchorEnabled = Entity.DynamicEntities.Any(e => e is Anchor);
      
      // Fields are written directly here, so no change notifications are raised during
      // construction.
      _length = Anchor.Length;
      _radius = Anchor.Radius;
      _distanceFromStart = Anchor.DistanceFromStart;
      _distanceFromEnd = Anchor.DistanceFromEnd;
      _count = Anchor.Count;
   }

   /// <summary>
   /// Raises a change notification when length units change so bound views can re-read their
   /// displayed values.
   /// </summary>
   private void SettingsSource_LengthUnitsChanged(object sender, EventArgs eventArgs)
      => RaisePropertyChanged();

   /// <summary>
   /// Detaches from the settings event that the constructor subscribed to; without this the
   /// settings source keeps the instance alive.
   /// </summary>
   public override void Cleanup()
   {
      Editor.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
      base.Cleanup();
   }

   public IPatternEditor Editor
   {
      get;
   }

   public IPresentationSettingsSource SettingsSource => Editor.EditingSource.SettingsSource;

   /// <summary>
   /// Gets entity that is being edited.
   /// </summary>
   public ContinuousEntity Entity
   {
      get;
      private set;
   }

   /// <summary>
   /// Gets anchor associated with entity. This property is not guaranteed to return up to date version of the anchor.
   /// ALWAYS check <see cref="Entity"/> for the most recent anchor copy.
   /// </summary>
   public Anchor Anchor
   {
      get;
      private set;
   }

   public AnchorCreationToolSettings Settings =>
      _settings ??= SettingsSource.PatternEditorSettings.GetSettings<AnchorCreationToolSettings>();

   public double LengthUnitsTolerance => Editor.EditingSource.SettingsSource.NativeLengthUnitsTolerance;

   public event EventHandler? FocusRequested;

   public void Focus() => FocusRequested?.Invoke(this, EventArgs.Empty);
            
   public void Focus(object? state) => FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));

   /// <summary>
   /// Refreshes editor view using provided entity. Used when outer sources edit an entity.
   /// If that happens it is necessary to refresh the view.
   /// </summary>
   public void Refresh(Entity entity)
   {
      // Same type rule as the constructor: a non-continuous entity throws ArgumentNullException.
      Entity = entity as ContinuousEntity ?? throw new ArgumentNullException(nameof(entity));

      Anchor = Entity.DynamicEntities.FirstOrDefault(d => d is Anchor) as Anchor ?? _lastAnchor ?? BuildAnchorFromSettings();

      // Set only notifies when the value actually differs, so a refresh with unchanged values
      // raises no notifications.
      Set(() => IsAnchorEnabled, ref _isAnchorEnabled, Entity.DynamicEntities.Any(e => e is Anchor));

      Set(() => Length, ref _length, Anchor.Length);
      Set(() => Radius, ref _radius, Anchor.Radius);
      Set(() => DistanceFromStart, ref _distanceFromStart, Anchor.DistanceFromStart);
      Set(() => DistanceFromEnd, ref _distanceFromEnd, Anchor.DistanceFromEnd);
      Set(() => Count, ref _count, Anchor.Count);
   }

   /// <summary>
   /// Creates new anchor using tool and style stored inside anchor settings.
   /// </summary>
   private Anchor BuildAnchorFromSettings()
   {
      // Without a saved tool reference, the Mark process tool with index 0 is used.
      var reference = Settings.SelectedToolReference ?? new ToolReference(ProcessType.Mark, 0);
      var tool = Editor.EditingSource.SettingsSource.ToolCollection.GetTool(reference, null);

      return new Anchor(
         Editor.EditingSource.ToolMap.GetLayer(tool),
         Settings.AnchorStyle,
         Settings.Count,
         new PositiveDouble(Settings.Radius),
         new PositiveDouble(Settings.Length),
         new NonnegativeDouble(Settings.DistanceFromStart, 1e-05),
         new NonnegativeDouble(Settings.DistanceFromEnd, 1e-05));
   }

   /// <summary>
   /// Gets last known copy of entity that is being edited.
   /// </summary>
   private ContinuousEntity? GetLatestEntityReference()
   {
      // Editor must be a PatternEditor; the cast throws InvalidCastException otherwise.
      var editor = (PatternEditor)Editor;

      if (editor.EntityVisuals.Interactive.Contains(Entity))
      {
         return Entity;
      }

      // After a replacement the held Entity may no longer be among the interactive visuals, so the
      // current copy is found by its PersistentId; null if none matches.
      return editor.EntityVisuals.Interactive.FirstOrDefault(e => e.PersistentId == Entity.PersistentId) as ContinuousEntity;
   }

   /// <summary>
   /// Adds anchor to entity, or removes it from entity deppending on <paramref name="isEnabled"/>.
   /// </summary>
   private void AddOrRemoveAnchor(bool isEnabled)
   {
      var entity = GetLatestEntityReference();

      if (entity is null)
      {
         return;
      }

      // Every existing anchor is stripped first, so enabling yields one anchor in this list and
      // disabling leaves none.
      var dynamicEntities = entity.DynamicEntities
         .Where(e => e is not Quaneren.Core.Entities.Anchors.Anchor)
         .ToList();

      if (isEnabled)
      {
         // Sizes below 0.0195 are raised to 0.0195 and negative distances to 0, e.g. Radius 0
         // becomes 0.0195 and DistanceFromStart -2 becomes 0.
         var anchor = new Anchor(
            Editor.EditingSource.ToolMap.GetLayer(SelectedTool),
            SelectedAnchorEntityType,
            Count,
            new PositiveDouble(Math.Max(0.0195, Radius)),
            new PositiveDouble(Math.Max(0.0195, Length)),
            new NonnegativeDouble(Math.Max(0, DistanceFromStart), 1e-05),
            new NonnegativeDouble(Math.Max(0, DistanceFromEnd), 1e-05));

         dynamicEntities.Add(anchor);
         _lastAnchor = anchor;
      }

      var replacement = entity.With(dynamicEntities: dynamicEntities.AsReadOnly());

      // The report type follows the direction of the change so undo and redo describe it as an add
      // or a remove.
      OperationReport report = !isEnabled ? new RemoveAnchorReport(entity, replacement) : new AddAnchorReport(entity, replacement);
      Editor.ReplaceEntity(entity, replacement, report, true);
   }

   /// <summary>
   /// If true there is anchor attached to a current entity.
   /// </summary>
   public bool IsAnchorEnabled
   {
      get => _isAnchorEnabled;
      set
      {
         // The field and notification are updated before the entity edit, even when no latest
         // entity is found and the edit is skipped.
         Set(() => IsAnchorEnabled, ref _isAnchorEnabled, value);
         AddOrRemoveAnchor(value);
      }
   }

   /// <summary>
   /// Replaces any previous type or property of anchor with the new one.
   /// </summary>
   private void ReplaceEntityWithNewAnchor(Anchor anchor)
   {
      var entity = GetLatestEntityReference();

      if (entity is null)
      {
         return;
      }
         
      // Any anchors already on the entity are dropped and the given one is appended last.
      var dynamicEntities = entity.DynamicEntities
         .Where(e => e is not Quaneren.Core.Entities.Anchors.Anchor)
         .Concat(new[] { anchor })
         .ToList();

      var replacement = entity.With(dynamicEntities: dynamicEntities.AsReadOnly());

      Editor.ReplaceEntity(entity, replacement, new Features.Anchors.AnchorChangeReport(entity, anchor), true);

      _lastAnchor = anchor;
   }

   private void ChangeAnchorEntityType(AnchorEntityType type)
   {
      // If the current tool's process type is not allowed for the new type, the anchor is moved to
      // the layer of the first compatible tool; otherwise the type is changed with a null layer
      // argument.
      if (!Anchor.CompatibilityMap[type].Contains(SelectedTool.ProcessType))
      {
         var tool = GetFirstCompatibleTool(type);
         var layer = Editor.EditingSource.ToolMap.GetLayer(tool);

         ReplaceEntityWithNewAnchor(Anchor.With(layer, type));
      }
      else
      {
         ReplaceEntityWithNewAnchor(Anchor.With(null, type));
      }
   }

   /// <summary>
   /// Fixes the order of the type choices offered to the view: Circle, Point, Line.
   /// </summary>
   private static IEnumerable<AnchorEntityTypeItem> GetAnchorEntityTypeItems()
   {
      yield return new AnchorEntityTypeItem(AnchorEntityType.Circle);
      yield return new AnchorEntityTypeItem(AnchorEntityType.Point);
      yield return new AnchorEntityTypeItem(AnchorEntityType.Line);
   }

   public ReadOnlyCollection<AnchorEntityTypeItem> AnchorEntityTypeItems
       => _anchorEntityTypesItems ??= GetAnchorEntityTypeItems().ToList().AsReadOnly();

   /// <summary>
   /// Selects entity type deppending on the selected item.
   /// </summary>
   public AnchorEntityTypeItem SelectedAnchorEntityTypeItem
   {
      // Looks the item up by the anchor's current type; First throws if that type has no item in
      // the list.
      get => AnchorEntityTypeItems.First(i => i.EntityType == SelectedAnchorEntityType);
      set => SelectedAnchorEntityType = value.EntityType;
   }

   /// <summary>
   /// Gets or sets the type of anchor.
   /// </summary>
   public AnchorEntityType SelectedAnchorEntityType
   {
      get => Anchor.EntityType;
      set => ChangeAnchorEntityType(value);
   }

   private ICollectionView GetAvailableToolsView()
   {
      var view = new CollectionViewSource { Source = Editor.EditingSource.SettingsSource.ToolCollection }.View;
      // The filter reads SelectedAnchorEntityType each time it runs, so the tools it keeps depend
      // on the anchor type at the moment the view is filtered.
      view.Filter = i =>
      {
         var tool = (Tool)i;
         return Anchor.CompatibilityMap[SelectedAnchorEntityType].Contains(tool.ProcessType);
      };

      return view;
   }

   /// <summary>
   /// Created once and cached, so every caller shares the same view and filter.
   /// </summary>
   public ICollectionView AvailableTools
       => _availableTools ??= GetAvailableToolsView();

   /// <summary>
   /// Gets first compatible tool based on pre-selected <paramref name="typeOverride"/>.
   /// </summary>
   private Tool GetFirstCompatibleTool(AnchorEntityType? typeOverride = null)
   {
      var tools = Anchor.CompatibilityMap;
      // ChangeAnchorEntityType passes the new type here because Anchor still holds the old one at
      // that point.
      var selectedType = (AnchorEntityType?)typeOverride ?? SelectedAnchorEntityType;

      // Walks the compatible process types in map order and takes the first tool of the first one
      // that has a tool in the collection.
      return tools[selectedType]
         .Select(process => Editor.EditingSource.SettingsSource.ToolCollection.FirstOrDefault(t => t.ProcessType == process))
         .FirstOrDefault(t => t != null);
   }

   /// <summary>
   /// Maps the anchor's layer to a tool; when the layer has no tool, the first tool compatible with
   /// the current anchor type is returned, and null when there is no tool map.
   /// </summary>
   public Tool SelectedTool
   {
      get
      {
         if (Editor.EditingSource.ToolMap is null)
         {
            return null;
         }

         if (!Editor.EditingSource.ToolMap.TryGetValue(Anchor.Layer, out var tool))
         {
            return GetFirstCompatibleTool();
         }

         return tool;
      }

      set
      {
         // A null tool or a missing tool map makes the assignment do nothing.
         if (value is not null && Editor.EditingSource.ToolMap is not null)
         {
            ReplaceEntityWithNewAnchor(Anchor.With(Editor.EditingSource.ToolMap.GetLayer(value)));
         }
      }
   }

   /// <summary>
   /// Gets pattern element length.
   /// </summary>
   public double ElementLength => Entity.GetArcLength();

   /// <summary>
   /// Gets whether the length slider is visible. (Is shown only for anchors of type <see cref="AnchorEntityType.Line"/>).
   /// </summary>
   public Visibility LengthPanelVisibility
   {
      // Length applies only to Line anchors, the reverse of RadiusPanelVisibility.
      get
      {
         if (SelectedAnchorEntityType != AnchorEntityType.Line)
         {
            return Visibility.Collapsed;
         }
         return Visibility.Visible;

      }
   }

   /// <summary>
   /// Gets whether the radius slider is visible. (Is hidden for anchors of type <see cref="AnchorEntityType.Line"/>).
   /// </summary>
   public Visibility RadiusPanelVisibility
   {
      get
      {
         if (SelectedAnchorEntityType == AnchorEntityType.Line)
         {
            return Visibility.Collapsed;
         }
         return Visibility.Visible;
      }
   }

   public double Length 
   {
      get => _length;
      set
      {
         // Changes smaller than the native length tolerance are dropped, e.g. with a tolerance of
         // 0.001 going from 10.0 to 10.0005 returns early; the notification makes bindings read
         // back the stored value.
         if(Math.Abs(_length - value) < LengthUnitsTolerance)
         {
            RaisePropertyChanged(() => Length);
            return;
         }

         Set(() => Length, ref _length, value);

         ReplaceEntityWithNewAnchor(Anchor.With(length: new PositiveDouble(Math.Max(0.0195, _length))));
      }
   }

   public double Radius
   {
      get => _radius;
      set
      {
         // Same tolerance check as Length, but here the small change is dropped without a
         // notification.
         if(Math.Abs(_radius - value) < LengthUnitsTolerance)
         {
            return;
         }

         Set(() => Radius, ref _radius, value);

         ReplaceEntityWithNewAnchor(Anchor.With(radius: new PositiveDouble(Math.Max(0.0195, _radius))));
      }
   }

   public double DistanceFromStart
   {
      get => _distanceFromStart;
      set
      {
         if(Math.Abs(_distanceFromStart - value) < LengthUnitsTolerance)
         {
            return;
         }

         Set(() => DistanceFromStart, ref _distanceFromStart, value);

         ReplaceEntityWithNewAnchor(Anchor.With(distanceFromStart: new NonnegativeDouble(Math.Max(0, _distanceFromStart), 1e-05)));
      }
   }

   public double DistanceFromEnd
   {
      get => _distanceFromEnd;
      set
      {
         if(Math.Abs(_distanceFromEnd - value) < LengthUnitsTolerance)
         {
            return;
         }

         Set(() => DistanceFromEnd, ref _distanceFromEnd, value);

         ReplaceEntityWithNewAnchor(Anchor.With(distanceFromEnd: new NonnegativeDouble(Math.Max(0, _distanceFromEnd), 1e-05)));
      }
   }

   public int Count
   {
      get => _count;
      set
      {
         // Count is compared exactly; the anchor gets at least 1, so a stored 0 builds an anchor
         // with count 1.
         if(_count == value)
         {
            return;
         }

         Set(() => Count, ref _count, value);
         ReplaceEntityWithNewAnchor(Anchor.With(anchorCount: Math.Max(1, _count)));
      }
   }

   /// <summary>
   /// Returns a copy of the entity with all anchors removed and other dynamic entities kept in
   /// order; a non-continuous entity throws InvalidCastException.
   /// </summary>
   public static Entity GetEntityWithoutAnchor(Entity entity)
   {
      var typed = (ContinuousEntity)entity;

      var dynamicEntities = typed.DynamicEntities
         .Where(d => d is not Quaneren.Core.Entities.Anchors.Anchor)
         .ToList()
         .AsReadOnly();

      return typed.With(dynamicEntities: dynamicEntities);
   }

   private void ConvertToElements()
   {
      if (!CanConvertToElements())
      {
         return;
      }

      // The anchor is expanded into separate primitive entities computed against the held Entity.
      var anchorEntities = ((Anchor)Entity.DynamicEntities.First(e => e is Anchor)).GetAnchorPrimitives(Entity);
      var target = new List<Entity> { Entity }.AsReadOnly();

      // The result is the anchor-free entity first, followed by the anchor's primitives, all
      // replacing the single target entity.
      var entities = target
         .Select(GetEntityWithoutAnchor)
         .Concat(anchorEntities)
         .ToList()
         .AsReadOnly();

      var report = new ConvertAnchorToElementsReport(Entity, entities);
      Editor.ReplaceEntities(target, entities, report, false, true);
   }

   private bool CanConvertToElements()
   {
      return Entity.DynamicEntities.Any(e => e is Anchor);
   }

   /// <summary>
   /// Built once; CanExecute uses the same anchor check that ConvertToElements repeats before it
   /// acts.
   /// </summary>
   public RelayCommand ConvertToElementsCommand => _convertToElements ??= new RelayCommand(ConvertToElements, CanConvertToElements);
}
