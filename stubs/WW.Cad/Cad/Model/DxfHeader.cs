// Stand-in for WW.Cad (no registry serves it): the header variables of a drawing that Quaneren.Conversion
// reads and sets.
namespace WW.Cad.Model
{
    /// <summary>
    /// Header variables of a drawing ($ANGDIR, $EXTNAMES, $INSUNITS).
    /// </summary>
    public class DxfHeader
    {
        internal DxfHeader()
        {
            AngularDirection = AngularDirection.CounterClockwise;
            InsUnits = DrawingUnits.Unitless;
        }

        /// <summary>
        /// $ANGDIR: the direction in which the drawing counts positive angles.
        /// </summary>
        public AngularDirection AngularDirection { get; internal set; }

        /// <summary>
        /// $EXTNAMES: names of up to 255 characters with spaces and most other characters allowed.
        /// </summary>
        public bool ExtendedNames { get; set; }

        /// <summary>
        /// $INSUNITS: the drawing units of block inserts and of the drawing.
        /// </summary>
        public DrawingUnits InsUnits { get; set; }
    }
}
