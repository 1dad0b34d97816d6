/*
 * Shows one Nest of a project file in the product editor, using the no-name label when the nest's
 * name is blank or whitespace; selection changes are reported to the owning UiFile, which tracks
 * nest selection.
 */
using System;
using System.Reflection;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Controls;
using Workflow.Properties;

namespace Workflow.ProductCreate
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class UiNest : UiFileItem
    {
        public UiNest(UiFile parent, Nest nest) : base(parent)
        {
            Nest = nest;
            NestImageConfiguration = new UniformNestImageConfiguration(parent, nest);
        }

        public Nest Nest { get; }

        public Guid NestId => Nest.PersistentId;

        public string Name => string.IsNullOrWhiteSpace(Nest.Name) ? Resources.NoNameLabel : Nest.Name;

        public UniformNestImageConfiguration NestImageConfiguration { get; }

        /// <summary>
        /// Built anew on each read, so a drag carries the file's selected nests at that moment
        /// rather than an earlier list.
        /// </summary>
        public override object DropData => new SelectedNestList(Parent.Project, Parent.GetSelectedUiNests());

        protected override void OnSelectionChanged()
        {
            Parent.NestSelectionChanged();
        }
    }
}
