namespace Workflow.Data.Product.Properties
{
    /// <summary>
    /// How the value of a templates variable is meant.
    /// </summary>
    public enum WorkflowTemplatesVariableType
    {
        Length,
        Angle,
        String
    }
}
