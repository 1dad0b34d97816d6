/*
 * An extended pattern property that holds an integer quantity under the name "Product Quantity",
 * taken from the propertyId argument. ExtendedPropertyCollection.ProductQuantity returns -1 when
 * none is present, and its sequence constructor allows one per list.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.ExtendedProperties
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "ProductQuantityProperty", Namespace = "http://quaneren.example/xml/plotting")]
  public class ProductQuantityProperty : ExtendedPatternProperty
  {
      [DataMember (Name = "Value")]
      private int _value;

    public ProductQuantityProperty(int propertyId)
      : base("Product Quantity")
    {
        this._value = propertyId;
    }

    public int Value => _value;

    public override ExtendedPatternProperty Clone()
    {
      return new ProductQuantityProperty(this.Value);
    }
  }
}
