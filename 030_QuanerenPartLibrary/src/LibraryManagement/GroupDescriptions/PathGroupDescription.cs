/*
 * Groups items by a property whose value is a sequence of PartGroup. GroupNameFromItem wraps each
 * item's sequence in a new PathGroupDescription that serves as the group name. NamesMatch treats
 * two such names as one group when their sequences hold equal groups in the same order.
 */
using Quaneren.Core.Entities.Parts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Quaneren.PartLibrary.LibraryManagement.GroupDescriptions
{
    public class PathGroupDescription : PropertyGroupDescription
    {
        private readonly IEnumerable<PartGroup> _path;

        public PathGroupDescription(string propertyName)
            : base(propertyName)
        { }

        /// <summary>
        /// The protected constructor makes a group name that carries a path. The public one is for
        /// the description itself and leaves Path null.
        /// </summary>
        protected PathGroupDescription(string propertyName, IEnumerable<PartGroup> path)
            : base(propertyName)
        {
            _path = path;
        }

        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            // Items whose property value is not an IEnumerable<PartGroup>, null included, get a
            // null group name.
            if (base.GroupNameFromItem(item, level, culture) is IEnumerable<PartGroup> value)
            {
                return new PathGroupDescription(PropertyName, value);
            }

            return null;
        }

        /// <summary>
        /// Names that are not both PathGroupDescription instances match only when equal; otherwise
        /// both must have a non-null Path, or the comparison throws.
        /// </summary>
        public override bool NamesMatch(object groupName, object itemName)
        {
            if (!(groupName is PathGroupDescription g) || !(itemName is PathGroupDescription i))
            {
                return Equals(groupName, itemName);
            }
            // SequenceEqual compares element by element with default equality, so paths [A, B] and
            // [A, B] match, while [A, B] and [B, A] do not.
            return g.Path.SequenceEqual(i.Path);
        }

        public IEnumerable<PartGroup> Path => _path;
    }
}
