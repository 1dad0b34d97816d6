/*
 * An extended pattern property that holds an order id string under the name "Order Id".
 * ExtendedPropertyCollection.OrderId reads it, returning an empty string when absent, and its
 * sequence constructor allows one per list.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.ExtendedProperties
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "OrderIdProperty", Namespace = "http://quaneren.example/xml/plotting")]
  public class OrderIdProperty : ExtendedPatternProperty
  {
      [DataMember (Name = "Value")]
      private string _value;

    public OrderIdProperty(string orderId)
      : base("Order Id")
    {
        this._value = orderId;
    }

    public string Value => _value;

    public override ExtendedPatternProperty Clone()
    {
      return new OrderIdProperty(Value);
    }
  }
}
