namespace Quaneren.Presentation.Core.DragDropFramework.Conditions
{
    /// <summary>
    /// Element is zero, so an unset hint means a single item.
    /// </summary>
    public enum ParameterModelHint
    {
        Element, // parameter is a single item
        Collection, // parameter is a collection of items
    }
}
