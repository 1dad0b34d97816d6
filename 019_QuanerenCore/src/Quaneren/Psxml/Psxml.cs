/*
 * Writers that turn doubles, 2D points and 3D points into text for the Psxml format. Each passes
 * its base two short names and a formatter lambda that reads dt.ScalarFormat when it runs, so a
 * later change to that format changes the output.
 */
using System.Globalization;

using Psxml = Quaneren.Psxml;

using Quaneren.Mathematics;

namespace Quaneren.Psxml
{
    public delegate T Creator<T>();
    public delegate string Formatter<T>(T value);
    /// <summary>
    /// Follows the TryParse pattern: success comes back as the return value and the parsed result
    /// through out.
    /// </summary>
    public delegate bool Parser<T>(string str, out T value);

    public class PsxmlDTScalarWriter : PsxmlDTWriter<double>
    {
        public PsxmlDTScalarWriter(PsxmlDT dt)
            : base("s", "sa", value => value.ToString(dt.ScalarFormat, CultureInfo.InvariantCulture), dt)
        {
        }

    }

    public class PsxmlDTVectorWriter : PsxmlDTWriter<Point2d>
    {
        public PsxmlDTVectorWriter(PsxmlDT dt) :
            base("v", "va", value => value.ToString(dt.ScalarFormat, CultureInfo.InvariantCulture), dt)
        {
        }
    }

    public class PsxmlDTVector3dWriter : PsxmlDTWriter<Point3d>
    {
        public PsxmlDTVector3dWriter(PsxmlDT dt)
            : base("v3", "v3a", value => value.ToString(dt.ScalarFormat, CultureInfo.InvariantCulture), dt)
        {
        }
    }
}
