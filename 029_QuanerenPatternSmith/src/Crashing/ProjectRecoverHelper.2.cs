using System.Runtime.ExceptionServices;
using Quaneren.Core.Logging;

namespace Quaneren.PatternSmith.Crashing
{
}
