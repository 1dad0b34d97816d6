using System;
using System.Collections;
using System.Collections.Generic;

namespace Quaneren.Core
{
  /// <summary>A collection that can be re-ordered.</summary>
  public interface IReorderableCollection : IList
  {
    /// <summary>Tells the collection that it needs to raise the order change notification.</summary>
    void NotifyOrderChange();
    /// <summary>Event fired when the <see cref="Core.IReorderableCollection"/> detects that order has changed.</summary>
    event EventHandler OrderChanged;
  }
}
