namespace Workflow.Templates
{
    /// <summary>
    /// Marks an operation that turns material trees into packaged files.
    /// </summary>
    public interface IMaterialProcessor
    {
    }
}
