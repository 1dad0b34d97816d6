// Stand-in for WW.Cad (no registry serves it): internal writer of group code / value pairs of an ASCII
// DXF file.
using System.Globalization;
using System.IO;
using WW.Cad.Model.Entities;
using WW.Cad.Util;
using WW.Math;

namespace WW.Cad.IO
{
    /// <summary>
    /// Writes groups, hands out entity handles and writes the part every entity starts with.
    /// </summary>
    internal sealed class DxfGroupWriter
    {
        private readonly TextWriter _writer;
        private int _nextHandle;

        public DxfGroupWriter(TextWriter writer, int firstHandle)
        {
            _writer = writer;
            _nextHandle = firstHandle;
        }

        /// <summary>
        /// The handle of the block record that owns the entities being written.
        /// </summary>
        public string Owner { get; set; }

        public int HandleSeed
        {
            get { return _nextHandle; }
        }

        public string NextHandle()
        {
            return (_nextHandle++).ToString("X", CultureInfo.InvariantCulture);
        }

        public void Write(int code, string value)
        {
            _writer.Write(code.ToString(CultureInfo.InvariantCulture).PadLeft(3));
            _writer.Write("\r\n");
            _writer.Write(DxfTextCodes.EncodeValue(value ?? string.Empty));
            _writer.Write("\r\n");
        }

        public void Write(int code, int value)
        {
            Write(code, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(int code, double value)
        {
            Write(code, value.ToString("0.0###############", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the point as the groups code, code + 10 and code + 20.
        /// </summary>
        public void Write(int code, Point3D point)
        {
            Write(code, point.X);
            Write(code + 10, point.Y);
            Write(code + 20, point.Z);
        }

        public void Write(int code, Vector3D vector)
        {
            Write(code, vector.X);
            Write(code + 10, vector.Y);
            Write(code + 20, vector.Z);
        }

        public void WriteColor(EntityColor color)
        {
            Write(62, color.ColorIndex);
            if (color.ColorType == ColorType.ByColor)
            {
                Write(420, color.Rgb);
            }
        }

        /// <summary>
        /// Starts an entity record: type, handle, owner, layer, color and paper space flag.
        /// Returns the entity's handle.
        /// </summary>
        public string BeginEntity(string type, DxfEntity entity, string owner = null)
        {
            string handle = NextHandle();
            Write(0, type);
            Write(5, handle);
            Write(330, owner ?? Owner);
            Write(100, "AcDbEntity");
            if (entity.PaperSpace)
            {
                Write(67, 1);
            }

            Write(8, entity.Layer?.Name ?? Model.Tables.DxfLayer.DefaultName);
            if (entity.Color != EntityColor.ByLayer)
            {
                WriteColor(entity.Color);
            }

            return handle;
        }
    }
}
