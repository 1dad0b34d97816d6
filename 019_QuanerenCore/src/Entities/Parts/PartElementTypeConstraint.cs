/*
 * Part element type constraint: None, Continuous, Discrete and All, numbered 0 to 3.
 */
namespace Quaneren.Core.Entities.Parts
{
    public enum PartElementTypeConstraint
    {
        None,
        Continuous,
        Discrete,
        All
    }
}
