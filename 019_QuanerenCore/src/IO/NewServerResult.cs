/*
 * Outcome codes for setting up a new server, with Success as 0.
 */
namespace Quaneren.Core.IO
{
    public enum NewServerResult
    {
        Success,
        MissingClientInformation,
        InvalidClientInformation,
        Unknown,
        FailedSendingInformation,
        Incompatibility,
        Exception
    }
}
