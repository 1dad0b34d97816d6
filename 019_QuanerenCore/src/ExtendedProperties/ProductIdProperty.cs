/*
 * An extended pattern property that holds a product id string under the name "Product Id".
 * ExtendedPropertyCollection.ProductId reads it, returning an empty string when absent, and its
 * sequence constructor allows one per list.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.ExtendedProperties
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "ProductIdProperty", Namespace = "http://quaneren.example/xml/plotting")]
  public class ProductIdProperty : ExtendedPatternProperty
  {
      [DataMember (Name = "Value")]
      private string _value;

    public ProductIdProperty(string propertyId)
      : base("Product Id")
    {
        this._value = propertyId;
    }

    public string Value => _value;

    public override ExtendedPatternProperty Clone()
    {
      return new ProductIdProperty(this.Value);
    }
  }
}
