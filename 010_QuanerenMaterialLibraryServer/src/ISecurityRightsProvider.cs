using Quaneren.Core.IO;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Defines a provider of a client's security rights.
    /// </summary>
    public interface ISecurityRightsProvider
    {
        /// <summary>
        /// Gets the client's security rights.
        /// </summary>
        /// <param name="pipe">The active pipe communication with the client.</param>
        Data.SecurityRights GetSecurityRights(NamedPipeBase pipe);
    }
}
