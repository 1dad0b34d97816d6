using System;
using System.Runtime.Serialization;
using Quaneren.Core.Properties;

namespace Quaneren.Core.IO
{
    /// <summary>Named pipe data for downloading a new server.</summary>
    [DataContract]
    public class NewServerResultsData : NamedPipeSerializableData
    {
        /// <summary>Initializes a new instance of the <see cref="NewServerResultsData"/> class.</summary>
        public NewServerResultsData()
        {            
        }

        /// <summary>Initializes a new instance of the <see cref="NewServerResultsData"/> class.</summary>
        /// <param name="result">The result.</param>
        public NewServerResultsData(NewServerResult result)
        {
            // Result is a DataMember of a type that the serializer must be able to handle.
            Result = result;
        }

        /// <summary>Gets the the results.</summary>
        /// <value>The result.</value>
        [DataMember]
        public NewServerResult Result { get; private set; }
    }

    /// <summary>Event args for results from new server named pipe operations.</summary>
    /// <seealso cref="System.EventArgs"/>
    public class NewServerResultsEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance of the <see cref="NewServerResultsEventArgs"/> class.</summary>
        /// <param name="data">The results.</param>
        public NewServerResultsEventArgs(NewServerResultsData data)
        {
            // Exactly one of Data or Exception is set, depending on which constructor was used.
            Data = data;
        }

        /// <summary>Initializes a new instance of the <see cref="NewServerResultsEventArgs"/> class.</summary>
        /// <param name="exception">The exception.</param>
        public NewServerResultsEventArgs(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>Gets the results data.</summary>
        /// <value>The data.</value>
        public NewServerResultsData Data { get; }

        /// <summary>Gets an exception, if it occurred.</summary>
        /// <value>The exception.</value>
        public Exception Exception { get; }
    }
}
