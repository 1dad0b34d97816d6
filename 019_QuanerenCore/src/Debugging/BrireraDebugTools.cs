/*
 * Declares an empty class with no members in the debugging namespace.
 */
namespace Quaneren.Core.Debugging
{
    public class BrireraDebugTools
    {
    }
}
