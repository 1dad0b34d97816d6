/*
 * Provides resource keys for theme assets such as tool window brushes, the logo background and
 * wizard title colours, so XAML and code can look them up. Each key is a ComponentResourceKey
 * built from this class's type and a fixed string ID. It is created on the first read of its
 * property and cached in a static field. ComponentResourceKey equality compares type and ID, so
 * lookups match the resource definitions keyed the same way.
 */
using System.Windows;

namespace Quaneren.Common.UI.Themes
{
	public static class AssetResourceKeys
	{
		#region Keys

		/// <summary>
		/// Each field starts null and is filled by its property's ??= on first access.
		/// </summary>
		static ComponentResourceKey _toolWindowBackground;
		static ComponentResourceKey _toolWindowBorderBrush;
		static ResourceKey _quanerenLogoBackground;
		static ResourceKey _wizardScreenTitleForeground;
		static ResourceKey _wizardScreenInvalidTitleForeground;

		public static ResourceKey ToolWindowBackground =>
			_toolWindowBackground ??= new ComponentResourceKey(typeof(AssetResourceKeys), "ToolWindowBackground");

		public static ResourceKey ToolWindowBorderBrush =>
			_toolWindowBorderBrush ??= new ComponentResourceKey(typeof(AssetResourceKeys), "ToolWindowBorderBrush");

		public static ResourceKey QuanerenLogoBackground =>
			_quanerenLogoBackground ??= new ComponentResourceKey(typeof(AssetResourceKeys), "QuanerenLogoBackground");

		public static ResourceKey WizardScreenTitleForeground =>
			_wizardScreenTitleForeground ??= new ComponentResourceKey(typeof(AssetResourceKeys), "WizardScreenTitleForeground");

		public static ResourceKey WizardScreenInvalidTitleForeground =>
			_wizardScreenInvalidTitleForeground ??= new ComponentResourceKey(typeof(AssetResourceKeys), "WizardScreenInvalidTitleForeground");

		#endregion
	}
}
