namespace Quaneren.Presentation.Core.Converters
{
    /// <summary>
    /// Defines decimal format override of <see cref="UnitsConverter"/> and <see cref="AreaUnitsConverter"/> for <see cref="Project"/>
    /// </summary>
    public enum UnitsConvertersDecimalFormatOverride
    {
        /// <summary>
        /// Named after .NET fixed-point format specifiers; F2, for example, renders 1.5 as 1.50.
        /// </summary>
        F0,
        F1,
        F2,
        F3,
        F4,
        /// <summary>
        /// Use 2 decimal places for any unit.
        /// </summary>
        C,
        /// <summary>
        /// Use always the angle converter.
        /// </summary>
        Angle
    }
}
