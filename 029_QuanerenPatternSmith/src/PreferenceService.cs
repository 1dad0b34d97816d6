using Quaneren.Common.UI;
using Quaneren.PatternSmith.Launcher;
using Quaneren.PatternSmith.Preferences.Options;
using Quaneren.PatternSmith.Preferences.Options.Editor;
using Quaneren.Presentation.Core;
