/*
 * Declares an internal class with no members or behavior of its own.
 */
namespace Quaneren.PrintedGraphics.Editor.Parameters
{
    internal class RegenerateEntitiesFromMasterParameter
    {
    }
}
