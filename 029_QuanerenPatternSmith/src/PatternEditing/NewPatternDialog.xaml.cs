using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Plotting;
using Quaneren.PartLibrary;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Pattern;
using Microsoft.Win32;
using Quaneren.Presentation.Plotting;
using Quaneren.PatternSmith.Preferences;
using Quaneren.PatternSmith.Plugins;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Preferences.Options.ImportExport;

namespace Quaneren.PatternSmith.PatternEditing
{
}
