/*
 * Describes a seam with a layer, a width and a style at each end, as an immutable value. Each With
 * method and Reverse return a new instance. Two seams are equal when their layers and styles match
 * and their widths differ by less than 0.01. ConvertSeamsToEntities turns the seams of given
 * entities into separate entities. It then strips each original entity to a zero-width seam with
 * no notches and merges any entities that can be repaired.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities;

[Serializable]
[DataContract(Namespace = "http://entities.example/xml/entities")]
[DebuggerDisplay("{DebuggerDisplay,nq}")]
[System.Reflection.Obfuscation(Exclude = true)]
public class Seam
{
    /// <summary>
    /// The fields are readonly and set only in the four-argument constructor; the DataMember names
    /// fix their serialized element names.
    /// </summary>
    [DataMember(Name = "Layer")]
    readonly Layer _layer;

    [DataMember(Name = "Width")]
    readonly double _width;

    [DataMember(Name = "StartStyle")]
    readonly SeamStyle _startStyle;

    [DataMember(Name = "EndStyle")]
    readonly SeamStyle _endStyle;

    public Layer Layer => _layer;
    public virtual Seam WithLayer(Layer layer) => new(layer, Width, StartStyle, EndStyle);

    public double Width => _width;
    public virtual Seam WithWidth(double width) => new(Layer, width, StartStyle, EndStyle);

    public SeamStyle StartStyle => _startStyle;
    public virtual Seam WithStartStyle(SeamStyle startStyle) => new(Layer, Width, startStyle, EndStyle);

    public SeamStyle EndStyle => _endStyle;
    public virtual Seam WithEndStyle(SeamStyle endStyle) => new(Layer, Width, StartStyle, endStyle);

    /// <summary>
    /// A single style is used for both ends.
    /// </summary>
    public Seam(Layer layer, double width, SeamStyle style)
        : this(layer, width, style, style)
    { }

    /// <summary>
    /// Both ends take Extend, the style of <see cref="EmptySeam"/>.
    /// </summary>
    public Seam(Layer layer, double width)
        : this(layer, width, SeamStyle.Extend)
    { }

    public Seam(Layer layer, double width, SeamStyle startStyle, SeamStyle endStyle)
    {
        _layer = layer;
        _startStyle = startStyle;
        _endStyle = endStyle;
        _width = width;
    }
        
    public Seam Clone() => new(Layer, Width, StartStyle, EndStyle);

    /// <summary>
    /// Swaps the end styles so the seam follows a reversed curve; the layer and width stay the
    /// same.
    /// </summary>
    public Seam Reverse() => new(Layer, Width, EndStyle, StartStyle);

    /// <summary>
    /// Each access builds a new zero-width seam on the default layer.
    /// </summary>
    public static Seam EmptySeam => new (Layer.DefaultLayer, 0, SeamStyle.Extend);

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        // Requiring the exact runtime type means a subclass instance never equals a plain Seam.
        if (obj is null || obj.GetType() != GetType())
        {
            return false;
        }
        return Equals((Seam)obj);
    }

    public bool Equals(Seam other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (other is null) return false;
        // The width is compared with a tolerance: 1.000 and 1.009 are equal, 1.00 and 1.02 are
        // not.
        return Equals(_layer, other._layer) && Math.Abs(_width - other.Width) < 0.01 &&
               _startStyle == other._startStyle && _endStyle == other._endStyle;
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 17;
            hashCode = (23 * hashCode) + (_layer is not null ? _layer.GetHashCode() : 0);
            // The width is rounded to two decimals before hashing, so that small width differences
            // allowed by Equals can share a hash code.
            hashCode = (23 * hashCode) + Math.Round(_width, 2).GetHashCode();
            hashCode = (23 * hashCode) + _startStyle.GetHashCode();
            hashCode = (23 * hashCode) + _endStyle.GetHashCode();
            return hashCode;
        }
    }
        
    public static (IReadOnlyCollection<Entity> previousEntities, IReadOnlyCollection<Entity> finalEntities)
        ConvertSeamsToEntities(EntityGroupResult groupedEntities,
                               IEnumerable<ContinuousEntity> entitiesToConvert)
    {
        var previousEntities = new HashSet<Entity>();
        var finalEntities = new HashSet<Entity>();

        foreach (var entity in entitiesToConvert)
        {
            // The seam pieces come from the grouping result. Any notch primitives among them
            // become line entities on the seam's layer.
            var seamEntities = groupedEntities.SeamAsEntities(entity);
            previousEntities.Add(entity);

            finalEntities.UnionWith(seamEntities.ConvertAnyNotchPrimitiveToLineEntity(entity.Seam.Layer));

            var dynamicEntities = entity.DynamicEntities.Where(de => de is not Notch).ToList();

            // The original entity is kept with a zero-width seam and no notches. Its other dynamic
            // entities stay in place.
            finalEntities.Add(entity.With(seam: entity.Seam.WithWidth(0), dynamicEntities: dynamicEntities.AsReadOnly()));
        }

        // Each pass of the loop adds at least the stripped entity, so this set is empty only when
        // no entities were given.
        if (finalEntities.Count == 0)
        {
            // No entities to convert, so return the original entities
            return (previousEntities, finalEntities);
        }

        var entitiesToRemove = new HashSet<Entity>();
        var entitiesToAdd = new HashSet<Entity>();

        // Removals and additions are collected first and applied afterwards, because a HashSet
        // cannot be changed while it is being enumerated. An entity that repairs successfully is
        // dropped and replaced by its merged result when there is one.
        foreach (var entity in finalEntities)
        {
            if (entity is IRepairableEntity repairableEntity &&
                repairableEntity.TryRepairEntity(out var mergedEntityResult))
            {
                entitiesToRemove.Add(entity);

                if (mergedEntityResult is not null)
                {
                    entitiesToAdd.Add(mergedEntityResult);
                }
            }
        }

        finalEntities.ExceptWith(entitiesToRemove);
        finalEntities.UnionWith(entitiesToAdd);
        return (previousEntities, finalEntities);
    }
}
