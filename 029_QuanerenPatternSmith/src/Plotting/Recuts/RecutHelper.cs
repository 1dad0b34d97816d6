using System.Collections.Concurrent;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Patterns;
using Quaneren.Nesting;
using Quaneren.Plotting;
using Quaneren.Plotting.Data;


namespace Quaneren.PatternSmith.Plotting.Recuts
{
}
