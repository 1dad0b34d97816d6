/*
 * Supplies a WPF component resource key for the plotting view's scroll line stroke, created on
 * first access and then cached.
 */
using System.Windows;

namespace Quaneren.Presentation.Plotting.Themes
{
	public static class AssetResourceKeys
	{
		static ComponentResourceKey _plottingViewScrollLineStroke;
		public static ResourceKey PlottingViewScrollLineStroke => _plottingViewScrollLineStroke ?? (_plottingViewScrollLineStroke = new ComponentResourceKey(typeof(AssetResourceKeys), "PlottingViewLineStroke"));
	}
}
