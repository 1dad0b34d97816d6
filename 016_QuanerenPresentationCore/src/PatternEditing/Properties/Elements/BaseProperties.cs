using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using IContextWithBindImage = Quaneren.Core.IContextWithBindImage;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.PatternEditing.Properties.Anchor;
using Quaneren.Presentation.Core.PatternEditing.Properties.Attributes;
using Quaneren.Presentation.Core.PatternEditing.Properties.Notches;
using Quaneren.Presentation.Core.PatternEditing.Properties.Part;
using Quaneren.Presentation.Core.PatternEditing.Properties.Seam;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements
{
    /// <summary>
    /// The base properties for all elements.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public abstract class BaseProperties : ObservableObject, IServiceProvider, IFocusable, IContextWithBindImage, IViewScrollable
    {
        private readonly IToolHost _host;
        private readonly EntityVisual _visual;
        private readonly Brush _toolBrush;
        private readonly string _toolName;

        private AllProperties _notches;
        private AnchorProperties _anchor;
        private SeamProperties _seam;
        private PartProperties _part;
        private AttributeProperties _attributes;

        /// <summary>
        /// Gets the element header.
        /// </summary>
        public abstract string Header { get; }

        /// <summary>
        /// Gets the geometry properties.
        /// </summary>
        public abstract Geometry Geometry { get; }

        /// <summary>
        /// Gets the relative resource path of the image.
        /// </summary>
        public abstract string ImageName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseProperties"/> class.
        /// </summary>
        /// <param name="host">The current tool host.</param>
        /// <param name="visual">The visual being edited.</param>
        protected BaseProperties(IToolHost host, EntityVisual visual)
        {
            if (host == null || visual == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            _host = host;
            _visual = visual;

            // Without a process tool for the layer, ToolBrush and ToolName stay null.
            var tool = this.Host.GetProcessTool(this.Visual.Entity.Layer);
            if (tool == null)
            {
                return;
            }

            _toolBrush = tool.Color.Brush;
            _toolName = tool.Name;
        }

        /// <summary>
        /// Cleans up this view model.
        /// </summary>
        public override void Cleanup()
        {
            // Geometry and Attributes are always cleaned up; Notches and Seam are null for
            // entities that are not continuous.
            this.Geometry.Cleanup();
            if (this.Notches != null)
            {
                this.Notches.Cleanup();
            }

            if (this.Seam != null)
            {
                this.Seam.Cleanup();
            }

            // Reading Attributes here creates it when it was never shown, only to clean it up.
            this.Attributes.Cleanup();

            base.Cleanup();
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>
        /// A service object of type <paramref name="serviceType"/>.-or- null if there is no service object of type <paramref name="serviceType"/>.
        /// </returns>
        public object GetService(Type serviceType)
        {
            // No services are offered; every request returns null.
            return null;
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        public IToolHost Host
        {
            get { return _host; }
        }

        /// <summary>
        /// Gets the visual entity being edited.
        /// </summary>
        public EntityVisual Visual
        {
            get { return _visual; }
        }

        /// <summary>
        /// Gets the width of the image.
        /// </summary>
        public virtual int ImageWidth
        {
            get { return 32; }
        }

        /// <summary>
        /// Gets the height of the image.
        /// </summary>
        public virtual int ImageHeight
        {
            get { return 32; }
        }

        /// <summary>
        /// Gets the brush used for paths on the tool's layer.
        /// </summary>
        public Brush ToolBrush
        {
            get { return _toolBrush; }
        }

        /// <summary>
        /// Gets the name of the tool for the entity.
        /// </summary>
        public string ToolName
        {
            get { return _toolName; }
        }

        /// <summary>
        /// Gets the notch properties.
        /// </summary>
        public AllProperties Notches
        {
            get
            {
                var e = this.Visual.Entity as ContinuousEntity;
                // Created lazily and only for continuous entities; other types get null, which
                // collapses the section.
                return e == null ? null : _notches ?? (_notches = new AllProperties(this.Host, this.Visual, null));
            }
        }

        /// <summary>
        /// Gets the header for notch Expander.
        /// </summary>
        public string NotchPropertiesHeader
        {
            get
            {
                var entity = this.Visual.Entity as ContinuousEntity;
                if (entity == null)
                {
                    return "Notches (not supported on element type)";
                }

                if (!entity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Notches.Notch))
                {
                    return "Notches [None]";
                }

                return "Notches";
            }
        }

        /// <summary>
        /// Gets the expanded state of the Expander
        /// </summary>
        public bool NotchPropertiesExpanded
        {
            get
            {
                var entity = Visual.Entity as ContinuousEntity;
                // The section opens by default only when the entity already has a notch.
                return entity != null && entity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Notches.Notch);
            }
        }

        /// <summary>
        /// Gets the visibility of the notch properties.
        /// </summary>
        public Visibility NotchPropertiesVisibility
        {
            get { return this.Notches == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Gets the anchor properties.
        /// </summary>
        public AnchorProperties Anchor
        {
            get
            {
                var e = this.Visual.Entity as ContinuousEntity;
                return e == null ? null : _anchor ?? (_anchor = new AnchorProperties(this.Host, this.Visual));
            }
        }

        /// <summary>
        /// Gets the header for anchor Expander.
        /// </summary>
        public string AnchorPropertiesHeader
        {
            get
            {
                var entity = this.Visual.Entity as ContinuousEntity;
                if (entity == null)
                {
                    return "Anchor (not supported on element type)";
                }

                if (!entity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Anchors.Anchor))
                {
                    return "Anchor [None]";
                }

                return "Anchor";
            }
        }

        /// <summary>
        /// Gets the expanded state of the Expander
        /// </summary>
        public bool AnchorPropertiesExpanded
        {
            get
            {
                var entity = Visual.Entity as ContinuousEntity;
                return entity != null && entity.DynamicEntities.Any(e => e is Quaneren.Core.Entities.Anchors.Anchor);
            }
        }

        /// <summary>
        /// Gets the visibility of the anchor properties.
        /// </summary>
        public Visibility AnchorPropertiesVisibility
        {
            get { return this.Anchor == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Gets the seam properties.
        /// </summary>
        public SeamProperties Seam
        {
            get
            {
                var e = this.Visual.Entity as ContinuousEntity;
                return e == null ? null : _seam ?? (_seam = new SeamProperties(this.Host, this.Visual));
            }
        }

        /// <summary>
        /// Gets the header for seam Expander.
        /// </summary>
        public string SeamPropertiesHeader
        {
            get
            {
                var entity = this.Visual.Entity as ContinuousEntity;
                if (entity == null)
                {
                    return "Seam (not supported on element type)";
                }

                if (!entity.HasSeam)
                {
                    return "Seam [None]";
                }

                return "Seam";
            }
        }

        /// <summary>
        /// Gets the expanded state of the Expander
        /// </summary>
        public bool SeamPropertiesExpanded
        {
            get
            {
                var entity = Visual.Entity as ContinuousEntity;
                return entity != null && entity.HasSeam;
            }
        }

        /// <summary>
        /// Gets the visibility of the seam properties.
        /// </summary>
        public Visibility SeamPropertiesVisibility
        {
            get { return this.Seam == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Gets the part properties.
        /// </summary>
        public PartProperties Part
        {
            get
            {
                // An entity with no part template, or only whitespace, has no part section.
                return string.IsNullOrWhiteSpace(this.Visual.Entity.PartTemplateId) ? null : _part ?? (_part = new PartProperties(this.Host, this.Visual));
            }
        }

        /// <summary>
        /// Gets the header for part Expander.
        /// </summary>
        public string PartPropertiesHeader
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.Visual.Entity.PartTemplateId))
                {
                    return "Part";
                }

                return "Part [None]";
            }
        }

        /// <summary>
        /// Gets the expanded state of the Expander
        /// </summary>
        public bool PartPropertiesExpanded
        {
            get { return !string.IsNullOrWhiteSpace(this.Visual.Entity.PartTemplateId); }
        }

        /// <summary>
        /// Gets the attribute properties.
        /// </summary>
        public AttributeProperties Attributes
        {
            get { return _attributes ?? (_attributes = new AttributeProperties(this.Host, this.Visual)); }
        }

        #region IFocusable

        /// <summary>
        /// Focuses this instance.
        /// </summary>
        public virtual void Focus()
        {
            // The panel has no focus target of its own; focus is handed to the geometry section.
            if (this.Geometry != null)
            {
                this.Geometry.Focus();
            }
        }

        /// <summary>
        /// Focuses this instance.
        /// </summary>
        /// <param name="state">The state to store.</param>
        public void Focus(object state)
        {
            if (this.Geometry != null)
            {
                this.Geometry.Focus(state);
            }
        }

        /// <summary>
        /// Occurs when this instance requests to be focused.
        /// </summary>
        public event EventHandler FocusRequested;

        #endregion

        #region IViewScrollable

        /// <summary>
        /// Gets a flag indicating whether or not scrolling is enabled.
        /// </summary>
        public virtual bool IsEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a flag indicating whether or not to enable scrolling.
        /// </summary>
        public bool IsScrollingEnabled
        {
            get { return true; }
        }

        #endregion
    }
}
