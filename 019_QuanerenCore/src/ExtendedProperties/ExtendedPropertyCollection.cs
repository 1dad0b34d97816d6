/*
 * Wraps a list of extended pattern properties and offers typed lookups for the order id, bin id,
 * product id and product quantity entries. Lookups and removals match the exact runtime type, so a
 * subclass of the requested type is not found. The sequence constructor rejects a list with more
 * than one of any of those four types. Add, Remove and Clear change the list without that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.ExtendedProperties
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [CollectionDataContract(Name = "ExtendedPropertyCollection", Namespace = "http://quaneren.example/xml/plotting")]
  public class ExtendedPropertyCollection : IReadOnlyList<ExtendedPatternProperty>, IEnumerable<ExtendedPatternProperty>, System.Collections.IEnumerable, ICollection<ExtendedPatternProperty>
  {
      [DataMember (Name = "List")]
      private List<ExtendedPatternProperty> _list;

    public ExtendedPropertyCollection(IEnumerable<ExtendedPatternProperty> list)
    {
        this._list = new List<ExtendedPatternProperty>(list);
        this.ValidateList();
    }

    public ExtendedPropertyCollection() => this._list = new List<ExtendedPatternProperty>();

    /// <summary>
    /// Returns the first entry whose runtime type is exactly T, or null when there is none.
    /// </summary>
    public T GetProperty<T>() where T : ExtendedPatternProperty
    {
      return this.FirstOrDefault<ExtendedPatternProperty>(p => p.GetType() == typeof (T)) as T;
    }

    /// <summary>
    /// The string lookups return an empty string when the property is absent.
    /// </summary>
    public string OrderId
    {
      get
      {
        OrderIdProperty property = this.GetProperty<OrderIdProperty>();
        return property != null ? property.Value : string.Empty;
      }
    }

    public string BinId
    {
      get
      {
        BinProperty property = this.GetProperty<BinProperty>();
        return property != null ? property.Value : string.Empty;
      }
    }

    public string ProductId
    {
      get
      {
        ProductIdProperty property = this.GetProperty<ProductIdProperty>();
        return property != null ? property.Value : string.Empty;
      }
    }

    /// <summary>
    /// -1 marks a missing quantity, so a stored 0 can be told apart from an absent entry.
    /// </summary>
    public int ProductQuantity => this.GetProperty<ProductQuantityProperty>()?.Value ?? -1;

    /// <summary>
    /// Counts each of the four single-use types and throws ArgumentException if any appears two or
    /// more times. An empty list passes, and other types such as LocalOriginProperty may repeat.
    /// </summary>
    private void ValidateList()
    {
      if (!this.Any<ExtendedPatternProperty>())
        return;
      int productIdCount = this._list.Count<ExtendedPatternProperty>(i => i.GetType() == typeof (ProductIdProperty));
      int productQuantityCount = this._list.Count<ExtendedPatternProperty>(i => i.GetType() == typeof (ProductQuantityProperty));
      int orderIdCount = this._list.Count<ExtendedPatternProperty>(i => i.GetType() == typeof (OrderIdProperty));
      int binCount = this._list.Count<ExtendedPatternProperty>(i => i.GetType() == typeof (BinProperty));
      if (productIdCount > 1 || productQuantityCount > 1 || orderIdCount > 1 || binCount > 1)
        throw new ArgumentException("ExtendedPatternProperty List does not follow rules for a valid list.");
    }

    public IEnumerator<ExtendedPatternProperty> GetEnumerator() => this._list.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

    /// <summary>
    /// Nothing checks uniqueness here. After a duplicate is added, GetProperty still returns the
    /// earlier entry.
    /// </summary>
    public void Add(ExtendedPatternProperty item) => this._list?.Add(item);

    public void Clear() => this._list.Clear();

    public bool Contains(ExtendedPatternProperty item) => this._list?.Contains(item) ?? false;

    /// <summary>
    /// Writes entries in list order starting at arrayIndex, without checking for room. A short
    /// array throws IndexOutOfRangeException partway, leaving the earlier slots already written.
    /// </summary>
    public void CopyTo(ExtendedPatternProperty[] array, int arrayIndex)
    {
      foreach (ExtendedPatternProperty current in this._list)
      {
        array[arrayIndex] = current;
        ++arrayIndex;
      }
    }

    public bool Remove(ExtendedPatternProperty item) => this._list.Remove(item);

    /// <summary>
    /// Removes every entry of exactly type T and returns how many were removed.
    /// </summary>
    public int RemoveProperty<T>() where T : ExtendedPatternProperty => this._list.RemoveAll(p => p.GetType() == typeof (T));

    public int Count => this._list.Count;

    public bool IsReadOnly => true;

    /// <summary>
    /// Out-of-range indexes return null instead of throwing. With two entries, both this[2] and
    /// this[-1] are null.
    /// </summary>
    public ExtendedPatternProperty this[int index] => index >= 0 && index < this.Count ? this._list[index] : null;
  }
}
