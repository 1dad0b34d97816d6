/*
 * Event data for a request to remove a pattern. The pattern is required, and handlers report the
 * outcome through the settable Result.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using System;

namespace Quaneren.PatternSmith.PatternEditing
{
  public class RemovePatternRequestedEventArgs : EventArgs
  {
    public RemovePatternRequestedEventArgs(Core.Pattern pattern)
    {
      Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
    }

    public Core.Pattern Pattern { get; }

    public bool Result { get; set; }
  }
}
