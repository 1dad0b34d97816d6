using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.RibbonInterface
{
	/// <summary>
	/// The application's ribbon as the shared code sees it; a host registers an implementation for
	/// its ribbon control (see ActiproRibbonManager).
	/// </summary>
	[Obfuscation(Exclude = true)]
	public abstract class RibbonManager : ObservableObject
	{
		/// <summary>
		/// Selects the tab with the given header; false when there is none.
		/// </summary>
		public abstract bool ActivateTab(string header);

		public abstract bool IsApplicationMenuOpen { get; set; }

		public abstract IEnumerable<UIElement> Tabs { get; }
	}
}
