namespace Workflow.Data.Configuration
{
    /// <summary>
    /// What the values of an order file column are used for.
    /// </summary>
    public enum ColumnType
    {
        ProductIdColumn,
        RequiredProductPropertyColumn,
        OptionalProductBinColumn,
        MaterialIdColumn,
        PatternRotationalParameterColumn,
        TemplatesLengthVariableColumn,
        TemplatesAngleVariableColumn,
        TemplatesStringVariableColumn,
        TextReplacementColumn,
        NotAssigned
    }
}
