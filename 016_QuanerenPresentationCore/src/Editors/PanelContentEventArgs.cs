/*
 * Event data carrying one observable object to be shown as a panel's content.
 */
using System;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Editors
{
  public class PanelContentEventArgs : EventArgs
  {
    public PanelContentEventArgs(ObservableObject content)
    {
      Content = content;
    }


    public ObservableObject Content { get; }
  }
}
