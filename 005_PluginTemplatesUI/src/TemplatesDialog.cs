using System;
using System.ComponentModel;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Unity;

namespace Plugin.Templates.UI
{
	/// <summary>
	/// Wrapper for the dialog that consists of the main window and the docking container.
	/// </summary>
	public class TemplatesDialog
	{
		public static ITemplatesEditingContainer SetupTemplatesEditingContainer(Template template, TemplatesDataContainer container, ToolCollection toolCollection, ToolMap toolMap)
		{
			return new TemplatesWindowContext(template, container, toolCollection, toolMap);
		}

		/// <summary>
		/// Brings up the dialog window containing the ribbon.
		/// </summary>
		public static void Show(ITemplatesEditingContainer context, TemplatesDataContainer container, EventHandler contentRenderedHandler)
		{
			var window = ApplicationContainer.Default.Resolve<TemplatesWindow>();
			window.DataContext = context;
			// The context takes the ribbon for its ribbon manager, whose tabs it switches to edit a
			// variable.
			(context as IViewObtainer)?.InterfaceWithView("TemplatesWindowRibbon", window.Ribbon);
			CancelEventHandler onClosing = null;
			// The handler is declared first and assigned after so the lambda can unsubscribe
			// itself, so the state is saved and the context cleaned up once only.
			onClosing = (sender, e) =>
			{
				// A closing cancelled earlier, for example by a declined confirmation, must not
				// save the state or clean up the context, since the window stays open.
				if (e.Cancel)
				{
					return;
				}
				window.Closing -= onClosing;
				AppUtilities.SaveWindowState(window, container.Settings);
				context.Cleanup();
			};
			window.Closing += onClosing;
			window.Closed += Window_OnClosed;
			if (contentRenderedHandler != null)
			{
				window.ContentRendered += contentRenderedHandler;
			}

			AppUtilities.SetupWindow(window, container.Settings);
			// This blocks until the window closes.
			window.ShowDialog();
		}

		private static void Window_OnClosed(object sender, EventArgs eventArgs)
		{
			var window = (Window)sender;
			window.Closed -= Window_OnClosed;
			// Each close resets the container, so the next dialog resolves a fresh window and
			// docking manager.
			ApplicationContainer.Reset();
		}
	}
}
