using System.Collections.Concurrent;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Materials;
using Quaneren.Core.Optimization;
using Quaneren.Core.Optimization.Nesting;
using Quaneren.Core.Patterns;
using Quaneren.Nesting;
using Quaneren.Plotting;
using Quaneren.Plotting.Data;
using Quaneren.Plotting.Data.Materials;
using Quaneren.Plotting.Engine;
using Quaneren.Presentation.Core.Nesting;
using Quaneren.Presentation.ProjectData;
using ResX = Quaneren.PatternSmith.Common.Localization.Resource.RecutResource;
using NestCollection = Quaneren.Presentation.ProjectData.NestCollection;


namespace Quaneren.PatternSmith.Plotting.Recuts
{
}
