/*
 * Represents one tag as a filter that can be switched on or off over a product list. Both toggling
 * and removal are reported back to the owning IProducts, which does the actual filtering and
 * removal.
 */
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using Workflow.Composition;
using Workflow.Data.Product;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate
{
    [Obfuscation(Exclude = true)]
    public class ProductsFilter : ObservableObject
    {
        private readonly IProducts _parent;
        private bool _enabled;

        private RelayCommand _removeCommand;

        public string Name { get; }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Only a real change notifies the parent and raises PropertyChanged, so setting
                // the same value twice triggers no refiltering; the parent is told before bound
                // views are.
                if (_enabled != value)
                {
                    _enabled = value;
                    _parent.FilterChanged(this);
                    RaisePropertyChanged(() => Enabled);
                }
            }
        }

        public RelayCommand RemoveCommand =>
            _removeCommand ?? (_removeCommand = new RelayCommand(Remove, false));

        public ProductsFilter(IProducts parent, string tag)
        {
            _parent = parent;
            Name = tag;
            _enabled = false;
        }

        private void Remove()
        {
            _parent.RemoveProductTag(this);
        }
    }
}
