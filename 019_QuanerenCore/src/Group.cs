/*
 * Immutable, data-contract-serialized record of a named, colored group that lists its member items
 * by Guid. Changes go through With, AddItems and RemoveItems, each of which builds a new Group
 * with the same Id. Only the five data-member fields are serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Core
{
    [System.Reflection.Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://vendor.example/xml")]
    [System.Diagnostics.DebuggerDisplay("{Name}, Item count: {Items.Count}, ID: {Id}")]
    public class Group : ObservableObject
    {
        [DataMember(Name = "Id")]
        readonly Guid _id;
        [DataMember(Name = "Name")]
        readonly string _name;
        [DataMember(Name = "ProjectionLabel")]
        readonly string _projectionLabel;
        [DataMember(Name = "Color")]
        readonly HSLColor _color;
        [DataMember(Name = "Items")]
        readonly List<Guid> _items;

        public Guid Id => _id;
        public string Name => _name;
        public string ProjectionLabel => _projectionLabel;
        public HSLColor Color => _color;
        public IReadOnlyCollection<Guid> Items => _items;

        public Group(Guid id, string name, string projectionLabel, HSLColor color, List<Guid> items)
        {
            _id = id;
            _name = name;
            _projectionLabel = projectionLabel;
            _color = color;
            _items = items;
        }

        public Group AddItems(params Guid[] items)
        {
            // Keeps first-seen order and drops duplicates: items [A, B] plus (B, C) give [A, B,
            // C].
            return With(items: _items.Concat(items).Distinct().ToList());
        }

        public Group RemoveItems(params Guid[] items)
        {
            // Except also collapses any duplicates already in the list, besides removing the given
            // items.
            return With(items: _items.Except(items).ToList());
        }

        /// <summary>
        /// A null argument keeps the current value, so no field can be cleared to null this way.
        /// When items is null, the new Group reuses the same list instance. IsChecked and
        /// SetCommand are not copied, so the returned Group starts unchecked and with no command.
        /// </summary>
        public Group With(string name = null, string projectionLabel = null, 
                          HSLColor color = null, List<Guid> items = null)
        {
            return new Group(_id, name ?? _name, projectionLabel ?? _projectionLabel, 
                             color ?? _color, items ?? _items);
        }

        bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { Set(() => IsChecked, ref _isChecked, value); }
        }

        public RelayCommand<Group> SetCommand { get; set; }
    }
}
