// Stand-in for WW.Cad (no registry serves it): the enumerations of the drawing model that
// Quaneren.Conversion uses.
namespace WW.Cad.Model
{
    /// <summary>
    /// The DXF version a model is written as.
    /// </summary>
    public enum DxfVersion
    {
        /// <summary>
        /// AutoCAD 2013 drawing format (AC1027).
        /// </summary>
        Dxf27
    }

    /// <summary>
    /// Values of $INSUNITS. Other codes of a file are kept as their number.
    /// </summary>
    public enum DrawingUnits
    {
        Unitless = 0,
        Inches = 1,
        Feet = 2,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
        Yards = 10
    }

    /// <summary>
    /// Values of $ANGDIR.
    /// </summary>
    public enum AngularDirection
    {
        CounterClockwise = 0,
        Clockwise = 1
    }
}
