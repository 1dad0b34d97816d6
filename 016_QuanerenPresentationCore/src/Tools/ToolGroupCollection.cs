/*
 * Keeps tool groups in order and records which one is active. ActiveGroup is a plain property that
 * is not checked against the collection's contents.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.Tools
{
    /// <summary>
    /// The collection of available tool groups.
    /// </summary>
    public class ToolGroupCollection : Collection<ToolGroup>
    {
        public ToolGroupCollection()
        { }

        public ToolGroupCollection(IEnumerable<ToolGroup> groups)
        {
            foreach (var group in groups)
            {
                Add(group);
            }
        }

        public ToolGroup ActiveGroup { get; set; }
    }
}
