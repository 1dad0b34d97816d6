/*
 * Declares a parameterless delegate with no return value, visible only inside this assembly.
 */
namespace Quaneren.Presentation.Nesting
{
    internal delegate void FlawBuilderFunction();
}
