/*
 * Data-contract payload that holds message text, a caption and a MessageType, built without client
 * information.
 */
using System.Runtime.Serialization;
using Quaneren.Core.IO;


namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
  [DataContract]
  public class MessageData : NamedPipeSerializableData
  {
    public MessageData(string message, string caption, MessageType messageType)
    {
      Message = message;
      Caption = caption;
      MessageType = messageType;
    }

    [DataMember]
    public string Message { get; private set; }
    [DataMember]
    public string Caption { get; private set; }
    [DataMember]
    public MessageType MessageType { get; private set; }


    public override string ToString()
    {
      // Message and caption print as given, and MessageType prints through interpolation.
      return base.ToString() + "\nMessage: " + Message + "\nCaption: " + Caption + $"\n{nameof(MessageType)}: {MessageType}";
    }
  }
}
