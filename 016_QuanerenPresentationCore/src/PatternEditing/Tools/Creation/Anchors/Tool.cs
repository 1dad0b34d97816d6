using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;
using Action = System.Action;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors
{
	/// <inheritdoc />
	/// <summary>
	/// This tool adds an anchor to an entity.
	/// </summary>
	public sealed class Tool : ContentTool
	{
		/// <summary>
		/// The validation key.
		/// </summary>
		public static readonly object AnchorValidationKey = new object();

		/// <summary>
		/// Identifies the action to select a new entity when no entity is selected.
		/// </summary>
		public static readonly string SelectNewEntityId = "SelectNewEntity";

		private bool _isPreviewing;

		private bool _hasAnchor;

		private readonly ToolSettings _toolSettings;

		private ToolPanelView _view;

		private double _elementLength;

		private CollectionView _availableTools;
		private ToolReference _selectedToolReference;
		private AnchorEntityType _anchorEntity;
		private int _count = 2;
		private double _length;
		private double _radius;
		private double _distanceFromStart;
		private double _distanceFromEnd;

		/// <summary>
		/// Initializes a new instance of the <see cref="Tool"/> class.
		/// </summary>
		/// <param name="host">The host of the tool.</param>
		/// <param name="branch">The branch of the tool.</param>
		public Tool(IToolHost host, Branch branch) : base(host, branch)
		{
			// Behaviors
			InitializeBehavior(new DeselectAll(host, OnDeselectAll));

			_toolSettings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

			// Validate selection
			var selected = Host.Visuals.SelectedInteractable.LastOrDefault();

			// Only a continuous entity can carry an anchor, so any other selection leaves the tool
			// empty and no other selection is cleared.
			if (!(selected?.Entity is ContinuousEntity entity))
				return;

			// Keeps exactly one selected visual, because Accept, Preview and the other commands
			// all act on the first selected visual.
			Host.DeselectAllExcept(selected);
			SetNewEntity(entity);
		}

		private void OnDeselectAll() => SetNewEntity(null);

		private void SetNewEntity(ContinuousEntity entity)
		{
			// With no entity the element length becomes zero, so CanAccept fails unless both
			// distances are also zero.
			ElementLength = entity?.GetArcLength() ?? 0;

			// Only the first anchor is read; MakeEntityWithAnchors swaps out every existing anchor
			// for one, so an entity is expected to hold at most one.
			var anchor = (Anchor)entity?.DynamicEntities.FirstOrDefault(d => d is Anchor);

			if (anchor == null)
			{
				HasAnchor = false;

				// With no saved settings, the values already on the tool stay as they are, so a
				// curve picked after one with an anchor keeps that anchor's values.
				if (_toolSettings != null)
				{
					SelectedToolReference = _toolSettings.SelectedToolReference;
					AnchorEntity = _toolSettings.AnchorEntity;
					Radius = _toolSettings.Radius;
					Length = _toolSettings.Length;
					DistanceFromStart = _toolSettings.DistanceFromStart;
					DistanceFromEnd = _toolSettings.DistanceFromEnd;
					Count = _toolSettings.Count;
				}
			}
			else // initialize with existing anchor
			{
				HasAnchor = true;

				// The cast assumes ToolMap is a Dictionary and that the anchor's layer is a key in
				// it; if either is not so, this line throws.
				var tool = ((Dictionary<Layer, Quaneren.Core.Plotting.Tool>)Host.EditingSource.ToolMap)[anchor.Layer];
				SelectedToolReference = Host.EditingSource.SettingsSource.ToolCollection.GetToolReference(tool);

				AnchorEntity = anchor.EntityType;
				// The anchor holds these as wrapped positive or nonnegative values, and the
				// setters turn away zero or negative input.
				Radius = (double)anchor.Radius;
				Length = (double)anchor.Length;
				DistanceFromStart = (double)anchor.DistanceFromStart;
				DistanceFromEnd = (double)anchor.DistanceFromEnd;

				Count = anchor.Count;
			}
		}

		/// <summary>
		/// Called when the tool should cancel.
		/// </summary>
		/// <param name="data">The profile data associated with this call.</param>
		public override void Cancel(ProfileData data)
		{
			// The pending pattern change is cancelled before deselecting, so the deselect callback
			// acts on a state that has already been rolled back.
			Host.PatternManager.Cancel();
			Host.DeselectAll();
			Host.FocusView();
			OnCloseRequested(new CloseToolEventArgs(false));
		}

		/// <summary>
		/// Gets or sets a value indicating whether the entity has an anchor.
		/// </summary>
		public bool HasAnchor
		{
			get => _hasAnchor;
			set => Set(() => HasAnchor, ref _hasAnchor, value);
		}

		/// <inheritdoc />
		public override string Name => Resources.AnchorTool;

		/// <inheritdoc />
		public override string Description => Resources.AnchorToolDescription;

		/// <inheritdoc />
		public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

		/// <inheritdoc />
		public override string ImageName => "Anchor";

		/// <summary>
		/// Gets or sets the length of the element for proper placement.
		/// </summary>
		public double ElementLength
		{
			get => _elementLength;
			set => Set(() => ElementLength, ref _elementLength, value);
		}

		/// <summary>
		/// Gets the selected layer.
		/// </summary>
		private Layer GetLayer()
		{
			// Mark tool 0 is the fallback when no tool reference is chosen yet.
			var tool = Host.EditingSource.SettingsSource.ToolCollection.GetTool(new ToolReference(ProcessType.Mark, 0));

			if (SelectedToolReference != null) 
				tool = Host.EditingSource.SettingsSource.ToolCollection.GetTool(SelectedToolReference);

			return Host.EditingSource.ToolMap.GetLayer(tool);
		}

		/// <summary>
		/// Gets a map of compatible process types for each anchor entity.
		/// </summary>
		public Dictionary<AnchorEntityType, List<ProcessType>> CompatibilityMap => ToolSettings.CompatibilityMap;

		/// <summary>
		/// Gets a collection of available tools for the anchor entity.
		/// </summary>
		public CollectionView AvailableTools
		{
			get
			{
				if (Host.EditingSource.SettingsSource.ToolCollection == null)
					return null;

				if (_availableTools != null)
					return _availableTools;

				_availableTools = (CollectionView)CollectionViewSource.GetDefaultView(Host.EditingSource.SettingsSource.ToolCollection);
				// The filter reads AnchorEntity each time it runs, so InvalidateAvailableTools
				// drops this view whenever the entity type changes.
				_availableTools.Filter = i =>
				{
					var tool = (Quaneren.Core.Plotting.Tool)i;
					return CompatibilityMap[AnchorEntity].Contains(tool.ProcessType);
				};

				return _availableTools;
			}
		}

		/// <summary>
		/// Gets or sets the selected tool.
		/// </summary>
		public Quaneren.Core.Plotting.Tool SelectedTool
		{
			get
			{
				// A stored reference that is missing or incompatible is replaced here by the first
				// compatible tool, so this getter can change SelectedToolReference.
				if (Host.EditingSource.SettingsSource == null || _selectedToolReference == null)
					return null;

				var tool = Host.EditingSource.SettingsSource.ToolCollection.GetTool(_selectedToolReference);
				if (tool == null || !CompatibilityMap[AnchorEntity].Contains(tool.ProcessType))
				{
					var compatible = GetFirstCompatibleTool();
					if (compatible == null)
						return null;
					// The new reference is built from the tool's process type and its index in the
					// collection, the same way the setter does it.
					SelectedToolReference = new ToolReference(compatible.ProcessType, Host.EditingSource.SettingsSource.ToolCollection.GetToolIndex(compatible));
					return compatible;
				}

				return Host.EditingSource.SettingsSource.ToolCollection.GetTool(_selectedToolReference);
			}
			set
			{
				if (value == null || Host.EditingSource.SettingsSource == null)
					return;

				SelectedToolReference = new ToolReference(value.ProcessType, Host.EditingSource.SettingsSource.ToolCollection.GetToolIndex(value));
			}
		}

		/// <summary>
		/// Tries process types in the order the compatibility map lists them and returns the first
		/// one that some tool in the collection has, or null if none do.
		/// </summary>
		private Quaneren.Core.Plotting.Tool GetFirstCompatibleTool() => CompatibilityMap[AnchorEntity]
			.Select(process => Host.EditingSource.SettingsSource.ToolCollection.FirstOrDefault(t => t.ProcessType == process))
			.FirstOrDefault(tool => tool != null);

		private void InvalidateAvailableTools()
		{
			_availableTools = null;
			RaisePropertyChanged(() => AvailableTools);
			// SelectedTool is raised again so its getter can switch to a tool that fits the new
			// entity type.
			RaisePropertyChanged(() => SelectedTool);
		}

		/// <summary>
		/// Gets or set the selectted tool reference.
		/// </summary>
		public ToolReference SelectedToolReference
		{
			get => _selectedToolReference;
			set => Set(() => SelectedToolReference, ref _selectedToolReference, value);
		}

		/// <summary>
		/// Gets or sets the anchor entity.
		/// </summary>
		public AnchorEntityType AnchorEntity
		{
			get => _anchorEntity;
			set
			{
				// The refresh below also runs when the value did not change.
				Set(() => AnchorEntity, ref _anchorEntity, value);

				InvalidateAvailableTools();
				RaisePropertyChanged(() => EnableLength);
				RaisePropertyChanged(() => EnableRadius);
			}
		}

		/// <summary>
		/// Gets whether length is enabled.
		/// </summary>
		public bool EnableLength => AnchorEntity == AnchorEntityType.Line;

		/// <summary>
		/// Gets whether radius is enabled.
		/// </summary>
		public bool EnableRadius => AnchorEntity != AnchorEntityType.Line;

		/// <summary>
		/// Gets or sets the length of the anchor.
		/// </summary>
		public double Length
		{
			get => _length;
			set
			{
				// Zero or negative values are dropped without notice, so the field keeps its last
				// valid value.
				if (value <= 0)
					return;

				Set(() => Length, ref _length, value);
			}
		}

		/// <summary>
		/// Gets or sets the radius of the anchor.
		/// </summary>
		public double Radius
		{
			get => _radius;
			set
			{
				if (value <= 0)
					return;

				Set(() => Radius, ref _radius, value);
			}
		}

		/// <summary>
		/// Gets or sets the distance from the start point.
		/// </summary>
		public double DistanceFromStart
		{
			get => _distanceFromStart;
			set
			{
				// Zero is allowed because an anchor may begin exactly at the curve's end.
				if (value < 0)
					return;

				Set(() => DistanceFromStart, ref _distanceFromStart, value);
			}
		}

		/// <summary>
		/// Gets or sets the distance from the end point.
		/// </summary>
		public double DistanceFromEnd
		{
			get => _distanceFromEnd;
			set
			{
				if (value < 0)
					return;

				Set(() => DistanceFromEnd, ref _distanceFromEnd, value);
			}
		}

		/// <summary>
		/// Gets or sets the number count of the anchor.
		/// </summary>
		public int Count
		{
			get => _count;
			set
			{
				// At least one item is always required.
				if (value < 1)
					return;

				Set(() => Count, ref _count, value);
			}
		}

		/// <inheritdoc />
		protected override bool CanAccept()
		{
			// Both distances together must fit on the curve; for example, on a length of 100, a
			// start of 60 and an end of 50 give 110 and are refused.
			if (SelectedToolReference == null || 
				DistanceFromEnd + DistanceFromStart > ElementLength ||
				DistanceFromEnd < 0 || DistanceFromStart < 0)
				return false;

			// Length counts only for the short-long line and radius only for the other entity
			// types, so the field that is not in use is not checked.
			if (EnableLength && Length <= 0)
				return false;

			if (EnableRadius && Radius <= 0)
				return false;

			return true;
		}

		#region Commands
		/// <summary>
		/// Makes a new entity from the given state.
		/// </summary>
		/// <param name="state">The state object.</param>
		/// <returns>A new entity.</returns>
		public static Entity MakeEntityWithAnchors(object state)
		{
			var source = (AnchorSource)state;

			var entity = source.Entity;
			var primitives = entity.DynamicEntities.ToList();

			// Iterates over a copy so that removing items does not change the list being looped
			// over.
			foreach (var primitive in primitives.ToArray())
					if (primitive is Anchor)
						primitives.Remove(primitive);
			// Any earlier anchor is replaced, so the entity ends up with one anchor.
			primitives.Add(source.Anchor);

			return entity.With(null, null, primitives.AsReadOnly());
		}

		/// <summary>
		/// Removes the anchors from the given entity.
		/// </summary>
		/// <param name="state">The state object.</param>
		/// <returns>A new entity with anchors removed.</returns>
		public static Entity RemoveAnchors(object state)
		{
			var source = (AnchorSource)state;

			var entity = source.Entity;
			var primitives = entity.DynamicEntities.ToList();

			foreach (var primitive in primitives.ToArray())
				if (primitive is Anchor)
					primitives.Remove(primitive);

			return entity.With(null, null, primitives.AsReadOnly());
		}

		/// <summary>
		/// Makes a new entity collection from the given state.
		/// </summary>
		/// <param name="state">The state object.</param>
		/// <returns>A new entity collection.</returns>
		public static EntityCollection MakeAnchorEntities(object state)
		{
			var source = (AnchorSource)state;

			var primitives = source.Anchor.GetAnchorPrimitives(source.Entity);
			return new EntityCollection(primitives);
		}

		private static void AddEntityCollectionToHost(object state, EntityCollection entities)
		{
			var source = (AnchorSource)state;

			foreach (var entity in entities)
				source.Host.AddVisual(entity, true, true);
		}

		/// <inheritdoc />
		protected override void Accept()
		{
			// Called again after the replace so the base class also handles the accepted state
			// that now holds the anchor.
			base.Accept();
			ClearPreview();
			_isPreviewing = false;

			// Get selected entity
			if (Host.Visuals.Selected.Count == 0)
				return;
			var selected = Host.Visuals.Selected.First();

			if (!(selected.Entity is ContinuousEntity entity))
				return;

			// Create anchor
			var anchor = new Anchor(GetLayer(), AnchorEntity, Count, new PositiveDouble(Radius), new PositiveDouble(Length),
								   new NonnegativeDouble(DistanceFromStart), new NonnegativeDouble(DistanceFromEnd));

			// Anchor entity with new object
			var source = new AnchorSource(selected, Host, entity, anchor);

			Host.UndoRedo.Record();
			Host.PatternManager.Replace(selected.Entity, source, MakeEntityWithAnchors, AddToHost);
			Host.UndoRedo.Stop(Resources.AnchorAddedDescription);
			base.Accept();

			HasAnchor = true;
		}

		/// <inheritdoc />
		public override void Cleanup()
		{
			var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
			if (settings != null)
			{
				// Each value is written back only if its Update flag is on, so the user decides
				// which values carry over to the next session.
				if (settings.AnchorEntityUpdate)
					settings.AnchorEntity = AnchorEntity;
				if (settings.ToolUpdate)
					settings.SelectedToolReference = SelectedToolReference;
				if (settings.LengthUpdate)
					settings.Length = Length;
				if (settings.RadiusUpdate)
					settings.Radius = Radius;
				if (settings.DistanceFromStartUpdate)
					settings.DistanceFromStart = DistanceFromStart;
				if (settings.DistanceFromEndUpdate)
					settings.DistanceFromEnd = DistanceFromEnd;
				if (settings.CountUpdate)
					settings.Count = _count;

				Host.EditingSource.SettingsSource.Save();
			}

			base.Cleanup();
		}

		/// <summary>
		/// Creates a preview of the result of the tool with the data in the host.
		/// </summary>
		protected override void Preview()
		{
			ClearPreview();

			// Don't preview if nothing selected
			if (Host.Visuals.Selected.Count == 0)
				return;
			if (!(Host.Visuals.Selected.First().Entity is ContinuousEntity entity))
				return;

			Preview(entity);
		}

		private void Preview(ContinuousEntity entity)
		{
			if (!CanAccept())
				return;

			base.Preview();

			// The preview draws only after ShowPreview has turned it on, even though Preview is
			// also called by the base class.
			if (!_isPreviewing)
				return;

			var anchor = new Anchor(GetLayer(), AnchorEntity, Count, new PositiveDouble(Radius), new PositiveDouble(Length),
								   new NonnegativeDouble(DistanceFromStart), new NonnegativeDouble(DistanceFromEnd));

			// Any null primitives returned are skipped.
			foreach (var primitive in Anchor.GetAnchorPrimitives(entity, anchor))
				if (primitive != null)
					AddPreviewEntity(primitive);
		}

		private void ConvertToElements()
		{
			ClearPreview();
			_isPreviewing = false;

			// Get selected entity
			if (Host.Visuals.Selected.Count == 0)
				return;
			var selected = Host.Visuals.Selected.First();

			if (!(selected.Entity is ContinuousEntity entity))
				return;

			// Create anchor
			var anchor = new Anchor(GetLayer(), AnchorEntity, Count, new PositiveDouble(Radius), new PositiveDouble(Length),
									   new NonnegativeDouble(DistanceFromStart), new NonnegativeDouble(DistanceFromEnd));

			// Anchor entity with new object
			Host.UndoRedo.Record();

			var source = new AnchorSource(selected, Host, entity, anchor);

			// The elements are added in their own undo step, and RemoveAnchor then records a
			// second one.
			Host.PatternManager.Add(source, MakeAnchorEntities, AddEntityCollectionToHost);
			Host.UndoRedo.Stop(Resources.AnchorToElementDescription);

			// Removes the anchor that was just turned into elements and then closes the tool.
			RemoveAnchor();
		}

		private RelayCommand _convertToElements;
		/// <summary>
		/// Gets the command to convert anchor to elements.
		/// </summary>
		public RelayCommand ConvertToElementsCommand => _convertToElements 
			?? (_convertToElements = new RelayCommand(ConvertToElements));

		private void RemoveAnchor()
		{
			ClearPreview();
			_isPreviewing = false;

			// Get selected entity
			if (Host.Visuals.Selected.Count == 0)
				return;
			var selected = Host.Visuals.Selected.First();

			if (!(selected.Entity is ContinuousEntity entity))
				return;

			// Create anchor
			var anchor = new Anchor(GetLayer(), AnchorEntity, Count, new PositiveDouble(Radius), new PositiveDouble(Length),
									   new NonnegativeDouble(DistanceFromStart), new NonnegativeDouble(DistanceFromEnd));

			// Anchor entity with new object
			Host.UndoRedo.Record();

			var source = new AnchorSource(selected, Host, entity, anchor);

			// The anchor built above only fills AnchorSource; RemoveAnchors removes every anchor
			// from the entity.
			Host.PatternManager.Replace(selected.Entity, source, RemoveAnchors, AddToHost);
			Host.UndoRedo.Stop(Resources.AnchorRemoved);

			// Closing is deferred through the dispatcher, so it runs after this command has
			// finished.
			Host.Dispatcher.BeginInvoke((Action<CloseToolEventArgs>)OnCloseRequested, new CloseToolEventArgs(true));
		}

		private RelayCommand _removeAnchorCommand;
		/// <summary>
		/// Gets the command to remove the anchor.
		/// </summary>
		public RelayCommand RemoveAnchorCommand => _removeAnchorCommand 
			?? (_removeAnchorCommand = new RelayCommand(RemoveAnchor));

		private void ShowPreview()
		{
			_isPreviewing = true;

			Preview();
		}

		private RelayCommand _showPreviewCommand;
		/// <summary>
		/// Gets the command to show the preview.
		/// </summary>
		public RelayCommand ShowPreviewCommand => _showPreviewCommand 
			?? (_showPreviewCommand = new RelayCommand(ShowPreview));

		private void HidePreview()
		{
			ClearPreview();

			_isPreviewing = false;
		}

		private RelayCommand _hidePreviewCommand;
		/// <summary>
		/// Gets the command to hide the preview.
		/// </summary>
		public RelayCommand HidePreviewCommand => _hidePreviewCommand 
			?? (_hidePreviewCommand = new RelayCommand(HidePreview));

		#endregion

		private void SelectNewEntity(ProfileData data)
		{
			// Find the results
			Point clickedPoint = Host.ClickedPoint;

			// Hit test
			var visual = FasterHitTestVisual(clickedPoint);

			// Validate entity
			if (!(visual?.Entity is ContinuousEntity entity))
				return;

			// Clicking the curve that is already selected does not reload its values, so edits in
			// progress are kept.
			if (visual.IsSelected)
				return;

			SetNewEntity(entity);
			visual.IsSelected = true;
			Host.DeselectAllExcept(visual);
		}

		/// <inheritdoc />
		public override IEnumerable<string> ActionIds
		{
			get
			{
				yield return SelectNewEntityId;

				foreach (var action in base.ActionIds)
					yield return action;
			}
		}

		/// <inheritdoc />
		public override IEnumerable<Profile> GetProfiles(string id)
		{
			// The select action fires on a left mouse press and then falls back to the base
			// profiles, so it is added to them rather than taking their place.
			if (id == SelectNewEntityId)
				yield return new MouseProfile(SelectNewEntityId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);

			foreach (var profile in base.GetProfiles(id))
				yield return profile;
		}

		/// <inheritdoc />
		public override Action<ProfileData> GetAction(string id)
		{
			if (id == SelectNewEntityId)
				return SelectNewEntity;

			return base.GetAction(id);
		}
	}
}
