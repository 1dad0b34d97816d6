/*
 * Widens the docking ToolWindow that hosts the attached element so the window's content fits. The
 * resize runs once, on either the element's first Loaded event or its first visibility change.
 * IsOnVisibilityChanges chooses between the two when the behavior attaches. Each handler
 * unsubscribes itself and detaches the behavior after one run, so later growth of the content does
 * not resize the window.
 */
using System.Windows;
using Microsoft.Expression.Interactivity.Core;
using System.Windows.Controls;
using System.Windows.Interactivity;
using ActiproSoftware.Windows.Controls.Docking;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class AutoSizeParentToolWindow : Behavior<FrameworkElement>
	{
		//Resizes the toolwindow to the correct width when it is shown,
		//based on the width of the content received

		public double Padding
		{
			get { return (double)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}
		/// <summary>
		/// Extra width added to the measured content width. The default is 10.
		/// </summary>
		public static readonly DependencyProperty PaddingProperty = 
			DependencyProperty.Register("Padding", typeof(double), typeof(AutoSizeParentToolWindow),
			new PropertyMetadata(10.0));

		private void UpdateToolWindowWidth()
		{
			//Find the toolwindow parent of this element (through the docking framework)
			var window = AssociatedObject.FindAncestor<ToolWindow>();

			// Nothing happens if there is no ToolWindow ancestor, if it is not loaded yet, or if
			// it is floating.
			if (window == null || !window.IsLoaded || window.IsFloating)
			{
				return;
			}

			var content = (FrameworkElement)window.Content;

			content.UpdateLayout();
			// Measuring with unbounded space makes DesiredSize the content's natural width, not a
			// width clipped to the window's current size.
			content.Measure(new Size(double.MaxValue, double.MaxValue));

			// The width only grows. For example, a natural width of 240 plus padding 10 gives 250,
			// which exceeds a docked width of 200, so the docked width becomes 250. A docked width
			// of 300 is left as it is.
			if (content.DesiredSize.Width + Padding > window.ContainerDockedSize.Width)
			{
				window.ContainerDockedSize = new Size(content.DesiredSize.Width + Padding, window.ContainerDockedSize.Height);
			}

			if (content.DesiredSize.Width + Padding > window.ContainerAutoHideSize.Width)
			{
				window.ContainerAutoHideSize = new Size(content.DesiredSize.Width + Padding, window.ContainerDockedSize.Height);
			}

			// Dock() is called only for a window that is already docked, so an auto-hidden window
			// is not turned into a docked one.
			if (window.State == DockingWindowState.Docked)
			{
				window.Dock();
			}
		}

		public bool IsOnVisibilityChanges
		{
			get { return (bool)GetValue(IsOnVisibilityChangesProperty); }
			set { SetValue(IsOnVisibilityChangesProperty, value); }
		}
		/// <summary>
		/// The default of false makes the resize run on Loaded.
		/// </summary>
		public static readonly DependencyProperty IsOnVisibilityChangesProperty = 
			DependencyProperty.Register("IsOnVisibilityChanges", typeof(bool), typeof(AutoSizeParentToolWindow),
			new PropertyMetadata(false));

		private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateToolWindowWidth();
			// One-shot: unhooking and detaching keeps any later visibility change from resizing
			// again.
			AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
			Detach();
		}

		private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
		{
			UpdateToolWindowWidth();
			AssociatedObject.Loaded -= AssociatedObject_Loaded;
			Detach();
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			// This value is read only here, so changing it after the behavior attaches has no
			// effect.
			if (IsOnVisibilityChanges)
			{
				AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
			}
			else
			{
				AssociatedObject.Loaded += AssociatedObject_Loaded;
			}
		}
	}
}
