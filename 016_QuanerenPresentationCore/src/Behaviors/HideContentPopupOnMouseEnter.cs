/*
 * When the mouse enters the attached element, hides each UniformContentPopup in the parent
 * ToolBar's Items for which References(this) is false.
 */
using System.Linq;
using System.Windows;
using Microsoft.Expression.Interactivity.Core;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class HideContentPopupOnMouseEnter : Behavior<FrameworkElement>
	{
		private void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
		{
			// Only a direct ToolBar parent counts. With any other parent, nothing is hidden.
			var parentPanel = AssociatedObject.Parent as ToolBar;

			if (parentPanel == null)
			{
				return;
			}

			// Only popups that are themselves ToolBar items are considered, not popups nested
			// deeper inside those items.
			var others = parentPanel.Items.OfType<UniformContentPopup>().Where(f => !f.References(this));

			foreach (var item in others)
			{
				item.Hide();
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;

			base.OnDetaching();
		}
	}
}
