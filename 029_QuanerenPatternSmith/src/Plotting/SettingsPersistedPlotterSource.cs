/*
 * Reads and writes the selected plotter's Id in the application settings, saving them immediately
 * on each write.
 */
using System;

namespace Quaneren.PatternSmith.Plotting
{
    public class SettingsPersistedPlotterSource
    {
        public Guid Load()
        {
            return AppSettings.Default.SelectedPlotter;
        }

        public void Save(Guid guid)
        {
            AppSettings.Default.SelectedPlotter = guid;
            AppSettings.Default.Save();
        }
    }
}
