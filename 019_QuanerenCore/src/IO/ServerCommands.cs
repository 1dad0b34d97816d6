/*
 * Server command strings, each the same as its name. Public const values are copied into callers
 * when those callers are built, so changing a value means rebuilding them.
 */
namespace Quaneren.Core.IO
{
    public static class ServerCommands
    {
        // should not be modified
        public const string NewServer = "NewServer";
        public const string Description = "Description";

        public const string BackupAndTerminateHostProcess = "BackupAndTerminateHostProcess";
        public const string TerminateHostProcess = "TerminateHostProcess";
        public const string RestartingHostProcess = "RestartingHostProcess";
    }
}
