/*
 * Implements the ribbon interface over a settable ribbon control, selecting tabs by label and
 * reading or setting the application menu state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Quaneren.Core;
using Quaneren.Presentation.Core.RibbonInterface;
using Ribbon = ActiproSoftware.Windows.Controls.Ribbon.Ribbon;
using Tab = ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab;

namespace Quaneren.Common.UI.Actipro
{
	public class ActiproRibbonManager : RibbonManager
	{
		public override bool ActivateTab(string header)
		{
			// Returns false when no ribbon is set or no tab's label equals header; the first
			// matching tab wins.
			var tab = Ribbon?.Tabs.FirstOrDefault(t => t.Label == header);
			if (tab == null) return false;
			Ribbon.SelectedTab = tab;
			return true;
		}

		public Ribbon Ribbon { get; set; }

		/// <summary>
		/// Reads as false and ignores writes while no ribbon is set.
		/// </summary>
		public override bool IsApplicationMenuOpen
		{
			get => Ribbon != null && Ribbon.IsApplicationMenuOpen;
			set
			{
				if (Ribbon == null) return;
				Ribbon.IsApplicationMenuOpen = value;
			}
		}

		/// <summary>
		/// Has no null check, so Ribbon must be set before Tabs is read.
		/// </summary>
		public override IEnumerable<UIElement> Tabs => Ribbon.Tabs;
	}
}
