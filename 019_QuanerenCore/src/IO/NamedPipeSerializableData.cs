using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Runtime.Serialization;
using System.Text;
using Quaneren.Core.Properties;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// Data that can be made serializable and sent over a <see cref="NamedPipeBase"/> object.
    /// </summary>
    [DataContract]
    public abstract class NamedPipeSerializableData
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeSerializableData"/> class.
        /// </summary>
        protected NamedPipeSerializableData()
        {
            // The serializer does not run constructors, so ChangeEvents can still be null after
            // deserialization.
            ChangeEvents = new List<NamedPipeChangeEvent>().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeSerializableData"/> class.
        /// </summary>
        /// <param name="changeEvents">A collection of events that occurred with a <see cref="NamedPipeBase"/> object.</param>
        /// <param name="clientInformation">Information about the named pipe client.</param>
        protected NamedPipeSerializableData(NamedPipeClientServerInformation clientInformation, params NamedPipeChangeEvent[] changeEvents)
        {
            ClientInformation = clientInformation;
            // Passing null explicitly as the params array leaves ChangeEvents null, and LogTo then
            // skips logging.
            ChangeEvents = changeEvents != null ? changeEvents.ToList().AsReadOnly() : null;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets information about the named pipe client.
        /// </summary>
        [DataMember]
        public NamedPipeClientServerInformation ClientInformation { get; private set; }

        /// <summary>
        /// Gets a collection of events that are associated with the data, ordered first to last.
        /// </summary>
        [DataMember]
        public ReadOnlyCollection<NamedPipeChangeEvent> ChangeEvents { get; private set; }

        #endregion

        #region METHODS

        /// <summary>
        /// Logs the data within the current instance to the provided collection.
        /// </summary>
        /// <param name="changeEventCollection">The collection to add messages to.</param>
        /// <param name="hyperlinkAction">An optional delegate method to call when a hyperlink is activated within the log on of the messages.</param>
        public void LogTo(ObservableCollection<NamedPipeChangeEvent> changeEventCollection, System.Action<NamedPipeHyperlinkAction> hyperlinkAction)
        {
            // Without client information the events could not be tagged, so nothing is logged.
            if (ChangeEvents == null || ClientInformation == null)
            {
                return;
            }

            foreach (var changeEvent in ChangeEvents)
            {
                // The events are added in their stored order, each rebuilt with this client's
                // information and the hyperlink handler.
                changeEventCollection.Add(changeEvent.With(ClientInformation, hyperlinkAction));
            }
        }

        /// <summary>
        /// Serializes <paramref name="data"/> into XElement data.
        /// </summary>
        /// <typeparam name="T">Type of data to pass through.</typeparam>
        /// <param name="data">The data to pass through.</param>
        /// <param name="writer">An XmlWriter providing a method to write data to a stream.</param>
        /// <param name="stream">The stream in which to write data to.</param>
        public static void Serialize<T>(T data, out XmlWriter writer, out MemoryStream stream)
        {
            // The runtime type is used, not T, so subclass members are written. The reader must
            // pass that same type to Deserialize.
            var serializer = new DataContractSerializer(data.GetType());
            stream = new MemoryStream();
            // This binary XML format is only readable by XmlDictionaryReader.CreateBinaryReader,
            // as used in Deserialize.
            writer = XmlDictionaryWriter.CreateBinaryWriter(stream);
            serializer.WriteObject(writer, data);
            writer.Flush();
            // The stream is rewound so the caller can read it from the start. The caller owns both
            // outputs and must dispose them.
            stream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Serializes the objects writes into <paramref name="stream"/> with <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">An <see cref="XmlWriter"/> instance.</param>
        /// <param name="stream">The memory stream to write data to.</param>
        public virtual void Serialize(out XmlWriter writer, out MemoryStream stream)
        {
            Serialize(this, out writer, out stream);
        }

        /// <summary>
        /// De-serializes values within <paramref name="data"/> into data type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">T Type of data within <paramref name="data"/>.</typeparam>
        /// <param name="pipe">Pipe instance for communicating de-serialization errors.</param>
        /// <param name="data">The serialized bytes to de-serialize.</param>
        public static T Deserialize<T>(NamedPipeBase pipe, byte[] data)
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(T));

                // Max quotas remove the limits on size and depth for the payload.
                using (var reader = XmlDictionaryReader.CreateBinaryReader(data, XmlDictionaryReaderQuotas.Max))
                {
                    return (T) serializer.ReadObject(reader);
                }
            }
            catch (System.Exception e)
            {
                // On failure the error is reported through the pipe and default is returned, so
                // reference types come back null.
                pipe.ReportEvent(Resources.FailedDeserializingDataEventMessage, e.Message,
                    NamedPipeEventDirection.None, NamedPipeEventIcon.Normal);
            }

            return default;
        }

        /// <summary>
        /// De-serializes values within <paramref name="data"/> into data type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">T Type of data within <paramref name="data"/>.</typeparam>
        /// <param name="data">The serialized bytes to de-serialize.</param>
        public static T Deserialize<T>(byte[] data)
        {
                var serializer = new DataContractSerializer(typeof(T));

                using (var reader = XmlDictionaryReader.CreateBinaryReader(data, XmlDictionaryReaderQuotas.Max))
                {
                    // Unlike the overload above, errors are left to the caller.
                    return (T) serializer.ReadObject(reader); // throws exception
                }
        }

        /// <summary>
        /// Generates a string representation of the class.
        /// </summary>
        /// <returns>A string representation of the class.</returns>
        public override string ToString()
        {
            if (ClientInformation == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(ClientInformation.ApplicationPipeName))
            {
                sb.AppendLine("ApplicationPipeName: " + ClientInformation.ApplicationPipeName);
            }
            if (!string.IsNullOrWhiteSpace(ClientInformation.ComputerName))
            {
                sb.AppendLine("ComputerName: " + ClientInformation.ComputerName);
            }
            if (!string.IsNullOrWhiteSpace(ClientInformation.ApplicationName))
            {
                sb.AppendLine("ApplicationName: " + ClientInformation?.ApplicationName);
            }

            if (ChangeEvents != null && ChangeEvents.Count > 0)
            {
                // Only the event count is written, not the events themselves.
                sb.Append($"{nameof(ChangeEvents)}: {ChangeEvents.Count}");
            }

            return sb.ToString();
        }

        #endregion
    }
}
