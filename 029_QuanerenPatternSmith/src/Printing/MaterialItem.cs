using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// A material of the project in the print window's "Materials and nests" list, with its nests.
    /// IsIncluded is checked when all its nests are included, unchecked when none are and null
    /// when some are; setting it includes or excludes them all.
    /// </summary>
    public class MaterialItem : ObservableObject
    {
        private readonly PrintWindowContext _context;
        private bool _isExpanded;

        public MaterialItem(PrintWindowContext context, MaterialTemplate template, IEnumerable<Nest> nests, bool isExpanded)
        {
            _context = context;
            Template = template;
            _isExpanded = isExpanded;
            Nests = nests.Select((n, i) => new NestItem(this, n, i + 1)).ToList().AsReadOnly();
        }

        public MaterialTemplate Template { get; }

        public string Name => Template.FriendlyName;

        public ReadOnlyCollection<NestItem> Nests { get; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => Set(() => IsExpanded, ref _isExpanded, value);
        }

        public bool? IsIncluded
        {
            get
            {
                if (Nests.All(n => n.IsIncluded))
                {
                    return true;
                }
                if (Nests.Any(n => n.IsIncluded))
                {
                    return null;
                }
                return false;
            }
            set
            {
                var include = value == true;
                foreach (var nest in Nests)
                {
                    nest.SetIncluded(include);
                }
                OnIncludedChanged();
            }
        }

        internal void OnIncludedChanged()
        {
            RaisePropertyChanged(() => IsIncluded);
            _context.HasChanges = true;
        }
    }

    /// <summary>
    /// One nest of a material in the print window; only included nests get a page.
    /// </summary>
    public class NestItem : ObservableObject
    {
        private readonly MaterialItem _material;
        private bool _isIncluded = true;

        public NestItem(MaterialItem material, Nest nest, int number)
        {
            _material = material;
            Nest = nest;
            Number = number;
        }

        public Nest Nest { get; }

        public int Number { get; }

        public string Name => string.IsNullOrEmpty(Nest.Name) ? $"{Properties.Resources.Nest} {Number}" : Nest.Name;

        public bool IsIncluded
        {
            get => _isIncluded;
            set
            {
                if (SetIncluded(value))
                {
                    _material.OnIncludedChanged();
                }
            }
        }

        internal bool SetIncluded(bool value)
        {
            return Set(() => IsIncluded, ref _isIncluded, value);
        }
    }
}
