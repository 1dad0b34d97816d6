namespace Workflow.Preferences.Configuration.Interfaces
{
    /// <summary>
    /// The owner of the file naming tags, which decides whether a tag may be switched off.
    /// </summary>
    public interface IFileTagParent
    {
        bool CanDisableNameTag(FileTagWrapper fileTag);
    }
}
