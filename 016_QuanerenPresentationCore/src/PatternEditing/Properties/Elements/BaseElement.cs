using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using IContextWithBindImage = Quaneren.Core.IContextWithBindImage;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Parts;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.PatternEditing.Tools;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements
{
    /// <summary>
    /// This class is a base view-model for any number of data controls that represent the
    /// list of elements in a given part or group along with editable properties.
    /// </summary>
    /// <remarks>
    /// 	<para>Note: All properties must be exposed via public properties, otherwise
    /// they will not be preserved in copy/paste operations.</para>
    ///     
    ///     Currently this class is a convenient way to marshal the mouse events to the view
    ///     model and handle behavior in there.
    /// </remarks>             
    [Obfuscation(Exclude = true)]
    public abstract class BaseElement : ObservableObject, IContextWithBindImage, IMouseNotifications
    {
        #region Private members

        private readonly IToolHost _host;

        private readonly Entity _entity;

        private bool _isSelected;

        #endregion

        #region Construction/Destruction

        protected BaseElement(IToolHost host, Entity entity)
        {
            // Both dependencies are required, since every display property reads the tool map or
            // the entity.
            if (host == null)
                throw new ArgumentNullException("host");
            if (entity == null)
                throw new ArgumentNullException("entity");

            this._host = host;
            this._entity = entity;
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Gets a shared reference to the tool host in which we were created.
        /// </summary>
        public IToolHost Host
        {
            get { return this._host; }
        }

        /// <summary>
        /// Gets a shared reference to the <see cref="Entity"/> for which
        /// we are displaying the properties.
        /// </summary>
        public Entity Entity
        {
            get { return this._entity; }
        }

        /// <summary>Gets the tool name.</summary>
        public string ToolName
        {
            // An entity whose layer has no tool mapping shows a placeholder name instead of
            // throwing.
            get { return this._host.ToolMap.ContainsKey(this._entity.Layer)
                ? this._host.ToolMap[this._entity.Layer].Name : "Invalid Tool Mapping"; }
        }

        public Brush ToolBrush
        {
            // Falls back to black when the layer has no tool mapping.
            get { return this._host.ToolMap.ContainsKey(this._entity.Layer)
                ? this._host.ToolMap[this._entity.Layer].Color.Brush : Brushes.Black; }
        }

        /// <summary>
        /// Gets the name of the image to show.
        /// </summary>
        public abstract string ImageName { get; }

        /// <summary>
        /// Gets the width of the image we should display for this element.
        /// </summary>
        public virtual int ImageWidth { get { return 16; } }

        /// <summary>
        /// Gets the height of the image we should display for this element.
        /// </summary>
        public virtual int ImageHeight { get { return 16; } }

        /// <summary>
        /// Gets the part template that maps to the Entity via the PartTemplateID.
        /// </summary>
        /// <returns>
        /// Returns the part template that maps to the entity, using its ID.  If the
        /// target entity does not have a PartTemplateID, the method returns null.
        /// </returns>
        public PartTemplate PartTemplate
        {
            get
            {
                PartTemplate template = null;

                // Blank or whitespace template ids skip the library lookup and yield null.
                if (!String.IsNullOrWhiteSpace(this._entity.PartTemplateId))
                {
                    template = LibraryManager.Default.Library.Root.GetPart(this._entity.PartTemplateId);
                }

                return template;
            }
        }

        /// <summary>
        /// Gets the part icon that maps to the Entity through its PartTemplateID.
        /// </summary>
        /// <returns>
        /// Returns the part icon associated with the Entity via its PartTemplateID,
        /// through the part library manager.  If the target entity does not have a
        /// PartTemplateID, the method returns null.
        /// </returns>
        public ImageSource PartImageSource
        {
            get
            {
                ImageSource iconStream = null;

                if (!String.IsNullOrWhiteSpace(this._entity.PartTemplateId))
                {
                    // Searches every group member, so the cost grows with the library; the first
                    // member with a matching template decides the icon.
                    PartGroupMember member = LibraryManager.Default.Library.Root.GetAllGroupMembers()
                        .FirstOrDefault(m => m.Template.UniqueId == this._entity.PartTemplateId);

                    if (member != null)
                    {
                        iconStream = LibraryManager.Default.GetIcon(member.Group.IconGuid.ToString());
                    }
                }

                return iconStream;
            }
        }

        /// <summary>
        /// Selects (IsSelected) or deselects the graphical repsentation of this element.
        /// </summary>
        /// <param name="isSelected">
        /// Highlight the element in the document window if true.  False otherwise.
        /// </param>
        /// <param name="showProperties">
        /// If true, the properties window for the corresponding entity visual is shown.
        /// </param>
        private void ActivateVisual(bool isSelected, bool showProperties = false)
        {
            // Matched by reference to the entity, not by equality; if no interactable visual
            // refers to it, nothing happens.
            EntityVisual visual = this._host.Visuals.Interactable.FirstOrDefault(v => v.Entity.References(this._entity));
            if (visual == null)
                return;

            // Update the "are we highlighted" switch on the document.
            visual.IsSelected = isSelected;

            // Hover only changes highlighting; the properties window opens only on a request such
            // as a double-click.
            if (!showProperties) return;

            // Elements that show errors never open their properties window.
            if (this.ErrorsVisibility == Visibility.Visible)
            {
                UniformMessageBox.ShowError("Can not show the properties of this element which contains invalid data.\nPlease remove the element.", MessageBoxButton.OK);

                return;
            }

            Launcher.ShowElementProperties(this.Host, visual);
        }

        /// <summary>Gets or sets a value indicating whether this <see cref="BaseElement"/> is selected.</summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                // The document highlight follows the list selection, so selecting here also
                // highlights in the drawing.
                this.Set(() => IsSelected, ref this._isSelected, value);

                // Update the corresponding entity.
                this.ActivateVisual(value);
            }
        }

        /// <summary>Gets the errors panel visibility.</summary>
        public virtual Visibility ErrorsVisibility { get { return Visibility.Collapsed; } }

        /// <summary><para>Handler to process Mouse Enter events. </para> Remarks: All mouse notifications are self contained. </summary>
        public void OnMouseEnter(MouseEventArgs e)
        {
            this.ActivateVisual(true);
        }

        /// <summary><para>Handler to process Mouse Leave events. </para> Remarks: All mouse notifications are self contained. </summary>
        public void OnMouseLeave(MouseEventArgs e)
        {
            // On leave, the highlight returns to the list selection rather than being cleared, so
            // selected elements stay highlighted.
            this.ActivateVisual(this._isSelected);
        }

        /// <summary><para>Handler to process double-clicks. </para> Remarks: All mouse notifications are self contained. </summary>
        public void OnDoubleClick(MouseButtonEventArgs e)
        {
            // Only a left double-click opens properties.
            if (e.ChangedButton != MouseButton.Left)
                return;

            this.ActivateVisual(true, showProperties: true);
        }

        /// <summary>Gets or sets a value indicating whether [enable mouse events].</summary>
        public bool EnableMouseEvents { get; set; } = true;

        #endregion
    }
}
