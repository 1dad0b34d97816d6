using Quaneren.Core;
using System.Windows;

namespace Quaneren.PatternSmith.Plugins
{
}
