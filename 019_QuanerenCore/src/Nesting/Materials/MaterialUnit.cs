/*
 * Material units, six members numbered 0 to 5, alternating linear and square units for feet, yards
 * and meters. Each Description is text prefixed with MaterialUnit; for example, SquareYards maps
 * to MaterialUnitSquareYards.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Core.Nesting.Materials
{
    [Obfuscation(Exclude = true)]
    public enum MaterialUnit
    {
        [Description("MaterialUnitLinearFeet")]
        LinearFeet,
        [Description("MaterialUnitSquareFeet")]
        SquareFeet,
        [Description("MaterialUnitLinearYards")]
        LinearYards,
        [Description("MaterialUnitSquareYards")]
        SquareYards,
        [Description("MaterialUnitLinearMeters")]
        LinearMeters,
        [Description("MaterialUnitSquareMeters")]
        SquareMeters,
    }
}
