using System.Runtime.Serialization;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core.Nesting.MaterialLibrary.Actions;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// A hyperlink component of a message, which invokes a method when activated.
    /// </summary>
    [DataContract]
    public class NamedPipeEventMessageHyperlink : NamedPipeEventMessageComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeEventMessageHyperlink"/> class.
        /// </summary>
        /// <param name="text">The text for the link.</param>
        /// <param name="action">The <see cref="NamedPipeHyperlinkAction"/> instance to send when activated.</param>
        public NamedPipeEventMessageHyperlink(string text, NamedPipeHyperlinkAction action)
        {
            // Command is not serialized, so the receiver attaches it again through
            // NamedPipeChangeEvent.With.
            Text = text;
            Action = action;
        }

        /// <summary>
        /// Gets the text representing the link.
        /// </summary>
        [DataMember]
        public string Text { get; private set; }

        /// <summary>
        /// Gets text minus any functionality. Same as <see cref="Text"/>.
        /// </summary>
        public override string SimplifiedText => Text;

        /// <summary>
        /// Gets an instance of <see cref="NamedPipeHyperlinkAction"/>, which provides data for the method.
        /// </summary>
        [DataMember]
        public NamedPipeHyperlinkAction Action { get; private set; }

        /// <summary>Gets the command.</summary>
        /// <value>The command.</value>
        public RelayCommand<NamedPipeHyperlinkAction> Command { get; set; }
    }
}
