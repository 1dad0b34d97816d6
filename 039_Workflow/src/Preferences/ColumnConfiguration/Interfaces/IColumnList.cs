namespace Workflow.Preferences.ColumnConfiguration.Interfaces
{
    /// <summary>
    /// The column configuration being edited, as its columns see it.
    /// </summary>
    public interface IColumnList
    {
        bool HasProductIdColumn();

        ColumnItem GetColumn(string column, ColumnConfigType type);

        void SelectColumn(ColumnItem item);

        void SelectColumnType(ColumnConfigType type);

        void AddDuplicateColumnWithAdditionalType(ColumnItem originalItem, ColumnConfigType newType);

        void DeleteColumn(ColumnItem column);
    }
}
