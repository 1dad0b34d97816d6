using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Common.Localization;
using Quaneren.Common.Localization.Attributes;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Attributes;
using Quaneren.Common.UI.Controls;
using Quaneren.Common.UI.Dialogs;
using Quaneren.Common.UI.Localizers;
using Quaneren.Core;
using Quaneren.Core.Patterns.HatchFill;
using Quaneren.Plotting;
using Quaneren.Presentation.ProjectData;
using Quaneren.PartLibrary;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.HatchFill;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Pattern;
using Microsoft.Win32;
using ResX = Quaneren.PatternSmith.Common.Localization.Resource.MainWindowResource;
using CommonResource = Quaneren.PatternSmith.Common.Localization.Resource.CommonResource;
using Quaneren.Presentation.Plotting;
using Quaneren.PatternSmith.Preferences;
using Quaneren.PatternSmith.Plugins;
using Quaneren.Common.Dialogs;
using Quaneren.PatternSmith.Support;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Plotting.UI;
using Quaneren.PatternSmith.Toolbox.Measurement;
using Quaneren.PatternSmith.Common.Localization.Resource.Options;
using Quaneren.PatternSmith.Preferences.Options.ImportExport;
using Quaneren.Presentation.PatternData;
using Quaneren.PatternSmith.Toolbox.Outlining;
using Quaneren.Presentation.PatternData.PatternLibrary;
using Quaneren.Presentation.PatternData.PatternLibraryData;
using Quaneren.Presentation.Core.Patterns;
using Quaneren.Common.UI.Views;
using Quaneren.Common.UI.ViewModels;
using Quaneren.PatternSmith.MaterialLibraryIntegration;

namespace Quaneren.PatternSmith.PatternEditing
{
}
