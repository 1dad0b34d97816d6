/*
 * Wraps one nest belonging to a product file as a bindable item with a selection flag. It can be
 * built from a loaded nest or from a stored WorkflowNest snapshot whose nest may be absent, in
 * which case IsMissingNest is true and no image configuration exists. Path and file name queries
 * are passed on to the owning product file. GetImmutable turns the item back into a snapshot that
 * holds only the raw name and the id.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using Workflow.Data.Product;
using Workflow.ProductCreate.Interfaces;
using Workflow.Properties;

namespace Workflow.ProductCreate
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class MaterialNest : ObservableObject
    {
        private readonly IProductFile _parent;
        private readonly string _nestName;
        private bool _isSelected;

        public MaterialNest(IProductFile parent, Quaneren.Core.Nesting.Nest nest)
        {
            _parent = parent;
            Nest = nest;
            _nestName = nest.Name;
            NestId = nest.PersistentId;
            NestImageConfiguration = new UniformNestImageConfiguration(parent, nest);
        }

        public MaterialNest(IProductFile parent, WorkflowNest immutable)
        {
            _parent = parent;
            // Here Nest may be null, so the image configuration is created only when a nest exists
            // and otherwise stays null.
            _nestName = immutable.Name;
            NestId = immutable.NestId;
            Nest = immutable.Nest;
            if (Nest != null)
            {
                NestImageConfiguration = new UniformNestImageConfiguration(parent, Nest);
            }
        }

        public Quaneren.Core.Nesting.Nest Nest { get; }

        public string Name => string.IsNullOrWhiteSpace(_nestName) ? Resources.NoNameLabel : _nestName;

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        public Guid NestId { get; }

        public bool IsMissingNest => Nest == null;

        public string Path => _parent.GetFullPath();

        public string RelativePath => _parent.GetRelativePath();

        public string FileName => _parent.GetFileName();

        public UniformNestImageConfiguration NestImageConfiguration { get; }

        public WorkflowNest GetImmutable() => new WorkflowNest(_nestName, NestId);
    }
}
