/*
 * Describes a TCP/IP connection by address and port, serialized as a data contract, and
 * CreateChannel builds a TcpIPChannel from it.
 */
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Plotting.Channels;

namespace Quaneren.Plotting.Info
{
    [Obfuscation( Exclude = true)]
    [DataContract( Name="TcpIPChannel", Namespace = "http://quaneren.com/xml/plotting" )]
    public class TcpIPChannelInfo : ChannelInfo
    {
        /// <summary>
        /// Used when the constructor is given no port.
        /// </summary>
        public const int DefaultPlotterPort = 23;

        /// <summary>
        /// The private fields are serialized under the names Address and Port.
        /// </summary>
        [DataMember( Name = "Address" )]
        private string _address;
        
        [DataMember( Name = "Port" )]
        private int _port;

        public TcpIPChannelInfo(string address, int port = DefaultPlotterPort)
        {
            _address = address;
            _port = port;
        }

        public string Address
        {
            get { return _address;  }
        }

        public int Port
        {
            get { return _port;  }
        }

        /// <summary>
        /// ToString gives the address alone, while this one adds the port, so port 23 gives
        /// "address:23".
        /// </summary>
        public string ToStringWitPort()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", _address, _port);
        }

        public override string ToString()
        {
            return _address;
        }

        public override ActiveChannel CreateChannel()
        {
            return new TcpIPChannel( this, -1);
        }
    }
}
