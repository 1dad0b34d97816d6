/*
 * Root part of the settings class. It holds the general library and save fields initialized from
 * their defaults, and implements IThemeSettings explicitly by forwarding SelectedThemeIndex to the
 * base class.
 */
using System;
using Quaneren.Common.UI;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings : UiSettingsBase, IThemeSettings
    {
        private string _libraryLocation = LibraryLocationDefault;
        private int _saveIdleDuration = SaveIdleDurationDefault;
        private DateTime _lastSaveTime = LastSaveTimeDefault;

        public AppSettings()
        {
        }

        int IThemeSettings.SelectedThemeIndex
        {
            get => base.SelectedThemeIndex;
            set => base.SelectedThemeIndex = value;
        }
    }
}
