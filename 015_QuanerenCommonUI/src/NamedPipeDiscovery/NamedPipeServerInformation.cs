/*
 * Immutable pair of a computer name and the description its pipe server returned, shown in
 * discovery results.
 */
namespace Quaneren.Common.UI.NamedPipeDiscovery
{
    public class NamedPipeServerInformation
    {
        public NamedPipeServerInformation(string computerName, string description)
        {
            ComputerName = computerName;
            Description = description;
        }

        public string ComputerName { get; }
        public string Description { get; }
    }
}
