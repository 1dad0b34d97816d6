/*
 * Holds settings that decide whether an entity counts toward a perimeter: a flag that requires
 * continuous entities, plus lists of excluded layers and excluded process types.
 * EntityIsEligibleForPerimeter reads only the flag and the layer list; here the process types are
 * only stored, combined and printed. The With and Without methods leave the instance unchanged:
 * they copy its lists, edit the copies and build a new instance. Layers are matched by Id through
 * one shared comparer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;

namespace Quaneren.Core
{
    [Serializable]
    [DataContract(Name = "PerimeterOptions", Namespace = "http://quaneren.com/xml", IsReference = true)]
    [Obfuscation(Exclude = true)]
    public class PerimeterOptions
    {
        private static LayerComparer _layerComparer;
        private static LayerComparer LayerComparer => _layerComparer ?? (_layerComparer = new LayerComparer());

        /// <summary>
        /// The data contract serializer fills these fields directly without calling a constructor,
        /// so stored data does not pass through the null handling below.
        /// </summary>
        [DataMember(Name = "ExclusiveLayers", Order = 10)]
        private readonly ReadOnlyCollection<Layer> _exclusiveLayers;

        [DataMember(Name = "ExclusiveProcessTypes", Order = 20)]
        private readonly ReadOnlyCollection<ProcessType> _exclusiveProcessTypes;

        [DataMember(Name = "ContinuousEntityCheck", Order = 30)]
        private readonly bool _continuousEntityCheck;

        public PerimeterOptions(bool continuousEntityCheck = true) : this(continuousEntityCheck, null, null)
        {
        }

        public PerimeterOptions(bool continuousEntityCheck, IEnumerable<Layer> exclusiveLayers,
            IEnumerable<ProcessType> exclusiveProcessTypes)
        {
            _continuousEntityCheck = continuousEntityCheck;
            // A null argument becomes an empty list. A non-null argument is copied, so later
            // changes to the caller's sequence do not reach this instance.
            _exclusiveLayers = exclusiveLayers != null
                ? exclusiveLayers.ToList().AsReadOnly()
                : new List<Layer>().AsReadOnly();
            _exclusiveProcessTypes = exclusiveProcessTypes != null
                ? exclusiveProcessTypes.ToList().AsReadOnly()
                : new List<ProcessType>().AsReadOnly();
        }

        public virtual bool EntityIsEligibleForPerimeter(Entity entity)
        {
            // With the check on, only continuous entities not flagged as excluded qualify, and one
            // on an excluded layer still qualifies when it has a seam. With the check off, any
            // entity qualifies unless its layer is excluded.
            if (_continuousEntityCheck)
            {
                if (!(entity is ContinuousEntity continuousEntity) || continuousEntity.ExcludeFromPerimeter)
                    return false;

                return !_exclusiveLayers.Contains(continuousEntity.Layer, LayerComparer) ||
                       continuousEntity.HasSeam;
            }

            return !_exclusiveLayers.Contains(entity.Layer, LayerComparer);
        }

        public virtual PerimeterOptions WithExclusives(IEnumerable<Layer> layers, IEnumerable<ProcessType> processTypes)
        {
            var newExclusiveLayers = _exclusiveLayers.ToList();
            // The layers are materialized once because they are enumerated twice, by the removal
            // loop and by the concat below. The layers argument must not be null here, unlike in
            // WithoutExclusives.
            var listOfLayers = layers as IList<Layer> ?? layers.ToList(); 
            // Removing stored layers with a matching Id before appending the given ones lets an
            // incoming layer replace a stored one. For example, stored A with Id 3 plus given B
            // with Id 3 leaves only B.
            foreach (var layer in listOfLayers)
            {
                var existingLayerIndex = newExclusiveLayers.IndexOf(layer, LayerComparer);
                if (existingLayerIndex >= 0)
                {
                    newExclusiveLayers.RemoveAt(existingLayerIndex);
                }
            }
            var newExclusiveProcessTypes = processTypes == null ? _exclusiveProcessTypes.ToList() : _exclusiveProcessTypes.Concat(processTypes).Distinct().ToList();
            
            newExclusiveLayers = newExclusiveLayers.Concat(listOfLayers).Distinct().ToList();

            return new PerimeterOptions(_continuousEntityCheck, newExclusiveLayers, newExclusiveProcessTypes);
        }

        public virtual PerimeterOptions WithoutExclusives(IEnumerable<Layer> layers, IEnumerable<ProcessType> processTypes)
        {
            var newExclusiveLayers = _exclusiveLayers.ToList();

            if (layers != null)
            {
                foreach (var layer in layers)
                {
                    var existingLayerIndex = newExclusiveLayers.IndexOf(layer, LayerComparer);
                    if (existingLayerIndex >= 0)
                    {
                        newExclusiveLayers.RemoveAt(existingLayerIndex);
                    }
                }
            }

            // Except compares process types by their default equality and also drops duplicates.
            var newExclusiveProcessTypes = processTypes == null ? _exclusiveProcessTypes.ToList() : _exclusiveProcessTypes.Except(processTypes).Distinct().ToList();

            return new PerimeterOptions(_continuousEntityCheck, newExclusiveLayers, newExclusiveProcessTypes);
        }

        public virtual PerimeterOptions WithContinuousEntityCheck(bool continuousEntityCheck)
        {
            return new PerimeterOptions(continuousEntityCheck, _exclusiveLayers, _exclusiveProcessTypes);
        }

        public ReadOnlyCollection<Layer> ExclusiveLayers => _exclusiveLayers;
        public ReadOnlyCollection<ProcessType> ExclusiveProcessTypes => _exclusiveProcessTypes;
        public bool ContinuousEntityCheck => _continuousEntityCheck;

        /// <summary>
        /// Everything turns the continuous check off and excludes nothing, while OnlyContinuous
        /// keeps the default check on. Each read builds a new instance.
        /// </summary>
        public static PerimeterOptions Everything => new PerimeterOptions(false);
        public static PerimeterOptions OnlyContinuous => new PerimeterOptions();

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"ContinuousEntityCheck: {ContinuousEntityCheck}");
            sb.AppendLine("Layers:");
            foreach (var layer in _exclusiveLayers)
            {
                sb.AppendLine(layer.Id + ": " + layer.Name);
            }
            
            sb.AppendLine("Process Types:");
            foreach (var processType in _exclusiveProcessTypes)
            {
                sb.AppendLine($"{processType}");
            }

            return sb.ToString();
        }
    }
}
