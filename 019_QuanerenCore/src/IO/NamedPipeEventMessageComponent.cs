using System.Runtime.Serialization;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// A component of a log message, which together with other components forms a phrase or sentence.
    /// </summary>
    [DataContract]
    [KnownType(typeof(NamedPipeEventMessageText))]
    [KnownType(typeof(NamedPipeEventMessageHyperlink))]
    public abstract class NamedPipeEventMessageComponent
    {
        /// <summary>
        /// Gets text minus any functionality.
        /// </summary>
        public abstract string SimplifiedText { get; }
    }
}
