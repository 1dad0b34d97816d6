namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Represents a method that converts a value between units.
    /// </summary>
    public delegate double UnitConversionMethod(double value);
}
