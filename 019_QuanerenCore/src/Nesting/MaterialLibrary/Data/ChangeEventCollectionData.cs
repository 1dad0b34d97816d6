/*
 * Wraps client information and any number of change events in a message, handing both to the base
 * constructor without adding members of its own.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class ChangeEventCollectionData : NamedPipeSerializableData
    {
        #region Constructors

        public ChangeEventCollectionData(NamedPipeClientServerInformation clientInformation, params NamedPipeChangeEvent[] changeEvents)
            : base(clientInformation, changeEvents)
        {
        }

        #endregion Constructors
    }
}
