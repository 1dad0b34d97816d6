using Quaneren.Common.Localization;
using Quaneren.Common.UI;
using Quaneren.Core.Windows.ShellIntegration;
using Quaneren.Material.Server;
using Quaneren.PatternSmith.Launcher;
using Quaneren.PatternSmith.Preferences.Options;
using Quaneren.PatternSmith.Preferences.Options.Editor;
using Quaneren.Presentation.Core;
using PreferenceResource = Quaneren.Common.Localization.Resource.PreferenceResource;
