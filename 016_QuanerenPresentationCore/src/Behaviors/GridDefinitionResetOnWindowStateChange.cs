/*
 * Doubles grid row heights and column widths that sit within one unit of their minimum when the
 * window the grid was attached in returns to the Normal state. OnAttached registers the grid
 * against whichever window is active at that moment, in a static dictionary shared by all
 * instances, and hooks that window's StateChanged; OnDetaching unhooks and clears every registered
 * window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class GridDefinitionResetOnWindowStateChange : Behavior<Grid>
	{
		private static readonly Dictionary<Window, Grid> RegisteredWindows = new Dictionary<Window, Grid>();

		private static void ActiveWindow_StateChanged(object sender, EventArgs e)
		{
			var activeWindow = (Window)sender;

			if (!RegisteredWindows.ContainsKey(activeWindow))
			{
				throw new MissingPrimaryKeyException(
					"Window state change handler triggered but window is not registered to update a row definition in a grid.");
			}

			if (activeWindow.WindowState != WindowState.Normal)
			{
				return;
			}

			Grid grid = RegisteredWindows[activeWindow];

			foreach (RowDefinition rowDefinition in grid.RowDefinitions)
			{
				if (rowDefinition.MinHeight != 0)
				{
					// Example: MinHeight 50 with Height 50.4 differs by 0.4, so the row becomes
					// 100 in the same unit type; Height 60 is left unchanged.
					if (Math.Abs(rowDefinition.Height.Value - rowDefinition.MinHeight) < 1)
					{
						rowDefinition.Height = new GridLength(rowDefinition.MinHeight * 2, rowDefinition.Height.GridUnitType);
					}
				}
			}

			foreach (ColumnDefinition columnDefinition in grid.ColumnDefinitions)
			{
				if (columnDefinition.MinWidth != 0)
				{
					if (Math.Abs(columnDefinition.Width.Value - columnDefinition.MinWidth) < 1)
					{
						columnDefinition.Width = new GridLength(columnDefinition.MinWidth * 2, columnDefinition.Width.GridUnitType);
					}
				}
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			// Only the active window is registered; with no active window, or one already
			// registered, this grid is not hooked.
			Window activeWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
			if (activeWindow == null ||
				RegisteredWindows.ContainsKey(activeWindow))
			{
				return;
			}

			activeWindow.StateChanged += ActiveWindow_StateChanged;
			RegisteredWindows.Add(activeWindow, AssociatedObject);
		}

		protected override void OnDetaching()
		{
			foreach (var kvp in RegisteredWindows)
			{
				kvp.Key.StateChanged -= ActiveWindow_StateChanged;
			}

			RegisteredWindows.Clear();
			base.OnDetaching();
		}
	}
}
