/*
 * A read-only tag name tied to the Product it belongs to; its remove command is created on first
 * access and then reused, and it hands this tag back to that Product's RemoveProductTag.
 */
using System.Reflection;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;

namespace Workflow.ProductCreate
{
    /// <summary>
    /// A search tag of the edited product.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ProductTag : ObservableObject
    {
        private readonly Product _parent;
        private RelayCommand _removeCommand;

        public ProductTag(Product parent, string name)
        {
            _parent = parent;
            Name = name;
        }

        public string Name { get; }

        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(() => _parent.RemoveProductTag(this)));
    }
}
