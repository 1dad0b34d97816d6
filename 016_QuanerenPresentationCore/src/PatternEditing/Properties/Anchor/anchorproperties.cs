/*
 * A view model for the anchor panel that edits one anchor on the continuous entity shown by an
 * EntityVisual. The constructor loads either the existing anchor's values or the tool settings'
 * defaults into fields. After that, property setters reject out-of-range input and set
 * AnchorModified when a value changes. The Add, Modify and Delete commands turn the current values
 * into a new Anchor and hand it to the pattern manager's Replace inside one undo record. Picking
 * the anchor entity type also filters which tools may be chosen, through a cached collection view
 * and a compatibility map.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Properties.Anchor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;
    using System.Windows.Input;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Anchors;
    using Quaneren.Core.Mathematics;
    using Quaneren.Core.Plotting;
    using Quaneren.Presentation.Core.PatternEditing.DataSources;
    using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors;
    using Quaneren.Presentation.Core.VisualModel;
    using GalaSoft.MvvmLight.CommandWpf;
    using Quaneren.Presentation.Core.Properties;

    // -----------------------------------------------------------------------
    /// <summary>
    /// Properties for the anchor tool.
    /// </summary>
    /// <remarks>Created 11/26/2015.</remarks>
    // -----------------------------------------------------------------------
    [Obfuscation(Exclude = true)]
    public class AnchorProperties : ObservableObject, IFocusable
    {
        // -------------------------------------------------------------------
        private bool _hasAnchor;
        private double _elementLength;
        private bool _anchorModified;

        private RelayCommand<KeyEventArgs> _keyDownCommand;
        private RelayCommand _addCommand;
        private RelayCommand _modifyCommand;
        private RelayCommand _deleteCommand;
        private CollectionView _availableTools;
        private ToolReference _selectedToolReference;
        private AnchorEntityType _anchorEntity;
        private double _length;
        private double _radius;
        private double _distanceFromStart;
        private double _distanceFromEnd;
        private int _count;

        // -------------------------------------------------------------------
        public AnchorProperties(IToolHost host, EntityVisual visual)
        {
            // Throws when either dependency is missing, so every later member may dereference Host
            // and Visual without checks.
            if (host == null || visual == null)
                throw new NullReferenceException("A required dependency was null.");

            this.Host = host;
            // The handler is attached before the entity checks below, so it is subscribed even
            // when the constructor returns early.
            this.Host.EditingSource.SettingsSource.LengthUnitsChanged += this.SettingsSourceOnLengthUnitsChanged;
            this.Visual = visual;
            if (this.Visual == null)
                return;

            // When the entity is not a ContinuousEntity, all fields keep their defaults: HasAnchor
            // is false, ElementLength is 0 and SelectedToolReference is null. InputValid then
            // fails, so Add and Modify stay disabled.
            var element = this.Visual.Entity as ContinuousEntity;
            if (element == null)
                return;

            // This arc length is the upper bound that InputValid uses for the sum of the two end
            // distances.
            this._elementLength = element.GetArcLength();

            // Get the settings that correspond to the anchor tool.
            // These are used to initialize the properties where necessary.
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            // Get the anchor (if it exists).
            var anchor = element.DynamicEntities.FirstOrDefault(d => d is Anchor) as Anchor;
            // Only the first Anchor among the element's dynamic entities is edited; any further
            // anchors are ignored here.
            if (anchor == null)
            {
                // No anchor in this element so find the tool that this tool
                // would be operating on.
                this.HasAnchor = false;

                // When we don't have an anchor, initialize the properties with
                // the tool's properties.
                if (settings != null)
                {
                    // Writing the fields directly bypasses the setters, so AnchorModified stays
                    // false and no change notifications are raised during construction.
                    this._selectedToolReference = settings.SelectedToolReference;
                    this._anchorEntity = settings.AnchorEntity;
                    this._radius = settings.Radius;
                    this._length = settings.Length;
                    this._distanceFromStart = settings.DistanceFromStart;
                    this._distanceFromEnd = settings.DistanceFromEnd;
                    this._count = settings.Count;
                }
            }
            else
            {
                this.HasAnchor = true;

                // The anchor's layer is mapped back to its tool and then to a reference in the
                // tool collection, which reverses the lookup that GetLayer performs when an anchor
                // is built.
                var tool = this.Host.EditingSource.ToolMap[anchor.Layer];
                this._selectedToolReference = Host.EditingSource.SettingsSource.ToolCollection.GetToolReference(tool);
                this._anchorEntity = anchor.EntityType;
                this._radius = anchor.Radius;
                this._length = anchor.Length;
                this._distanceFromStart = anchor.DistanceFromStart;
                this._distanceFromEnd = anchor.DistanceFromEnd;
                this._count = anchor.Count;
            }
        }

        public bool HasAnchor
        {
            // Setting this does not raise notifications for CanModify or CanDelete, even though
            // both are derived from it.
            get { return _hasAnchor; }
            set
            {
                Set(() => HasAnchor, ref _hasAnchor, value);
            }
        }

        public LengthConverter LengthConverter
        {
            get { return this.Host.EditingSource.SettingsSource.LengthConverter; }
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Gets the tool host.
        /// </summary>
        /// <value>The tool host.</value>
        // -------------------------------------------------------------------
        public IToolHost Host { get; }

        // -------------------------------------------------------------------
        // -------------------------------------------------------------------
        // IFocusable IMPLEMENTATION
        // -------------------------------------------------------------------
        // -------------------------------------------------------------------

        #region IFocusable Members

        // -------------------------------------------------------------------
        /// <summary>
        /// Occurs when focus is requested.
        /// </summary>
        // -------------------------------------------------------------------
        public event EventHandler FocusRequested;

        // -------------------------------------------------------------------
        /// <summary>
        /// Focuses this instance.
        /// </summary>
        // -------------------------------------------------------------------
        public virtual void Focus()
        {
            // With no subscriber, nothing happens.
            FocusRequested?.Invoke(this, new EventArgs());
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Focuses the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        // -------------------------------------------------------------------
        public virtual void Focus(object state)
        {
            // Passes the state on to subscribers inside FocusTargetEventArgs so they can decide
            // what to focus.
            FocusRequested?.Invoke(this, new Actions.FocusTargetEventArgs(state));
        }

        #endregion
        // -------------------------------------------------------------------
        /// <summary>
        /// Gets the entity visual.
        /// </summary>
        // -------------------------------------------------------------------
        public EntityVisual Visual { get; }
        private void SettingsSourceOnLengthUnitsChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged();
        }
        public double ElementLength
        {
            get { return _elementLength; }
            set
            {
                Set(() => ElementLength, ref _elementLength, value);
            }
        }

        /// <summary>
        /// Falls back to the Mark tool's layer when no tool is selected, so an Anchor can
        /// always be given a layer.
        /// </summary>
        private Layer GetLayer()
        {
            var tool = Host.EditingSource.SettingsSource.ToolCollection.GetTool(
                new ToolReference(ProcessType.Mark)); // Use any random tool as the default tool.
            if (this.SelectedToolReference != null)
                tool = Host.EditingSource.SettingsSource.ToolCollection.GetTool(this.SelectedToolReference);
            return Host.EditingSource.ToolMap.GetLayer(tool);
        }

        public bool AnchorModified
        {
            get { return _anchorModified; }
            set
            {
                // CanModify depends on this flag, so its notification is raised explicitly after
                // each set.
                Set(() => AnchorModified, ref _anchorModified, value);
                RaisePropertyChanged(() => CanModify);
            }
        }

        public bool CanModify
        {
            // Exposed for binding; unlike CanModifyAnchor, it does not check InputValid.
            get { return HasAnchor && AnchorModified; }
        }

        public bool CanDelete
        {
            get { return HasAnchor; }
        }

        private void KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return prefers modifying an existing anchor. Without an anchor, CanModifyAnchor
                // is false because HasAnchor is false, and adding is tried instead. If both checks
                // fail, the key does nothing.
                case Key.Return:
                {
                    if (CanModifyAnchor())
                        ModifyAnchor();
                    else if (CanAddAnchor()) AddAnchor();
                }
                    break;
                case Key.Escape:
                {
                    // Marks the key as handled so it goes no further; no other action is taken
                    // here.
                    e.Handled = true;
                    // Esc needs to work like closing the info bar.
                }
                    break;
            }
        }

        public RelayCommand<KeyEventArgs> KeyDownCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always see the same command
                // instance.
                return _keyDownCommand ??
                       (_keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown));
            }
        }

        private bool InputValid()
        {
            // The checks run in order and the first failure returns false. For example, with
            // ElementLength 100, DistanceFromStart 30 and DistanceFromEnd 80, the sum 110 exceeds
            // 100 and the input is invalid.
            if (this.SelectedToolReference == null)
                return false;

            // The setters already refuse negative values, but the constructor writes fields
            // directly from settings or the anchor, so the negative check still applies here.
            if (this.DistanceFromEnd + this.DistanceFromStart > this.ElementLength)
                return false;
            else if (this.DistanceFromEnd < 0 || this.DistanceFromStart < 0)
                return false;

            // Only the dimension that the current entity type uses is checked: Length for lines,
            // Radius for all other types.
            if (EnableLength && Length <= 0)
                return false;

            if (EnableRadius && Radius <= 0)
                return false;

            return true;
        }

        protected void AddToHost(object state, Entity entity)
        {
            if (entity == null)
                return;
            // The state is cast without a check, so Replace must pass back an object that is a
            // VisualSource. Its visual is then swapped for the new entity.
            var original = (VisualSource)state;
            Host.ReplaceVisual(original.Visual, entity, true);
        }


        private void AddAnchor()
        {
            // The anchor is built from the current property values, with the layer taken from the
            // selected tool through GetLayer.
            var anchor = new Anchor(GetLayer(), AnchorEntity, Count, new PositiveDouble(Radius), new PositiveDouble(Length), new NonnegativeDouble(DistanceFromStart), new NonnegativeDouble(DistanceFromEnd));
            var state = new AnchorSource(Visual, Host, (ContinuousEntity)Visual.Entity, anchor);
            // Record before Replace and Stop after it make the replacement a single undo step with
            // the given description.
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, state, Tools.Creation.Anchors.Tool.MakeEntityWithAnchors, AddToHost);
            Host.UndoRedo.Stop(Resources.AnchorAddedDescription);
            // After the add, CanAddAnchor turns false and CanModifyAnchor or CanDeleteAnchor can
            // apply.
            this.HasAnchor = true;
        }

        private bool CanAddAnchor()
        {
            return !HasAnchor && InputValid();
        }

        public RelayCommand AddCommand
        {
            get
            {
                // CanAddAnchor is re-queried as the command's can-execute state, so Add is enabled
                // only when there is no anchor and the input is valid.
                return _addCommand ??
                       (_addCommand = new RelayCommand(AddAnchor, CanAddAnchor));
            }
        }

        private void ModifyAnchor()
        {
            // The anchor is rebuilt from the current values and applied through the same Replace
            // path as AddAnchor.
            var anchor = new Anchor(GetLayer(), AnchorEntity, Count, new PositiveDouble(Radius), new PositiveDouble(Length), new NonnegativeDouble(DistanceFromStart), new NonnegativeDouble(DistanceFromEnd));
            var state = new AnchorSource(Visual, Host, (ContinuousEntity)Visual.Entity, anchor);
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, state, Tools.Creation.Anchors.Tool.MakeEntityWithAnchors, AddToHost);
            Host.UndoRedo.Stop(Resources.AnchorAddedDescription);
            this.HasAnchor = true;
        }

        private bool CanModifyAnchor()
        {
            // All three conditions must hold: an anchor must exist, a value must have changed
            // since load, and the input must pass InputValid.
            return AnchorModified &&this.HasAnchor && InputValid();
        }

        public RelayCommand ModifyCommand
        {
            get
            {
                return _modifyCommand ??
                       (_modifyCommand = new RelayCommand(ModifyAnchor, CanModifyAnchor));
            }
        }

        private void DeleteAnchor()
        {
            // Delete builds an anchor from the current values as well, but passes it with
            // RemoveAnchors rather than MakeEntityWithAnchors.
            var anchor = new Anchor(GetLayer(), AnchorEntity, Count, new PositiveDouble(Radius), new PositiveDouble(Length), new NonnegativeDouble(DistanceFromStart), new NonnegativeDouble(DistanceFromEnd));
            var state = new AnchorSource(Visual, Host, (ContinuousEntity)Visual.Entity, anchor);
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, state, Tools.Creation.Anchors.Tool.RemoveAnchors, AddToHost);
            Host.UndoRedo.Stop(Resources.AnchorRemovedDescription);
            this.HasAnchor = false;
        }

        private bool CanDeleteAnchor()
        {
            // Delete depends only on an anchor existing; it does not require valid input or any
            // change.
            return HasAnchor;
        }
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??
                       (_deleteCommand = new RelayCommand(DeleteAnchor, CanDeleteAnchor));
            }
        }

        public Dictionary<AnchorEntityType, List<ProcessType>> CompatibilityMap
        {
            // Indexing this map with AnchorEntity assumes every AnchorEntityType has an entry;
            // Dictionary throws KeyNotFoundException for a missing key.
            get { return ToolSettings.CompatibilityMap; }
        }

        public CollectionView AvailableTools
        {
            get
            {
                if(Host.EditingSource.SettingsSource.ToolCollection == null)
                    return null;

                // The view is cached until InvalidateAvailableTools clears it.
                if (_availableTools != null)
                    return _availableTools;

                // GetDefaultView returns the default view that WPF shares for this collection, so
                // the filter set below applies wherever that same default view is bound.
                _availableTools = (CollectionView)CollectionViewSource.GetDefaultView(Host.EditingSource.SettingsSource.ToolCollection);

                // Shows only the compatible tools.
                _availableTools.Filter =
                    i =>
                    {
                        var tool = (Quaneren.Core.Plotting.Tool)i;
                        // The filter reads AnchorEntity each time it runs, so it follows the
                        // current entity type.
                        return CompatibilityMap[AnchorEntity].Contains(tool.ProcessType);
                    };

                return _availableTools;
            }
        }

        public Quaneren.Core.Plotting.Tool SelectedTool
        {
            get
            {
                if (Host.EditingSource.SettingsSource == null)
                    return null;

                // Reading this property can change the selection as a side effect.
                var tool = Host.EditingSource.SettingsSource.ToolCollection.GetTool(_selectedToolReference);

                // If the tool is null or incompatible, then...
                if (tool == null || !CompatibilityMap[AnchorEntity].Contains(tool.ProcessType))
                {
                    // Example: after AnchorEntity switches to a type whose list lacks the current
                    // tool's process type, this picks the first compatible tool. Storing its
                    // reference then marks AnchorModified, because the old reference was non-null
                    // and differed.
                    var firstTool = this.GetFirstCompatibleTool();
                    // Replaces a missing or incompatible tool with the first compatible one; with
                    // no compatible tool there is nothing to select.
                    if (firstTool == null)
                        return null;
                    this.SelectedToolReference = new ToolReference(firstTool.ProcessType, Host.EditingSource.SettingsSource.ToolCollection.GetToolIndex(firstTool));
                    return firstTool;
                }

                return Host.EditingSource.SettingsSource.ToolCollection.GetTool(_selectedToolReference);
            }
            set
            {
                if (value == null || Host.EditingSource.SettingsSource == null)
                    return;

                // Stores a reference made of process type and collection index rather than the
                // tool object itself.
                this.SelectedToolReference = new ToolReference(value.ProcessType, Host.EditingSource.SettingsSource.ToolCollection.GetToolIndex(value));
            }
        }
        
        private Quaneren.Core.Plotting.Tool GetFirstCompatibleTool()
        {
            // Returns a tool from the list of compatible tools.
            return this.CompatibilityMap[this.AnchorEntity]
                .Select(
                    process =>
                        Host.EditingSource.SettingsSource.ToolCollection.FirstOrDefault(t => t.ProcessType == process))
                .FirstOrDefault(tool => tool != null);
        }

        private void InvalidateAvailableTools()
        {
            // Clearing the cache makes the next read of AvailableTools rebuild the view. Raising
            // SelectedTool makes its getter check the selection again against the new
            // compatibility list.
            _availableTools = null;
            RaisePropertyChanged(() => AvailableTools);
            RaisePropertyChanged(() => SelectedTool);
        }

        public ToolReference SelectedToolReference
        {
            get { return _selectedToolReference; }
            set
            {
                // A change counts as a modification only when both the old and new references are
                // non-null and differ in process type or index. The first assignment from null,
                // and clearing to null, do not set AnchorModified.
                if(value != null && _selectedToolReference != null && (value.ProcessType != _selectedToolReference.ProcessType
                    || value.Index != _selectedToolReference.Index))
                {
                    this.AnchorModified = true;
                }
                Set(() => SelectedToolReference, ref _selectedToolReference, value);
            }
        }

        public AnchorEntityType AnchorEntity
        {
            get { return _anchorEntity; }
            set
            {
                // The order matters: first mark the change, then store the value, then rebuild the
                // tool list, which may reselect a tool, and finally refresh the enable flags.
                if (value != _anchorEntity)
                {
                    this.AnchorModified = true;
                }
                Set(() => AnchorEntity, ref _anchorEntity, value);
                this.InvalidateAvailableTools();
                RaisePropertyChanged(() => EnableLength);
                RaisePropertyChanged(() => EnableRadius);
            }
        }

        public bool EnableLength
        {
            // EnableLength and EnableRadius are always opposites: line anchors use Length, and
            // every other type uses Radius.
            get { return AnchorEntity == AnchorEntityType.Line; }
        }

        public bool EnableRadius
        {
            get { return AnchorEntity != AnchorEntityType.Line; }
        }

        public double Length
        {
            get { return _length; }
            set
            {
                // Values of zero or below are dropped silently: the field keeps its old value and
                // no notification is raised. The same pattern is used by Radius.
                if (value <= 0)
                    return;
                if (value != _length)
                {
                    this.AnchorModified = true;
                }
                Set(() => Length, ref _length, value);
            }
        }

        public double Radius
        {
            get { return _radius; }
            set
            {
                if (value <= 0)
                    return;
                if (value != _radius)
                {
                    this.AnchorModified = true;
                }
                Set(() => Radius, ref _radius, value);
            }
        }

        public double DistanceFromStart
        {
            get { return _distanceFromStart; }
            set
            {
                // Zero is allowed here, since only negative distances are refused.
                if (value < 0)
                    return;
                if (value != _distanceFromStart)
                {
                    this.AnchorModified = true;
                }
                Set(() => DistanceFromStart, ref _distanceFromStart, value);
            }
        }

        public double DistanceFromEnd
        {
            get { return _distanceFromEnd; }
            set
            {
                if (value < 0)
                    return;
                if (value != _distanceFromEnd)
                {
                    this.AnchorModified = true;
                }
                Set(() => DistanceFromEnd, ref _distanceFromEnd, value);
            }
        }

        public int Count
        {
            get { return _count; }
            set
            {
                // Counts below 1 are ignored, so a value of at least 1 reaches the anchor unless
                // it came from the constructor.
                if (value < 1)
                    return;
                if (value != _count)
                {
                    this.AnchorModified = true;
                }
                Set(() => Count, ref _count, value);
            }
        }
    }
}
