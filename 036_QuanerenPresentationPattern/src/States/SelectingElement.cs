/*
 * Data-free state; only its type distinguishes it from the other states.
 */
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
    public class SelectingElement : State
    {
    }
}
