/*
 * Describes a serial connection by port name and baud rate, and CreateChannel builds the live
 * SerialChannel from it.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Plotting.Channels;

namespace Quaneren.Plotting.Info
{
    [Obfuscation( Exclude = true)]
    [DataContract( Name="SerialChannel", Namespace = "http://quaneren.com/xml/plotting" )]
    public class SerialChannelInfo : ChannelInfo
    {
        /// <summary>
        /// The private fields are the data members, serialized under the names Port and BaudRate.
        /// </summary>
        [DataMember( Name = "Port" )]
        private string _port;

        [DataMember( Name = "BaudRate" )]
        private int _baudRate;

        /// <summary>
        /// Internal, so only this assembly creates serial descriptions.
        /// </summary>
        internal SerialChannelInfo(string port, int baud)
        {
            _port = port;
            _baudRate = baud;
        }

        public string Port
        {
            get { return _port;  }
        }

        public int BaudRate
        {
            get { return _baudRate;  }
        }

        public override ActiveChannel CreateChannel()
        {
            return new SerialChannel( this);
        }

        public override string ToString()
        {
            // Example: port COM3 at 9600 prints "COM3:9600".
            return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", _port, _baudRate);
        }
    }
}
