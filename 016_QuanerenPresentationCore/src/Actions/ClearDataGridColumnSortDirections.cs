/*
 * Trigger action that sets SortDirection to null on each column of the attached DataGrid, clearing
 * the header sort indicators; the sort descriptions of the grid's items view are not changed by
 * this.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.Actions
{
  public class ClearDataGridColumnSortDirections : TriggerAction<DataGrid>
  {
    #region Overrides of TriggerAction<DataGrid>
    /// <summary>
    /// Clears the column sort directions.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    protected override void Invoke(object parameter)
    {
      AssociatedObject.Columns.ForEach(c => c.SortDirection =(ListSortDirection?)null);
    }

    #endregion Overrides of TriggerAction<DataGrid>
  }
}
