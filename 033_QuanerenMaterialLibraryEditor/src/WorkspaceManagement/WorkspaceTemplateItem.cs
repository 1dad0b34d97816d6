using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core;

using Resources = Quaneren.MaterialLibrary.Editor.Properties.Resources;

namespace Quaneren.MaterialLibrary.Editor.WorkspaceManagement
{
    /// <summary>
    /// Represents a material item which is available in the template editor workspace.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class WorkspaceTemplateItem : TemplateItemBase
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="WorkspaceTemplateItem"/> class.
        /// </summary>
        /// <param name="context">The context in which the item is being instantiated.</param>
        /// <param name="template">The material template.</param>
        /// <param name="flags">The template item flags.</param>
        /// <param name="imageBytes">The image bytes used to generate the image stretched texture.</param>
        public WorkspaceTemplateItem(
            LibraryWindowContext context,
            MaterialTemplate template,
            TemplateItemFlags flags = TemplateItemFlags.AllowChangingId,
            byte[] imageBytes = null)
            : base(context, template, flags)
        {
            // The strip image is built once here from the given bytes, which may be null.
            UpdateTextureStripImage(imageBytes);
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc/>
        public override object DropData
        {
            get
            {
                // When several workspace items are selected, dragging any one of them carries the
                // whole selection; otherwise it carries only this item, even if that item is not
                // itself selected.
                var selectedItems = Context.WorkspaceMaterialCollection.Where(i => i.IsSelected).ToList();
                return selectedItems.Count > 1
                    ? (object)new WorkspaceTemplateItemCollection(selectedItems)
                    : this;
            }
        }

        /// <inheritdoc />
        public override string Name => Template.FriendlyName;

        /// <inheritdoc />
        public override Brush Brush => Template.Color.Brush;

        #endregion Properties

        #region Command Invoking

        /// <inheritdoc/>
        protected override void Remove()
        {
            // Only an explicit No cancels; any other result of the dialog goes on to remove the
            // material.
            if (UniformMessageBox.ShowConfirmation(string.Format(Resources.RemoveSelectedMaterialConfirmation, Template.MaterialId, Template.FriendlyName), MessageBoxButton.YesNo) ==
                MessageBoxResult.No)
            {
                return;
            }

            Context.RemoveMaterialFromWorkspace(this);
        }

        #endregion Command Invoking

        #region Command Verifying

        /// <inheritdoc/>
        protected override bool CanRemove()
        {
            return Context.CanRemoveMaterialFromWorkspace(this);
        }

        #endregion Command Verifying
    }
}
