/*
 * On a right-button release over the DataGrid, clears the current selection. The selection is kept
 * when the click landed inside a column header or on one of the selected rows. Only selected rows
 * with generated containers are deselected, because ContainerFromItem returns null for items whose
 * rows are not realized.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class DataGridDeselectAllOnRightMouse : Behavior<DataGrid>
	{
		private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!AssociatedObject.IsMouseOver || e.ChangedButton != MouseButton.Right)
			{
				return;
			}

			var de = (DependencyObject)e.OriginalSource;

			// Walks up the visual tree from the clicked element. A DataGridColumnHeader anywhere
			// above it means the click was on a header.
			while (de != null)
			{
				de = VisualTreeHelper.GetParent(de);

				if(de is DataGridColumnHeader)
				{
					return;
				}
			}

			var contextObjects = AssociatedObject.SelectedItems
				.Cast<object>()
				.Select(i => AssociatedObject.ItemContainerGenerator.ContainerFromItem(i) as DataGridRow)
				.Where(c => c != null)
				.ToList();

			// A right-click on any selected row keeps the whole selection.
			var anyContextIsMouseOver = contextObjects.Any(c => c.IsMouseOver);

			if (anyContextIsMouseOver)
			{
				return;
			}

			foreach (var item in contextObjects)
			{
				item.IsSelected = false;
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.MouseUp += AssociatedObject_MouseUp;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.MouseUp -= AssociatedObject_MouseUp;

			base.OnDetaching();
		}
	}
}
