using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// PatternTextReplacement class, in ProductView this shows all properties that create a common
    /// TextReplacementProperty
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class MaterialPatternsTextReplacement : MaterialPatternsBaseProperty<TextReplacementProperty>
    {
        /// <summary>
        /// Id selects which text replacement properties of the patterns belong to this group.
        /// </summary>
        public MaterialPatternsTextReplacement(IProductMaterial parent, Guid id) : base(parent, Workflow.Properties.Resources.CsvTextReplacement)
        {
            Id = id;
        }

        /// <summary>
        /// Gets the ID for the custom property used to group together all WorkflowTextReplacementPropertys that
        /// require a common TextReplacementProperty
        /// </summary>
        public Guid Id { get; }
        
        /// <inheritdoc />
        public override bool ReadFromOrder
        {
            set
            {
                base.ReadFromOrder = value;
                // ReadFromOrder is raised here as well as CanSelectDefaultValue, because the
                // group's CanSelectDefaultValue depends on it.
                RaisePropertyChanged(() => ReadFromOrder);
                RaisePropertyChanged(() => CanSelectDefaultValue);
            }
            get => base.ReadFromOrder;
        }
        
        /// <summary>
        /// Gets or sets the custom replacement tag used for the grouped text replacement values.
        /// </summary>
        public string CustomReplacementTag
        {
            get
            {
                var properties = GetPatternProperties();
                var r = properties.Select(p => p.CustomReplacementTag).Distinct().ToList();
                // The result is null when the grouped tags differ or the group is empty.
                // ReplacementText then falls to the empty string.
                return r.Count == 1 ? r[0] : null;
            }
            set
            {
                foreach (var prop in GetPatternProperties())
                {
                    prop.CustomReplacementTag = value;
                }
                // Each pattern property raises its own events. The combined getters on this object
                // change too, so they are raised here.
                RaisePropertyChanged(() => CanSelectDefaultValue);
                RaisePropertyChanged(() => ReplacementText);
            }
        }

        /// <summary>
        /// Gets the substituted text from the custom replacement tag
        /// </summary>
        public string ReplacementText => TextReplacementProperty.GetReplacementText(CustomReplacementTag);

        /// <summary>
        /// If false, one of the built-in options is the group's tag and no default value can be
        /// given, as for a single <see cref="TextReplacementProperty"/>.
        /// </summary>
        public bool CanSelectDefaultValue => ReadFromOrder || !Values.Contains(CustomReplacementTag);

        /// <inheritdoc />
        public IEnumerable<string> ReplacementTags => Columns.Concat(Values);

        /// <inheritdoc />
        public IEnumerable<string> Values => Workflow.Resources.Constants.TextReplacementValues;

        /// <inheritdoc />
        public override bool IncludeInImmutable => false;

        /// <inheritdoc />
        public override WorkflowProperty ToImmutable()
        {
            // IncludeInImmutable is false, so this is not converted. Each pattern's
            // TextReplacementProperty produces its own immutable entry.
            throw new InvalidOperationException("This property should never be included in the immutable model.");
        }

        /// <inheritdoc />
        public override ColumnType ColumnType => ColumnType.TextReplacementColumn;

        /// <inheritdoc />
        public override string Nickname => Workflow.Properties.Resources.TextReplacement;

        /// <inheritdoc />
        public override string ImageName => "Text";

        /// <inheritdoc />
        protected override void Remove()
        {
            // This passes itself so the material can find and drop this particular group, since a
            // material may hold several groups.
            MaterialParent.RemoveTextReplacementProperty(this);
        }

        /// <inheritdoc />
        public override bool CanRemove => true;

        /// <inheritdoc />
        public override void RaisePropertiesChanged()
        {
            // The base call clears the cache first, so the extra getters below re-read the pattern
            // list.
            base.RaisePropertiesChanged();
            RaisePropertyChanged(() => CustomReplacementTag);
            RaisePropertyChanged(() => CanSelectDefaultValue);
            RaisePropertyChanged(() => ReplacementText);
        }

        /// <inheritdoc />
        protected override IEnumerable<TextReplacementProperty> GetPatternProperties()
        {
            // The cached list holds every TextReplacementProperty of the material. The group
            // filter is applied on each call, so a changed GroupId is picked up without clearing
            // the cache.
            return base.GetPatternProperties().Where(p => p.GroupId == Id);
        }
    }
}
