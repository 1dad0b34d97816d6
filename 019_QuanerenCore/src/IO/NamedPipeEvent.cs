/*
 * Immutable log entry for named-pipe traffic, stamped with local time at construction. Derived
 * properties turn data presence, direction and icon kind into WPF Visibility values for binding,
 * and GetElement serializes the entry as one XML element.
 */
using System;
using System.Windows;
using System.Xml.Linq;

namespace Quaneren.Core.IO
{
   public class NamedPipeEvent
   {
      public NamedPipeEvent(string pipeName, string message, string data, NamedPipeEventDirection direction, NamedPipeEventIcon icon)
      {
         PipeName = pipeName;
         Timestamp = DateTime.Now;
         Message = message;
         Data = data;
         Direction = direction;
         Icon = icon;
      }

      public string PipeName { get; }

      public DateTime Timestamp { get; }

      public string Message { get; }

      public string Data { get; }

      /// <summary>
      /// Whitespace-only data counts as absent: "   " gives 0 even though it has three characters.
      /// </summary>
      public int DataLength => !string.IsNullOrWhiteSpace(Data) ? Data.Length : 0;

      /// <summary>
      /// Hidden rather than Collapsed, so hidden indicators still take layout space.
      /// </summary>
      public Visibility DataVisibility => !string.IsNullOrWhiteSpace(Data) ? Visibility.Visible : Visibility.Hidden;

      public NamedPipeEventDirection Direction { get; }

      public Visibility ReceiveIconVisibility => Direction == NamedPipeEventDirection.Receive ? Visibility.Visible : Visibility.Hidden;

      public Visibility TransmitIconVisibility => Direction == NamedPipeEventDirection.Transmit ? Visibility.Visible : Visibility.Hidden;

      public NamedPipeEventIcon Icon { get; }

      public Visibility WarningIconVisibility => Icon == NamedPipeEventIcon.Warning ? Visibility.Visible : Visibility.Hidden;

      public Visibility ErrorIconVisibility => Icon == NamedPipeEventIcon.Error ? Visibility.Visible : Visibility.Hidden;

      public XElement GetElement()
      {
         // Timestamp, direction and icon use XElement's own value formatting; data goes into a
         // CDATA section so markup characters stay unescaped, and absent or whitespace data
         // becomes an empty element.
         return new XElement(XName.Get("NamedPipeEvent"),
            new XElement(XName.Get("Timestamp"), Timestamp),
            new XElement(XName.Get("PipeName"), PipeName),
            new XElement(XName.Get("Direction"), Direction),
            new XElement(XName.Get("Message"), Message),
            new XElement(XName.Get("Icon"), Icon),
            new XElement(XName.Get("Data"), string.IsNullOrWhiteSpace(Data) ? (object)"" : new XCData(Data))
         );
      }
   }
}
