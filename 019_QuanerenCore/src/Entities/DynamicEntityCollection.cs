/*
 * A mutable list of dynamic entities that is updated in place when its owning entity is reversed
 * or scaled. Each affected item is overwritten at its own index by the new object that its notch,
 * anchor or scale method returns, so the count and order are kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Core.Entities
{
    [Serializable, CollectionDataContract(Namespace = "http://quaneren.com/xml/entities", Name = "DynamicEntities"), Obfuscation(Exclude=true)]
    public  class DynamicEntityCollection : List<DynamicEntity>
    {
        /// <summary>
        /// A single shared empty read-only list, for use wherever no dynamic entities are attached.
        /// </summary>
        public static ReadOnlyCollection<DynamicEntity> EmptyCollection = new List<DynamicEntity>().AsReadOnly();

        public DynamicEntityCollection()
        {

        }

        public DynamicEntityCollection(IEnumerable<DynamicEntity> list) : base(list)
        {
            
        }

        /// <summary>
        /// Notches are reversed against entityLength, because their positions depend on the length.
        /// Anchors are reversed without it. Items of any other kind stay unchanged.
        /// </summary>
        public void Reverse(double entityLength)
        {
            for (var index = 0; index < Count; index++)
            {
                Notch notch;
                if ((notch = this[index] as Notch) != null)
                {
                    this[index] = notch.ReverseNotch(entityLength);
                }
                else
                {
                    
                    // ReSharper disable once UseNullPropagation
                    // False positive until ReSharper 9.2
                    Anchor anchor;
                    if ((anchor = this[index] as Anchor) != null)
                    {
                        this[index] = anchor.ReverseAnchor();
                    }
                }
            }
        }

        /// <summary>
        /// Each item is replaced by whatever its own Scale override returns, so the collection
        /// keeps every item's slot and count.
        /// </summary>
        public void Scale(double scaleFactor)
        {
            for (var index = 0; index < Count; index++)
            {
                
                    this[index] = this[index].Scale(scaleFactor);
                
                
            }
        }
    }

}
