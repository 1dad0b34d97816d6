/*
 * An extended pattern property that holds a bin id string under the name "Bin Id".
 * ExtendedPropertyCollection.BinId reads it, returning an empty string when absent, and its
 * sequence constructor allows only one per list.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.ExtendedProperties
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "BinProperty", Namespace = "http://quaneren.example/xml/plotting")]
  public class BinProperty : ExtendedPatternProperty
  {
      [DataMember (Name = "Value")]
      private string _value;

    public BinProperty(string binId)
      : base("Bin Id")
    {
        this._value = binId;
    }

    public string Value => _value;

    public override ExtendedPatternProperty Clone()
    {
      return new BinProperty(this.Value);
    }
  }
}
