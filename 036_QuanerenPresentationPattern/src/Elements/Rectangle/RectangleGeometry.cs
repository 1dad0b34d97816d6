/*
 * Exposes a rectangle's start point, width, height and rotation as bindable values for the
 * properties panel. Each setter caches the new value and builds a replacement entity. It then
 * hands old and new entities with a RectangleGeometryReport to Editor.ReplaceEntity. Refresh goes
 * the other way, reloading the cache from an updated entity. The cached fields and Entity must
 * stay in step, since each change builds from the current Entity.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    #region Classes

    [Obfuscation(Exclude = true)]
    public class RectangleGeometry : ElementGeometry
    {
        #region Constructors

        /// <summary>
        /// A null entity or one of another type both end in ArgumentNullException, because the
        /// as-cast yields null.
        /// </summary>
        public RectangleGeometry(IEditor editor, Entity entity) : base(editor)
        {
            Entity = entity as RectangleEntity ?? throw new ArgumentNullException(nameof(entity));
            _startX = Entity.A.X;
            _startY = Entity.A.Y;
            _width = (double)Entity.Width;
            _height = (double)Entity.Height;
            _rotation = Entity.Rotation;
        }

        #endregion

        #region Properties

        public RectangleEntity Entity { get; private set; }

        /// <summary>
        /// Writes the fields through Set rather than the public setters, so reloading never issues
        /// another ReplaceEntity.
        /// </summary>
        public override void Refresh(Entity entity)
        {
            Entity = (RectangleEntity)entity;

            Set(() => StartX, ref _startX, Entity.A.X);
            Set(() => StartY, ref _startY, Entity.A.Y);
            Set(() => Width, ref _width, (double)Entity.Width);
            Set(() => Height, ref _height, (double)Entity.Height);
            Set(() => Rotation, ref _rotation, Entity.Rotation);
        }

        /// <summary>
        /// Moves the rectangle without resizing it. For example, Start (10,5) and B (30,20) with
        /// x=12 give a translation of (2,0) and a new B of (32,20).
        /// </summary>
        private void ChangeStart(double x, double y)
        {
            var start = new Point2d(x, y);

            // A move within LengthUnitsTolerance is ignored. Raising change notices still makes a
            // bound field re-read the stored coordinates instead of keeping the typed text.
            if (start.IsWithinCircle(Entity.Start, LengthUnitsTolerance))
            {
                RaisePropertyChanged(() => StartX);
                RaisePropertyChanged(() => StartY);
                return;
            }

            Set(() => StartX, ref _startX, x);
            Set(() => StartY, ref _startY, y);

            var translation = start - Entity.Start;
            var newEntity = (RectangleEntity)RectangleGeometryPointBuilder.BuildEntityWith(Entity, start, start, Entity.B + translation);
            var report = new RectangleGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double StartX
        {
            get => _startX;
            set => ChangeStart(value, _startY);
        }

        public double StartY
        {
            get => _startY;
            set => ChangeStart(_startX, value);
        }

        /// <summary>
        /// The equality test compares the raw input, so a negative or tiny width still passes it
        /// and is then clamped.
        /// </summary>
        private void ChangeWidth(double width)
        {
            if (IsEqual(_width, width))
            {
                RaisePropertyChanged(() => Width);
                return;
            }

            // Width is floored at 0.0195. For example, an input of -3 stores and sends 0.0195.
            Set(() => Width, ref _width, Math.Max(width, 0.0195));

            // Here the width is passed positionally after an explicit default(Point2d?).
            var newEntity = Entity.With(default(Layer), default(ReadOnlyCollection<Layer>), default(Seam), default(ReadOnlyCollection<DynamicEntity>), default(Point2d?), new PositiveDouble(_width)); 
            var report = new RectangleGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double Width
        {
            get => _width;
            set => ChangeWidth(value);
        }

        private void ChangeHeight(double height)
        {
            if (IsEqual(_height, height))
            {
                RaisePropertyChanged(() => Height);
                return;
            }

            Set(() => Height, ref _height, Math.Max(height, 0.0195));

            // Only height is named, so the other optional arguments keep the entity's current
            // values.
            var newEntity = Entity.With(default(Layer), default(ReadOnlyCollection<Layer>), default(Seam), default(ReadOnlyCollection<DynamicEntity>), height: new PositiveDouble(_height)); 
            var report = new RectangleGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double Height
        {
            get => _height;
            set => ChangeHeight(value);
        }

        private void ChangeRotation(double rotation)
        {
            // The angle arrives already passed through ConstrainAngle by the setter, so the
            // comparison uses that form.
            if (IsEqualAngle(_rotation, rotation))
            {
                RaisePropertyChanged(() => Rotation);
                return;
            }

            Set(() => Rotation, ref _rotation, rotation);

            var newEntity = Entity.With(default(Layer), default(ReadOnlyCollection<Layer>), default(Seam), default(ReadOnlyCollection<DynamicEntity>), rotation: _rotation);
            var report = new RectangleGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double Rotation
        {
            get => _rotation;
            set => ChangeRotation(value.ConstrainAngle(true));
        }

        #endregion

        #region Fields

        private double _startX;
        private double _startY;
        private double _width;
        private double _height;
        private double _rotation;

        #endregion
    }

    #endregion
}
