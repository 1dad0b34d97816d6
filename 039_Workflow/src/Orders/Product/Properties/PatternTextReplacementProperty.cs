/*
 * Holds the text that replaces a tag in one pattern of an order line. Any text is valid, so no
 * criteria are shown. The custom replacement tag is copied from the saved property and written
 * back unchanged by ToImmutable.
 */
using System.Reflection;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;

namespace Workflow.Orders.Product.Properties
{
    [Obfuscation(Exclude = true)]
    public sealed class PatternTextReplacementProperty : PatternProperty
    {
        public PatternTextReplacementProperty(IPropertyTopLevel topLevel, IPropertyParent parent,
            WorkflowTextReplacementProperty property, string patternName)
            : base(topLevel, parent, property, patternName)
        {
            CustomReplacementTag = property.CustomReplacementTag;
        }

        public string CustomReplacementTag { get; }

        public override string ValueCriteria => string.Empty;

        public override string Nickname => global::Workflow.Properties.Resources.TextReplacement;

        public override object NicknameImageSource => BindImageExtension.Get("Text", 16, 16, this);

        /// <summary>
        /// Any text can replace a tag.
        /// </summary>
        public override bool IsValid(string value) => true;

        public override WorkflowProperty ToImmutable()
        {
            // This constructor takes the column before the value, unlike the other properties.
            return new WorkflowTextReplacementProperty(Column, Value, ReadFromOrder, CustomReplacementTag);
        }
    }
}
