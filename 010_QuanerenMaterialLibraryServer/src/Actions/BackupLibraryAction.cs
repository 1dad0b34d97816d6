/*
 * Describes a library backup to Location with two flags that default to false; the parameterless
 * base constructor is used, so no client or rights are passed.
 */
namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class BackupLibraryAction : MaterialLibraryAction
    {
        public BackupLibraryAction(string location, bool isLocked = false, bool isTerminatingHostProcess = false)
        {
            Location = location;
            IsLocked = isLocked;
            IsTerminatingHostProcess = isTerminatingHostProcess;
        }

        public string Location { get; }

        public bool IsLocked { get; }

        public bool IsTerminatingHostProcess { get; }
    }
}
