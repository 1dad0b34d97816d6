using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Actions
{
    /// <summary>
    /// Represents a <see cref="NamedPipeHyperlinkAction"/> to select specific group.
    /// </summary>
    [DataContract]
    public class SelectGroupHyperlinkAction : NamedPipeHyperlinkAction
    {
        /// <summary>
        /// Initializes the <see cref="SelectGroupHyperlinkAction"/> object.
        /// </summary>
        /// <param name="groupPath">Path of the group to select.</param>
        public SelectGroupHyperlinkAction(string groupPath)
        {
            // The path is stored as given; only the DataMember property crosses the pipe.
            GroupPath = groupPath;
        }

        /// <summary>
        /// Path of the group to select.
        /// </summary>
        [DataMember]
        public string GroupPath { get; private set; }
    }
}
