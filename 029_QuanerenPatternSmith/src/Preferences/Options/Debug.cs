/*
 * Option page titled Debug that exposes the application-wide debug settings.
 */
using System.Windows;
using Quaneren.PatternSmith.Debugging;


namespace Quaneren.PatternSmith.Preferences.Options
{
	public class Debug : OptionItemContext
	{
		public override string Header => "Debug";
		public DebugSettings SettingsSource => AppSettings.Default.DebugSettings;
	}
}
