/*
 * Groups notches with the continuous entity they belong to, along with optional per-notch
 * distances and a length.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Presentation.Pattern
{
    public class NotchBundle
    {
        public NotchBundle(ContinuousEntity entity, IEnumerable<Notch> notches, Dictionary<Notch, double> distances = null, double? length = null)
        {
            // A null entity throws ArgumentNullException.
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            // The notches are enumerated once into a read-only copy; a null sequence throws from
            // ToList.
            Notches = notches.ToList().AsReadOnly();
            // Stored by reference and may be null.
            Distances = distances;
            // A missing length becomes 0.
            Length = length ?? 0;
        }

        public ContinuousEntity Entity { get; }
        public ReadOnlyCollection<Notch> Notches { get; }
        public Dictionary<Notch, double> Distances { get; }
        public double Length { get; }
    }
}
