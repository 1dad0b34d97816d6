using System.Runtime.ExceptionServices;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core.Services;
using Quaneren.Presentation.ProjectBuilder;
using Quaneren.Presentation.ProjectData;

namespace Quaneren.PatternSmith.Crashing
{
}
