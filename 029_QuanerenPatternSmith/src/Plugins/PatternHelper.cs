using Quaneren.Core;
using ResX = Quaneren.PatternSmith.Common.Localization.Resource.RecombineForm;
using System.Windows;
using Quaneren.PatternSmith.Common.Dialogs;
using Quaneren.Presentation.ProjectData;

namespace Quaneren.PatternSmith.Plugins
{
}
