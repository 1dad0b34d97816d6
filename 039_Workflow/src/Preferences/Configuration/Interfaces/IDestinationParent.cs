namespace Workflow.Preferences.Configuration.Interfaces
{
    /// <summary>
    /// The owner of the destination list, which edits and removes destinations for them.
    /// </summary>
    public interface IDestinationParent
    {
        void EditDestination(EditableDestination destination);

        void RemoveDestination(EditableDestination destination);
    }
}
