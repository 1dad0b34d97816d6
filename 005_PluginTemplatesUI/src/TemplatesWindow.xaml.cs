/*
 * Hosts the template editor window. Help opens online help. On closing, if no finalization mode
 * was chosen, the user confirms cancelling, which finalizes edits as Cancel, or the close is
 * vetoed.
 */
using System.ComponentModel;
using System.Windows.Input;
using Quaneren.Common.UI.About;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI
{
	/// <summary>
	/// The template editor's Ribbon window.
	/// </summary>
	public partial class TemplatesWindow : IWindow
	{
		public TemplatesWindow()
		{
			InitializeComponent();
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelpExecute));
		}

		private static void OnApplicationHelpExecute(object sender, ExecutedRoutedEventArgs e)
		{
			About.OpenWebAddress("https://help.vendor.example/docs/templates/");
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (DataContext is TemplatesWindowContext context)
			{
				if (!context.SelectedFinalizationMode.HasValue)
				{
					if (context.ShowCancelConfirmation())
					{
						context.FinalizeEdits(TemplatesFinalizationMode.Cancel);
					}
					else
					{
						e.Cancel = true;
					}
				}
			}
			// A veto here, including one set before this override ran, skips saving the dock
			// layout.
			if (e.Cancel)
			{
				base.OnClosing(e);
				return;
			}

			Dock?.SaveLayout();

			base.OnClosing(e);
		}

		private void TemplatesWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// Unsubscribing makes activation happen only on the first load.
			Loaded -= TemplatesWindow_OnLoaded;
			Activate();
		}
	}
}
