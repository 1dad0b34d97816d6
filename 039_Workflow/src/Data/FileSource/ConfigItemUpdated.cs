namespace Workflow.Data.FileSource
{
    /// <summary>
    /// Which part of the configuration an update changed; it decides which change event is raised.
    /// </summary>
    public enum ConfigItemUpdated
    {
        UpdateAll,
        PatternPath,
        ProductCreationPath,
        OrderPath,
        Destinations,
        ColumnConfiguration,
        FileNaming,
        EnvironmentChanged
    }
}
