using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.Properties;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// PatternTextReplacement class
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class TextReplacementProperty : PatternProperty
    {
        private string _customReplacementTag;

        public TextReplacementProperty(WorkflowTextReplacementProperty property, IMaterialPattern parent) : base(property, parent)
        {
            // The field is set directly, so building the property raises no change events and does
            // not tell the parent about changes.
            _customReplacementTag = property.CustomReplacementTag;
        }

        /// <summary>
        /// Gets or sets the ID for the group of properties that share the same CustomReplacementTag
        /// </summary>
        public Guid GroupId { get; set; }
        
        /// <inheritdoc />
        public override bool ReadFromOrder
        {
            get => base.ReadFromOrder;
            set
            {
                base.ReadFromOrder = value;
                // CanSelectDefaultValue depends on ReadFromOrder, so the widget state is
                // refreshed.
                RaisePropertyChanged(() => CanSelectDefaultValue);
            }
        }

        /// <summary>
        /// Gets or sets the selected custom replacement tag used for this text replacement value.
        /// </summary>
        public string CustomReplacementTag
        {
            get => _customReplacementTag;
            set
            {
                // The early return keeps the parent from being told of a change when the tag is
                // unchanged.
                if (_customReplacementTag == value) return;
                Set(() => CustomReplacementTag, ref _customReplacementTag, value);
                RaisePropertyChanged(() => CanSelectDefaultValue);
                RaisePropertyChanged(() => ReplacementText);
                // The parent is notified only after the field and the dependent properties have
                // been updated, so handlers see the new tag.
                Parent.OnChangesMade();
                Parent.OnPropertyChanged(this, PropertyChangedType.Updated);
            }
        }

        /// <summary>
        /// Gets the substituted text from the custom replacement tag
        /// </summary>
        public string ReplacementText => GetReplacementText(_customReplacementTag);

        /// <inheritdoc />
        public IEnumerable<string> ReplacementTags => Columns.Concat(Values);

        /// <inheritdoc />
        public IEnumerable<string> Values => Workflow.Resources.Constants.TextReplacementValues;

        /// <summary>
        /// Gets a value indicating whether the value is one of the built-in replacements.
        /// If false, one of the built-in options was selected and you cannot specify a default value,
        /// In that case widget should be disabled, and the underlying value zeroed out
        /// </summary>
        public bool CanSelectDefaultValue => ReadFromOrder || !Values.Contains(_customReplacementTag);

        /// <inheritdoc />
        public override WorkflowProperty ToImmutable()
        {
            // The tag is carried into the immutable model together with column, value and
            // ReadFromOrder.
            return new WorkflowTextReplacementProperty(Column, Value, ReadFromOrder, CustomReplacementTag);
        }

        /// <inheritdoc />
        public override ColumnType ColumnType => ColumnType.TextReplacementColumn;

        /// <inheritdoc />
        public override string Nickname => Workflow.Properties.Resources.TextReplacement;

        /// <inheritdoc />
        public override string ImageName => "Text";

        /// <summary>
        /// Gets the corresponding replacement text for a specific custom replacement tag
        /// </summary>
        /// <param name="customReplacementTag">The custom replacement tag to use to find relevant text to replace</param>
        /// <returns>The replacement text</returns>
        public static string GetReplacementText(string customReplacementTag)
        {
            // The tag must match exactly, including case and brackets. A null or unknown tag
            // returns the empty string.
            switch (customReplacementTag)
            {
                case "[DATE]":
                    return Workflow.Properties.Resources.CurrentDate;
                case "[TIME]":
                    return Workflow.Properties.Resources.CurrentTime;
                case "[PNAME]":
                    return Workflow.Properties.Resources.PatternName;
                case "[SFNAME]":
                    return Workflow.Properties.Resources.ShortFileName;
                case "[LFNAME]":
                    return Workflow.Properties.Resources.LongFileName;
                default:
                    return string.Empty;
            }
        }
    }
}
