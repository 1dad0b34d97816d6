/*
 * Carries the patterns being dragged plus an optional callback that Cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Editors
{
    public class PatternDragAndDropData
    {
        public PatternDragAndDropData (IEnumerable<Pattern> patterns)
        {
            // ToArray snapshots the sequence, so later changes to the source do not alter the
            // drag.
            Patterns = patterns.ToArray();
        }

        public void Cleanup ()
        {
            // Does nothing when no action is set.
            CleanupAction?.Invoke();
        }

        public Pattern[] Patterns { get; private set; }

        public Action CleanupAction { get; set; }

        public bool IsOverView { get; set; }
    }
}
