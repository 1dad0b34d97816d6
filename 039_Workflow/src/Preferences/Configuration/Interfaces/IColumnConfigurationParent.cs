namespace Workflow.Preferences.Configuration.Interfaces
{
    /// <summary>
    /// The owner of the column configuration list, which edits and deletes configurations for
    /// them.
    /// </summary>
    public interface IColumnConfigurationParent
    {
        void EditColumnConfiguration(ColumnConfigurationItem columnConfiguration);

        void DeleteColumnConfiguration(ColumnConfigurationItem columnConfiguration);
    }
}
