// Stand-in for WW.Cad (no registry serves it): the common base of the DXF entities that
// Quaneren.Conversion reads and writes.
using System;
using WW.Cad.IO;
using WW.Cad.Model.Tables;
using WW.Math;
using WW.Math.Geometry;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A drawing entity: its layer, color, space and coordinate system.
    /// </summary>
    public abstract class DxfEntity
    {
        private double _extrusionX, _extrusionY, _extrusionZ = 1;

        internal DxfEntity()
        {
            Color = EntityColor.ByLayer;
        }

        /// <summary>
        /// The entity's own color; by layer unless set.
        /// </summary>
        public EntityColor Color { get; set; }

        /// <summary>
        /// The layer; an entity without one is on layer "0".
        /// </summary>
        public DxfLayer Layer { get; set; }

        /// <summary>
        /// True for an entity drawn in a paper space layout (group 67).
        /// </summary>
        public bool PaperSpace { get; internal set; }

        /// <summary>
        /// The model the entity was read into.
        /// </summary>
        public DxfModel Model { get; internal set; }

        /// <summary>
        /// The transform from the coordinates the entity stores to world coordinates: for planar
        /// entities whose points are in their object coordinate system (arc, circle, 2D polylines,
        /// solid, text, insert) the one given by the extrusion direction; identity for entities that
        /// store world coordinates.
        /// </summary>
        public Matrix4D Transform
        {
            get
            {
                return HasObjectCoordinates
                    ? ObjectCoordinateSystem.ToWorld(Extrusion)
                    : Matrix4D.Identity;
            }
        }

        /// <summary>
        /// The extrusion direction (group 210).
        /// </summary>
        internal Vector3D Extrusion
        {
            get { return new Vector3D(_extrusionX, _extrusionY, _extrusionZ); }
        }

        internal virtual bool HasObjectCoordinates
        {
            get { return false; }
        }

        /// <summary>
        /// Takes one group of the entity's record; false if the entity has no use for it.
        /// </summary>
        internal virtual bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 8:
                    Layer = Model.GetOrAddLayer(group.Text.Trim());
                    return true;
                case 62:
                    // A true color (420) wins over the index that goes with it.
                    if (Color.ColorType != ColorType.ByColor)
                    {
                        Color = EntityColor.FromIndex((short)System.Math.Abs(group.Int));
                    }

                    return true;
                case 420:
                    Color = EntityColor.FromRgb(group.Int);
                    return true;
                case 67:
                    PaperSpace = group.Int == 1;
                    return true;
                case 210:
                    _extrusionX = group.Double;
                    return true;
                case 220:
                    _extrusionY = group.Double;
                    return true;
                case 230:
                    _extrusionZ = group.Double;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called once the whole record has been read.
        /// </summary>
        internal virtual void EndRead(DxfReaderState state)
        {
        }

        /// <summary>
        /// Writes the entity's record.
        /// </summary>
        internal virtual void Write(DxfGroupWriter writer)
        {
            throw new NotSupportedException(GetType().Name + " entities are not written to DXF.");
        }

        /// <summary>
        /// The point with the coordinate of the group (10..39) replaced.
        /// </summary>
        internal static Point3D With(Point3D point, DxfGroup group)
        {
            double value = group.Double;
            switch (group.Axis)
            {
                case 0:
                    return new Point3D(value, point.Y, point.Z);
                case 1:
                    return new Point3D(point.X, value, point.Z);
                default:
                    return new Point3D(point.X, point.Y, value);
            }
        }

        internal static Vector3D With(Vector3D vector, DxfGroup group)
        {
            Point3D point = With(new Point3D(vector.X, vector.Y, vector.Z), group);
            return new Vector3D(point);
        }

        internal static double ToRadians(double degrees)
        {
            return degrees * System.Math.PI / 180.0;
        }

        internal static double ToDegrees(double radians)
        {
            return radians * 180.0 / System.Math.PI;
        }
    }
}
