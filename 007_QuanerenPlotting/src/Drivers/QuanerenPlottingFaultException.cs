/*
 * Wraps a numeric plotting fault code in an exception so callers can read the code from FaultId
 * alongside the message text; CreateFromFaultID picks a dedicated resource message for a few known
 * codes and otherwise formats a generic one that includes the code.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable CS1591
#pragma warning disable CA2237 // Mark ISerializable types with [Serializable]
namespace Quaneren.Plotting.Drivers
{
	/// <summary>
	/// Exception raised by PlotterManager when a Plotting Error is received
	/// </summary>
	public class QuanerenPlottingFaultException : Exception
	{
		public int FaultId { get; }

		/// <summary>
		/// With no code given, FaultId stays 0.
		/// </summary>
		public QuanerenPlottingFaultException()
		{
			FaultId = 0;
		}

		public QuanerenPlottingFaultException(int faultID, string message) : base(message)
		{
			FaultId = faultID;
		}

		public QuanerenPlottingFaultException(int faultID, string message, Exception innerException) : base(message, innerException)
		{
			FaultId = faultID;
		}

		/// <summary>
		/// Restores the base exception state only; FaultId is not read from the serialization info,
		/// so it comes back as 0.
		/// </summary>
		public QuanerenPlottingFaultException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			FaultId = 0;
		}

		public static QuanerenPlottingFaultException CreateFromFaultID(int faultID)
		{
			switch (faultID)
			{
				case 3:
					return new QuanerenPlottingFaultException(faultID, Properties.Resources.QuanerenPlottingFault3Exception);
				case 4:
					return new QuanerenPlottingFaultException(faultID, Properties.Resources.QuanerenPlottingFault4Exception);
				case 5:
					return new QuanerenPlottingFaultException(faultID, Properties.Resources.QuanerenPlottingFault5Exception);
				case 6:
					return new QuanerenPlottingFaultException(faultID, Properties.Resources.QuanerenPlottingFault6Exception);
				case 50:
					return new QuanerenPlottingFaultException(faultID, Properties.Resources.QuanerenPlottingFault50Exception);
				default:
					// Only codes 3, 4, 5, 6 and 50 have their own messages; any other value, such
					// as 7, is passed as the format argument so it appears in the default message
					// text.
					return new QuanerenPlottingFaultException(faultID, string.Format(Properties.Resources.QuanerenPlottingFaultDefaultException, faultID));
			}
		}
	}
}
#pragma warning restore CA2237 // Mark ISerializable types with Serializable
#pragma warning restore CS1591
