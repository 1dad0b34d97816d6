using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Editor.Grouping;

namespace Quaneren.MaterialLibrary.Editor.LibraryManagement
{
    /// <summary>
    /// Represents a material of the selected library group, made from the basic material data the
    /// server sends (id, name, colour, hide flag and texture strip, tab separated).
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class LibraryTemplateItem : TemplateItemBase
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="LibraryTemplateItem"/> class.
        /// </summary>
        /// <param name="context">The context in which the item is being instantiated.</param>
        /// <param name="groupItem">The group the material belongs to.</param>
        /// <param name="data">The basic material data, tab separated.</param>
        public LibraryTemplateItem(LibraryWindowContext context, MaterialGroupItem groupItem, string data)
            : base(context, Library.GetMaterialTemplate(data))
        {
            GroupItem = groupItem;

            // The fifth field is the texture strip as Base64, or the empty-data marker.
            var fields = data.Split('\t');
            var imageData = fields.Length > 4 ? fields[4] : NamedPipeApiBase.EmptyData;
            UpdateTextureStripImage(imageData.Equals(NamedPipeApiBase.EmptyData) ? null : Convert.FromBase64String(imageData));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the group the material belongs to.
        /// </summary>
        public MaterialGroupItem GroupItem { get; }

        /// <inheritdoc/>
        public override object DropData
        {
            get
            {
                // When several materials are selected, dragging any one of them carries the whole
                // selection; otherwise it carries only this item.
                var selectedItems = Context.MaterialCollection.Where(i => i.IsSelected).ToList<TemplateItemBase>();
                return selectedItems.Count > 1
                    ? (object)new LibraryTemplateItemCollection(selectedItems)
                    : this;
            }
        }

        /// <inheritdoc />
        public override string Name => Template.FriendlyName;

        /// <inheritdoc />
        public override Brush Brush => Template.Color.Brush;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Takes the id, name, colour, hide flag and texture strip another client gave the
        /// material.
        /// </summary>
        public void RebuildBasicTemplate(MaterialUpdatedData data)
        {
            Template = Library.GetMaterialTemplate($"{data.NewMaterialId}\t{data.MaterialName}\t{data.Color.ToRGBHexString()}\t{data.IsHide}");
            SetPropertiesFromTemplate();
            UpdateTextureStripImage(data.TextureStripImageBytes);
        }

        #endregion Methods

        #region Command Invoking

        /// <inheritdoc/>
        protected override void Remove()
        {
            Context.RemoveMaterial(this);
        }

        /// <inheritdoc/>
        protected override bool CanRemove()
        {
            return Context.CanRemoveMaterial(this);
        }

        #endregion Command Invoking
    }
}
