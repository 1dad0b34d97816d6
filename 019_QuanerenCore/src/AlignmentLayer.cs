using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core
{
    [Serializable]
    [DataContract(IsReference = true, Namespace = "http://quaneren.example/xml", Name = "AlignmentLayer")]
    [Obfuscation(Exclude = true)]
    public class AlignmentLayer : Layer
    {
        public const int Primary = 0;
        public const int Secondary = 1;

        #region Constructors

        public AlignmentLayer()
        {
            // Order has a private setter, so after construction it changes only through
            // deserialization.
            Order = Primary;
        }

        public AlignmentLayer(int order)
        {
            // Any value other than Primary or Secondary becomes Primary.
            Order = (order == Secondary || order == Primary) ? order : Primary;
        }

        /// <summary>
        /// These shared default instances are handed out to every caller, so changing them affects
        /// all users.
        /// </summary>
        private static readonly AlignmentLayer DefaultPrimaryAlignmentLayer = new(Primary);

        private static readonly AlignmentLayer DefaultSecondaryAlignmentLayer = new(Secondary);

        #endregion

        #region Properties

        /// <summary>
        /// Alignment order: primary for alignment or secondary for alignment.
        /// </summary>
        [DataMember(Name = "Order")]
        public int Order { get; private set; }

        /// <summary>
        /// Return true if the AlignmentLayer is a primary layer.
        /// </summary>
        public bool IsPrimary => Order == Primary;

        /// <summary>
        /// Return true if the AlignmentLayer is a secondary layer.
        /// </summary>
        public bool IsSecondary => Order == Secondary;

        #endregion

        #region Methods
        
        /// <summary>
        /// Return the default AlignmentLayer.
        /// </summary>
        /// <param name="order">Order of the alignment layer</param>
        /// <returns></returns>
        public static AlignmentLayer DefaultAlignmentLayer(int order = Primary) =>
            order == Secondary ? DefaultSecondaryAlignmentLayer : DefaultPrimaryAlignmentLayer;

        /// <summary>
        /// Return true if the layer is an AlignmentLayer as well as the same order of Primary or Secondary.
        /// </summary>
        /// <param name="layer">Layer to be checked</param>
        /// <param name="alignmentLayer">AlignmentLayer to be compared with</param>
        /// <returns>true or false</returns>
        public static bool IsAlignmentLayer(Layer layer, AlignmentLayer alignmentLayer)
        {
            if (alignmentLayer == null)
            {
                return false;
            }

            var otherAlignmentLayer = layer as AlignmentLayer;
            // Only the order is compared; any two alignment layers with the same order match,
            // whether or not they are the same instance.
            return (otherAlignmentLayer != null && otherAlignmentLayer.Order == alignmentLayer.Order);
        }

        /// <summary>
        /// Return true if the layer is not an AlignmentLayer.
        /// </summary>
        /// <param name="layer">Layer to be checked</param>
        /// <returns>true or false</returns>
        public static bool IsNotAlignmentLayer(Layer layer)
        {
            return !IsAlignmentLayer(layer);
        }

        /// <summary>
        /// Return true if the layer is an AlignmentLayer.
        /// </summary>
        /// <param name="layer">Layer to be checked</param>
        /// <returns>true or false</returns>
        public static bool IsAlignmentLayer(Layer layer)
        {
            // This is an exact type match, so subclasses of AlignmentLayer do not count. Passing
            // null throws.
            return layer.GetType() == typeof(AlignmentLayer);
        }
        
        #endregion
    }
}
