using System;
using System.Windows;
using System.Xml.Linq;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// An event that occurs via the server.
    /// </summary>
    public class ServerOperationEvent
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerOperationEvent"/> class.
        /// </summary>
        /// <param name="message">A message describing the event.</param>
        /// <param name="data">Data associated with the event.</param>
        /// <param name="icon">Icon to show, if any</param>
        public ServerOperationEvent(string message, string data = null, ServerOperationEventIcon icon = ServerOperationEventIcon.None)
        {
            Message = message;
            Data = data;
            Icon = icon;
            // The timestamp is local time at construction, not when the event is added to a log.
            Timestamp = DateTime.Now;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The message describing the event.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The data associated with the event.
        /// </summary>
        public string Data { get; }

        /// <summary>Gets the data length.</summary>
        /// <value>The data length.</value>
        public int DataLength => string.IsNullOrWhiteSpace(Data) ? 0 : Data.Length;

        /// <summary>Gets the data visibility.</summary>
        /// <value>The data visibility.</value>
        public Visibility DataVisibility => string.IsNullOrWhiteSpace(Data) ? Visibility.Hidden : Visibility.Visible;

        /// <summary>Gets an icon to show, if any</summary>
        public ServerOperationEventIcon Icon { get; }

        /// <summary>Gets the warning icon visibility.</summary>
        /// <value>The warning icon visibility.</value>
        public Visibility WarningIconVisibility => Icon == ServerOperationEventIcon.Warning ? Visibility.Visible : Visibility.Hidden;

        /// <summary>Gets the error icon visibility.</summary>
        /// <value>The error icon visibility.</value>
        public Visibility ErrorIconVisibility => Icon == ServerOperationEventIcon.Error ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// The timestamp of the event.
        /// </summary>
        public DateTime Timestamp { get; }

        #endregion

        #region METHODS

        /// <summary>Gets the document element.</summary>
        /// <returns>The document element.</returns>
        public XElement GetElement()
        {
            return new
               XElement("ServerOperationEvent",
                    new XElement("Timestamp", Timestamp),
                    new XElement("Message", Message),
                    new XElement("Icon", Icon),
                    new XElement("Data", string.IsNullOrWhiteSpace(Data) ? (object)"" : new XCData(Data)));
        }

        #endregion
    }
}
