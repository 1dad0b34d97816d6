// Stand-in for WW.Cad (no registry serves it): the INSERT entity (a block reference).
using WW.Cad.IO;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// Places a block: scaled, then rotated, then moved to the insertion point (INSERT).
    /// </summary>
    public class DxfInsert : DxfEntity
    {
        internal DxfInsert()
        {
            ScaleFactor = new Vector3D(1, 1, 1);
        }

        public DxfInsert(DxfBlock block, Point3D insertionPoint)
            : this()
        {
            Block = block;
            InsertionPoint = insertionPoint;
        }

        /// <summary>
        /// The block placed; null when the file names a block it does not define.
        /// </summary>
        public DxfBlock Block { get; internal set; }

        /// <summary>
        /// The block name as the file gives it (group 2).
        /// </summary>
        internal string BlockName { get; private set; }

        public Point3D InsertionPoint { get; private set; }

        /// <summary>
        /// The scale along X, Y and Z (groups 41 to 43).
        /// </summary>
        public Vector3D ScaleFactor { get; private set; }

        /// <summary>
        /// The rotation in radians.
        /// </summary>
        public double Rotation { get; set; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 2:
                    BlockName = group.Text.Trim();
                    return true;
                case 10:
                case 20:
                case 30:
                    InsertionPoint = With(InsertionPoint, group);
                    return true;
                case 41:
                    ScaleFactor = new Vector3D(group.Double, ScaleFactor.Y, ScaleFactor.Z);
                    return true;
                case 42:
                    ScaleFactor = new Vector3D(ScaleFactor.X, group.Double, ScaleFactor.Z);
                    return true;
                case 43:
                    ScaleFactor = new Vector3D(ScaleFactor.X, ScaleFactor.Y, group.Double);
                    return true;
                case 50:
                    Rotation = ToRadians(group.Double);
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void EndRead(DxfReaderState state)
        {
            state.Inserts.Add(this);
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("INSERT", this);
            writer.Write(100, "AcDbBlockReference");
            writer.Write(2, Block.Name);
            writer.Write(10, InsertionPoint);
            if (ScaleFactor.X != 1 || ScaleFactor.Y != 1 || ScaleFactor.Z != 1)
            {
                writer.Write(41, ScaleFactor.X);
                writer.Write(42, ScaleFactor.Y);
                writer.Write(43, ScaleFactor.Z);
            }

            if (Rotation != 0)
            {
                writer.Write(50, ToDegrees(Rotation));
            }
        }
    }
}
