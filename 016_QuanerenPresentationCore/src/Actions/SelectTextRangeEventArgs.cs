/*
 * Immutable start index and length for SelectTextRangeAction; the values are not validated, and
 * TextBox.Select throws on negative ones.
 */
using System;

namespace Quaneren.Presentation.Core.Actions
{
  public class SelectTextRangeEventArgs : EventArgs
  {
    readonly private int _startIndex;
    readonly private int _length;

    public SelectTextRangeEventArgs(int startIndex, int length)
    {
      _startIndex = startIndex;
      _length     = length;
    }

    public int StartIndex
    {
      get { return _startIndex; }
    }

    public int Length
    {
      get { return _length; }
    }
  }
}
