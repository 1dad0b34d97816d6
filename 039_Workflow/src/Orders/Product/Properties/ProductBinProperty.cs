/*
 * Wraps a product bin entry as an editable property. Input counts as valid only when it is not
 * null, empty or whitespace, and ToImmutable builds a new WorkflowProductBin record from the
 * current Value and Column.
 */
using System;
using System.Reflection;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Properties;

namespace Workflow.Orders.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class ProductBinProperty : Property
    {
        public ProductBinProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowProductBin property) : base(topLevel, parent, property)
        {
        }

        /// <summary>
        /// Whitespace-only input such as "   " is rejected, just like null or empty text.
        /// </summary>
        public override bool IsValid(string value) => !string.IsNullOrWhiteSpace(value);

        public override string ValueCriteria => Resources.ValueCriteriaCantBeEmpty;

        public override WorkflowProperty ToImmutable() => new WorkflowProductBin(Value, Column);

        public override string Nickname => Resources.BinId;

        /// <summary>
        /// The icon is requested at 16 by 16 pixels, and this instance, cast to IServiceProvider,
        /// is passed as the provider argument.
        /// </summary>
        public override object NicknameImageSource => BindImageExtension.Get("BinProperty", 16, 16, (IServiceProvider)this);

        public override string PropertyItemName => string.Empty;
    }
}
