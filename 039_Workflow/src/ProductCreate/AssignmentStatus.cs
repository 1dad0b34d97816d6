namespace Workflow.ProductCreate
{
    /// <summary>
    /// Where a pattern or nest of a project file is used among the materials of the edited product.
    /// </summary>
    public enum AssignmentStatus
    {
        Unassigned,
        AssignedToAMaterial,
        AssignedInCurrentMaterial,
        AssignedInOtherAndCurrentMaterial
    }
}
