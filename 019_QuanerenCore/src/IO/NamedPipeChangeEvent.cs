using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core.Properties;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// An event that occurs with a <see cref="NamedPipeBase"/>. Contains information on the found with the event along with the name of an image to display as a reference to that event.
    /// </summary>
    [DataContract]
    public class NamedPipeChangeEvent : IContextWithBindImage
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeChangeEvent"/> class.
        /// </summary>
        protected NamedPipeChangeEvent()
        {
            // The parameterless constructor leaves the event with no components, so
            // SimplifiedMessage shows the placeholder text and PipeInformation is null.
            MessageComponents = new List<NamedPipeEventMessageComponent>().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeChangeEvent"/> class.
        /// </summary>
        /// <param name="messageComponents">A collection of components that ultimately produce a readable log sentence or phrase.</param>
        /// <param name="imageName">The name of the associated image to display as part of a presentation.</param>
        public NamedPipeChangeEvent(IEnumerable<NamedPipeEventMessageComponent> messageComponents, string imageName)
        {
            Timestamp = DateTime.Now;
            // The components are copied to a read-only list, so later changes to the source
            // sequence do not show here.
            MessageComponents = messageComponents.ToList().AsReadOnly();
            ImageName = imageName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeChangeEvent"/> class.
        /// </summary>
        /// <param name="pipeInformation">Information about the named pipe the event occurred over.</param>
        /// <param name="messageComponents">A collection of components that ultimately produce a readable log sentence or phrase.</param>
        /// <param name="imageName">The name of the associated image to display as part of a presentation.</param>
        /// <param name="hyperlinkAction">A method to handle hyperlink calls.</param>
        protected NamedPipeChangeEvent(NamedPipeClientServerInformation pipeInformation, IEnumerable<NamedPipeEventMessageComponent> messageComponents, string imageName, Action<NamedPipeHyperlinkAction> hyperlinkAction)
        {
            Timestamp = DateTime.Now;
            // PipeInformation is not a DataMember, so it is lost in serialization and set again
            // through With on the receiving side.
            PipeInformation = pipeInformation;
            MessageComponents = messageComponents.ToList().AsReadOnly();
            ImageName = imageName;


            if (hyperlinkAction != null)
            {
                // associated link method on hyperlink components
                foreach (var component in MessageComponents.OfType<NamedPipeEventMessageHyperlink>())
                {
                    component.Command = new RelayCommand<NamedPipeHyperlinkAction>(hyperlinkAction);
                }
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets an empty instance of this class.
        /// </summary>
        public static NamedPipeChangeEvent Empty => new NamedPipeChangeEvent();

        /// <summary>
        /// Gets the message timestamp.
        /// </summary>
        [DataMember]
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Gets the collection of message components used to form a phrase or sentence. Associates with functionality, and serialized to be shared via <see cref="NamedPipeBase"/>.
        /// </summary>
        [DataMember]
        public ReadOnlyCollection<NamedPipeEventMessageComponent> MessageComponents { get; private set; }


        /// <summary>
        /// Gets the associated image name.
        /// </summary>
        [DataMember]
        public string ImageName { get; private set; }

        /// <summary>
        /// Width of image.
        /// </summary>
        public int ImageWidth => 16;

        /// <summary>
        /// Height of image.
        /// </summary>
        public int ImageHeight => 16;

        /// <summary>
        /// Gets the message, minus any functionality components.
        /// </summary>
        public string SimplifiedMessage => MessageComponents.Any() ? MessageComponents.Select(c => c.SimplifiedText).Aggregate((t1, t2) => t1 + " " + t2) : "<no message components>";

        /// <summary>
        /// Gets the pipe information for this event.
        /// </summary>
        public NamedPipeClientServerInformation PipeInformation { get; }

        #endregion

        #region METHODS

        /// <summary>
        /// Instantiates a new instance of <see cref="NamedPipeChangeEvent"/> based on this instance.
        /// </summary>
        /// <param name="information"></param>
        /// <param name="hyperlinkAction"></param>
        /// <returns></returns>
        public NamedPipeChangeEvent With(NamedPipeClientServerInformation information, Action<NamedPipeHyperlinkAction> hyperlinkAction)
        {
            // A new event is built so that it gets pipe information and hyperlink commands, but
            // the timestamp is reset to the current time.
            return new NamedPipeChangeEvent(information, MessageComponents, ImageName, hyperlinkAction);
        }

        /// <summary>Gets the document element.</summary>
        /// <returns>The document element.</returns>
        public XElement GetElement()
        {
            return new
               XElement("NamedPipeChangeEvent",
                    new XElement("Timestamp", Timestamp.ToString(CultureInfo.InvariantCulture)),
                    new XElement("SimplifiedMessage", SimplifiedMessage),
                    new XElement("ComputerName", PipeInformation?.ComputerName),
                    new XElement("ApplicationName", PipeInformation?.ApplicationName));
        }

        #endregion
    }
}
