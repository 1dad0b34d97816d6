using System.Runtime.Serialization;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// A textual component of a log message.
    /// </summary>
    [DataContract]
    public class NamedPipeEventMessageText : NamedPipeEventMessageComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeEventMessageText"/> class.
        /// </summary>
        /// <param name="text">Provider of data to produce the component.</param>
        public NamedPipeEventMessageText(string text)
        {
            // Text is the whole output of this component, with nothing interactive attached.
            Text = text;
        }

        /// <summary>
        /// Gets the text representing the component.
        /// </summary>
        [DataMember]
        public string Text { get; private set; }

        /// <summary>
        /// Gets text minus any functionality. Same as <see cref="Text"/>.
        /// </summary>
        public override string SimplifiedText => Text;
    }
}
