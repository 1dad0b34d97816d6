/*
 * Event log of NamedPipeChangeEvent entries, with the maximum count passed straight to the base
 * EventLog.
 */
using System.Collections.Generic;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryChangeEventLog : EventLog<NamedPipeChangeEvent>
    {
        public MaterialLibraryChangeEventLog(int maximumCount) : base(maximumCount)
        {
        }


        /// <summary>
        /// Builds the event from the message components and image name, then stores it through the
        /// base Add.
        /// </summary>
        public void Add(IEnumerable<NamedPipeEventMessageComponent> messageComponents, string imageName)
        {
            Add(new NamedPipeChangeEvent(messageComponents, imageName));
        }
    }
}
