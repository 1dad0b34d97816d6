using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using GalaSoft.MvvmLight.Command;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Core.Properties;
using Entity = Quaneren.Core.Entities.Entity;

namespace Quaneren.Presentation.Pattern.Elements
{
    /// <summary>
    /// Base view model for one selected drawing element. Subclasses supply the header, image and
    /// geometry component; the base builds the tool list and the notch, anchor, seam and attribute
    /// sections.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class ElementProperties : ObservableObject, IServiceProvider, IContextWithBindImage, IViewScrollable, IContentFocusable
    {
        private Tool _selectedPlottingTool;
        private RelayCommand<System.Windows.Input.KeyEventArgs> _keyDownCommand;


        #region Constructors and Destructors
        protected ElementProperties(IPatternEditor editor, Entity entity)
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            // This subscription holds this object alive from the editor, so Cleanup must run to
            // remove it.
            Editor.CurrentStateChanged += Editor_CurrentStateChanged;

            Entity = entity ?? throw new ArgumentNullException(nameof(entity));

            IEnumerable<ProcessType> processTypes = ProcessTypeUtilities.GetProcessTypesByEntityType(entity.GetType());
            // Only tools whose process type fits this entity type are offered, and the list is
            // sorted by name. If nothing matches, the
            // First() call below throws.
            AvailablePlottingTools = editor.EditingSource.SettingsSource.ToolCollection
                .Where(t => processTypes.Contains(t.ProcessType))
                .OrderBy(t => t.Name)
                .ToList()
                .AsReadOnly();

            // A panel built while an undo is running starts disabled and is enabled again by
            // Editor_CurrentStateChanged when the undo ends.
            _isEnabled = !(Editor.CurrentState is UndoingChanges);

            // The layer's mapped tool wins. Otherwise the first continuous tool is used, else the
            // first tool by name. The field is set directly so that no tool is assigned to the
            // editing source.
            if (!Editor.EditingSource.ToolMap.TryGetValue(Entity.Layer, out _selectedPlottingTool))
            {
                _selectedPlottingTool = AvailablePlottingTools.FirstOrDefault(t => t.ProcessType == ProcessType.Cut)
                    ?? AvailablePlottingTools.First();
            }

            // Notch, anchor and seam sections exist only for continuous entities. For other
            // entities those components stay null and their sections are collapsed.
            if (entity is ContinuousEntity continuousEntity)
            {
                var hasNotches = continuousEntity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Notches.Notch);

                Notches = new Notches(editor, continuousEntity);
                // The header tells whether the entity has any notches, and the section starts
                // expanded only when it does. Anchors and seams below follow the same rule.
                NotchesHeader = hasNotches ? Presentation.Core.Properties.Resources.Notches : Pattern.Properties.Resources.NotchesNone;
                NotchesExpanded = hasNotches;
                NotchesVisibility = Visibility.Visible;

                var hasAnchor = continuousEntity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Anchors.Anchor);

                AnchorProperties = new Shared.AnchorProperties(editor, entity);
                AnchorPropertiesHeader = hasAnchor ? Presentation.Core.Properties.Resources.Anchor : Pattern.Properties.Resources.AnchorNone;
                AnchorPropertiesExpanded = hasAnchor;
                AnchorPropertiesVisibility = Visibility.Visible;

                SeamProperties = new SeamProperties(editor, entity);
                SeamPropertiesHeader = continuousEntity.HasSeam ? Presentation.Core.Properties.Resources.Seam : Pattern.Properties.Resources.SeamNone;
                SeamPropertiesExpanded = continuousEntity.HasSeam;
                SeamPropertiesVisibility = Visibility.Visible;
            }
            else
            {
                NotchesVisibility = Visibility.Collapsed;
                AnchorPropertiesVisibility = Visibility.Collapsed;
                SeamPropertiesVisibility = Visibility.Collapsed;
            }

            Attributes = new AttributeProperties(editor, entity);
        }

        /// <summary>
        /// Removes the editor subscription and then cleans up the child components. The null checks
        /// cover sections that are never created for non-continuous entities. Geometry is called
        /// without a check, so a subclass that returns null here throws.
        /// </summary>
        public override void Cleanup()
        {
            Editor.CurrentStateChanged -= Editor_CurrentStateChanged;

            Geometry.Cleanup();
            Notches?.Cleanup();
            AnchorProperties?.Cleanup();
            SeamProperties?.Cleanup();
            Attributes?.Cleanup();

            base.Cleanup();
        }
        #endregion

        #region Public Properties
        #region Header
        /// <summary>
        /// Gets the header.
        /// </summary>
        public abstract string Header { get; }
        #endregion

        #region ImageName
        /// <summary>
        /// Gets the image name.
        /// </summary>
        /// <value>The name of the image.</value>
        public abstract string ImageName { get; }
        #endregion

        #region IServiceProvider
        /// <summary>
        /// No services are offered, so every lookup returns null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return null;
        }
        #endregion

        #region Editor
        /// <summary>
        /// Gets the editor.
        /// </summary>
        /// <value>The editor.</value>
        public IPatternEditor Editor { get; }
        #endregion

        #region Entity
        private bool _isEnabled;
        public Entity Entity { get; private set; }
        #endregion

        #region AvailablePlottingTools
        public ReadOnlyCollection<Tool> AvailablePlottingTools { get; }
        #endregion

        #region SelectedPlottingTool
        /// <summary>
        /// Gets or sets the plotting tool.
        /// </summary>
        /// <value>The plotting tool.</value>
        /// <filterpriority>2</filterpriority>
        public Tool SelectedPlottingTool
        {
            get => _selectedPlottingTool;
            set => SetSelectedPlottingTool(value);
        }

        /// <summary>
        /// The tool is resolved to a reference and assigned through the editing source. The backing
        /// field is not changed here, so the displayed value updates only after a Refresh reads the
        /// tool map again.
        /// </summary>
        protected virtual void SetSelectedPlottingTool(Tool tool)
        {
            ToolReference reference = Editor.EditingSource.SettingsSource.ToolCollection.GetToolReference(tool);
            Editor.EditingSource.AssignPlottingTool(reference);
        }
        #endregion

        #region GeometryComponent
        /// <summary>
        /// Gets the geometry component.
        /// </summary>
        /// <value>The geometry component.</value>
        public abstract ElementGeometry Geometry { get; }
        #endregion

        #region ImageWidth
        /// <summary>
        /// Gets the width of the image.
        /// </summary>
        /// <value>The width of the image.</value>
        public virtual int ImageWidth => 32;
        #endregion

        #region ImageHeight
        /// <summary>
        /// Gets the height of the image.
        /// </summary>
        /// <value>The height of the image.</value>
        public virtual int ImageHeight => 32;
        #endregion

        #region IContentFocusable
        public virtual void Focus() => Geometry?.Focus();

        public void Focus(object state) => Geometry?.Focus(state);

        public event EventHandler FocusRequested;
        #endregion

        #region KeyDownCommand
        /// <summary>
        /// Escape moves focus back to the editor view and clears the selection. Every other key is
        /// ignored.
        /// </summary>
        private void KeyDown(System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Editor.View?.Focus();
                    Editor.DeselectAllEntities();
                    break;
            }
        }

        public RelayCommand<System.Windows.Input.KeyEventArgs> KeyDownCommand
        {
            get
            {
                // Created lazily and reused. The false argument is the RelayCommand
                // keepTargetAlive flag.
                return _keyDownCommand ?? (_keyDownCommand =
                    new RelayCommand<System.Windows.Input.KeyEventArgs>(KeyDown, false));
            }
        }
        #endregion

        #region IsEnabled

        /// <summary>
        /// Gets or sets a value indicating editing of this object is enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this object is enabled; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsEnabled
        {
            get => _isEnabled;
            set => Set(() => IsEnabled, ref _isEnabled, value);
        }
        #endregion

        #region IsScrollingEnabled
        public bool IsScrollingEnabled => true;
        #endregion

        #region NotchesComponent
        /// <summary>
        /// Gets the notches component.
        /// </summary>
        /// <value>The notches component.</value>
        public Notches Notches { get; }
        #endregion

        #region NotchesHeader
        public string NotchesHeader { get; private set; }

        #endregion

        #region NotchesExpanded
        private bool _notchesExpanded;

        public bool NotchesExpanded
        {
            get => _notchesExpanded;
            set => Set(() => NotchesExpanded, ref _notchesExpanded, value);
        }
        #endregion

        #region NotchesVisibility
        public Visibility NotchesVisibility { get; private set; }
        #endregion

        #region AnchorPropertiesComponent
        /// <summary>
        /// Gets the anchor properties component.
        /// </summary>
        /// <value>The anchor properties component.</value>
        public Shared.AnchorProperties AnchorProperties { get; }
        #endregion

        #region AnchorPropertiesHeader
        /// <summary>
        /// Gets the header for the anchor properties component.
        /// </summary>
        /// <value>The anchor properties header.</value>
        public string AnchorPropertiesHeader { get; private set; }

        #endregion

        #region AnchorPropertiesExpanded
        private bool _anchorPropertiesExpanded;

        /// <summary>
        /// Gets or sets a value indicating whether the anchor properties component is expanded.
        /// </summary>
        /// <value>True if the anchor properties component is expanded; otherwise false.</value>
        public bool AnchorPropertiesExpanded
        {
            get => _anchorPropertiesExpanded;
            set => Set(() => AnchorPropertiesExpanded, ref _anchorPropertiesExpanded, value);
        }
        #endregion

        #region AnchorPropertiesVisibility
        /// <summary>
        /// Gets the visibility of the anchor properties component.
        /// </summary>
        /// <value>The anchor properties visibility.</value>
        public Visibility AnchorPropertiesVisibility { get; private set; }
        #endregion

        #region SeamPropertiesComponent
        /// <summary>
        /// Gets the seam properties component.
        /// </summary>
        /// <value>The seam properties component.</value>
        public SeamProperties SeamProperties { get; }
        #endregion

        #region SeamPropertiesHeader
        /// <summary>
        /// Gets the header for the seam properties component.
        /// </summary>
        /// <value>The seam properties header.</value>
        public string SeamPropertiesHeader { get; private set; }

        #endregion

        #region SeamPropertiesExpanded
        private bool _seamPropertiesExpanded;

        /// <summary>
        /// Gets or sets a value indicating whether the seam properties component is expanded.
        /// </summary>
        /// <value>True if the seam properties component is expanded; otherwise false.</value>
        public bool SeamPropertiesExpanded
        {
            get => _seamPropertiesExpanded;
            set => Set(() => SeamPropertiesExpanded, ref _seamPropertiesExpanded, value);
        }
        #endregion

        #region SeamPropertiesVisibility
        /// <summary>
        /// Gets the visibility of the seam properties component.
        /// </summary>
        /// <value>The seam properties visibility.</value>
        public Visibility SeamPropertiesVisibility { get; private set; }
        #endregion

        #region AttributesComponent
        /// <summary>
        /// Gets the attributes component.
        /// </summary>
        /// <value>The attributes component.</value>
        public AttributeProperties Attributes { get; }
        #endregion
        #endregion
        #region Private Methods
        private void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            // Only the move from undoing to the idle state re-enables the panel. Other state
            // changes leave IsEnabled as it is.
            if (e.PreviousState is UndoingChanges && e.CurrentState is None)
            {
                IsEnabled = true;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebinds the panel to a new entity without rebuilding it. The section components are
        /// reused, so a continuous entity refreshed into a panel first built for a non-continuous
        /// one gets headers but no notch, anchor or seam components.
        /// </summary>
        public virtual void Refresh(Entity entity)
        {
            Entity = entity;

            // Same tool fallback as in the constructor: the layer mapping first, then the first
            // continuous tool, then the first tool.
            if (!Editor.EditingSource.ToolMap.TryGetValue(Entity.Layer, out _selectedPlottingTool))
            {
                _selectedPlottingTool = AvailablePlottingTools.FirstOrDefault(t => t.ProcessType == ProcessType.Cut)
                    ?? AvailablePlottingTools.First();
            }

            if (entity is ContinuousEntity continuousEntity)
            {
                var hasNotches = continuousEntity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Notches.Notch);

                NotchesHeader = hasNotches ? Presentation.Core.Properties.Resources.Notches : Pattern.Properties.Resources.NotchesNone;
                NotchesExpanded = hasNotches;
                NotchesVisibility = Visibility.Visible;

                var hasAnchor = continuousEntity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Anchors.Anchor);
                AnchorPropertiesHeader = hasAnchor ? Presentation.Core.Properties.Resources.Anchor : Pattern.Properties.Resources.AnchorNone;
                AnchorPropertiesExpanded = hasAnchor;
                AnchorPropertiesVisibility = Visibility.Visible;

                SeamPropertiesHeader = continuousEntity.HasSeam ? Presentation.Core.Properties.Resources.Seam : Pattern.Properties.Resources.SeamNone;
                SeamPropertiesExpanded = continuousEntity.HasSeam;
                SeamPropertiesVisibility = Visibility.Visible;
            }
            else
            {
                NotchesVisibility = Visibility.Collapsed;
                AnchorPropertiesVisibility = Visibility.Collapsed;
                SeamPropertiesVisibility = Visibility.Collapsed;
            }

            Geometry.Refresh(entity);
            Notches?.Refresh(entity);
            AnchorProperties?.Refresh(entity);
            SeamProperties?.Refresh(entity);
            Attributes.Refresh(entity);

            // With no name argument, this raises a change notification for the caller member,
            // Refresh, and not for each section property.
            RaisePropertyChanged();
        }
        #endregion
    }
}
