/*
 * Event data for closing an editing tool: what closed it, and whether the result should be made
 * counter-clockwise.
 */
using System;

namespace Quaneren.Presentation.Core.Editors
{
  public class CloseToolEventArgs : EventArgs
  {
    public CloseToolEventArgs(EditingToolClosedBy closedBy, bool makeCounterClockwise)
    {
      MakeCounterClockwise = makeCounterClockwise;
      ClosedBy = closedBy;
    }


    public EditingToolClosedBy ClosedBy { get; }
    public bool MakeCounterClockwise { get; }
  }
}
