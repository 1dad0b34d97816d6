using System;

namespace Quaneren.CadShot.Com
{
    /// <summary>
    ///   Event arguments holding a string object containing XML data.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        /// <summary>
        /// 	Gets the data associated with the event.
        /// </summary>
        public string Data { get; private set; }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DataEventArgs" /> class.
        /// </summary>
        public DataEventArgs(string data)
        {
            // Holds the XML text passed to the event.
            Data = data;
        }
    }
}
