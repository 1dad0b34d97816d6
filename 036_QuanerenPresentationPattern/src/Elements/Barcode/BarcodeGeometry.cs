/*
 * Exposes a barcode entity's text, center, height, rotation and print-with-text flag as bindable
 * properties, and keeps a QR code bitmap of its text. The constructor and Refresh copy the
 * entity's values into backing fields. Each property setter checks the new value, stores it
 * through Set, builds a changed copy of the entity with With, and passes the old and new entities
 * with a BarcodeGeometryReport to Editor.ReplaceEntity. Refresh accepts a replacement entity,
 * re-syncs the fields from it without issuing further replacements, and rebuilds the bitmap. A
 * relay command replaces the barcode with a text entity.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Pattern.Elements.Text;
using GalaSoft.MvvmLight.Command;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class BarcodeGeometry : ElementGeometry
    {
        public BarcodeGeometry(IEditor editor, Entity entity) : base(editor)
        {
            // A null entity, or one that is not a BarcodeEntity, makes the cast yield null and
            // throws ArgumentNullException.
            Entity = entity as BarcodeEntity ?? throw new ArgumentNullException(nameof(entity));

            _text = Entity.Text;
            _centerX = Entity.Center.X;
            _centerY = Entity.Center.Y;
            _height = Entity.Height;
            _rotation = Entity.Rotation;
            _printWithText = Entity.PrintWithText;

            // Assigned to the field rather than the property, so no change notification is raised
            // during construction.
            _barcodeImage = MakeBitmap();
        }

        public BarcodeEntity Entity { get; private set; }

        public override void Refresh(Entity entity)
        {
            // A direct cast, so an entity of another type throws InvalidCastException here.
            Entity = (BarcodeEntity)entity;

            // Set writes the fields directly instead of going through the public setters, so
            // syncing from the entity never calls ReplaceEntity again.
            Set(() => Text, ref _text, Entity.Text);

            Set(() => CenterX, ref _centerX, Entity.Center.X);
            Set(() => CenterY, ref _centerY, Entity.Center.Y);

            Set(() => Height, ref _height, Entity.Height);

            Set(() => Rotation, ref _rotation, Entity.Rotation);

            Set(() => PrintWithText, ref _printWithText, Entity.PrintWithText);

            // The bitmap is regenerated on every refresh, even when the text is unchanged.
            BarcodeImage = MakeBitmap();
        }

        private Bitmap _barcodeImage;

        public Bitmap BarcodeImage
        {
            get => _barcodeImage;
            private set => Set(() => BarcodeImage, ref _barcodeImage, value);
        }

        /// <summary>
        /// A GeometryPoint is focused as given; any other state, including null, focuses the Text
        /// property.
        /// </summary>
        public override void Focus(object state)
        {
            switch (state)
            {
                case GeometryPoint geometryPoint:
                    base.Focus(geometryPoint);
                    break;
                default:
                    base.Focus(BarcodeGeometryFocusProperty.Text);
                    break;
            }
        }

        private Bitmap MakeBitmap()
        {
            // Null or empty text yields no bitmap, so BarcodeImage is null.
            if (string.IsNullOrEmpty(Entity.Text))
            {
                return null;
            }

            return BarcodeImageUtility.GenerateQrCodeBitmap(Entity.Text, true);
        }

        private string _text;
        private void ChangeText(string text)
        {
            // Blank or whitespace text is rejected; raising PropertyChanged makes the binding
            // re-read the old value, so the edit reverts.
            if (string.IsNullOrWhiteSpace(text))
            {
                RaisePropertyChanged(() => Text);
                return;
            }

            // An ordinal match with the current text skips the replacement entirely.
            if (string.CompareOrdinal(_text, text) == 0)
            {
                return;
            }

            Set(() => Text, ref _text, text);

            var newEntity = Entity.With(text: _text);

            var report = new BarcodeGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public string Text
        {
            get => _text;
            set => ChangeText(value);
        }

        private double _centerX;
        private double _centerY;
        private void ChangeCenter(double x, double y)
        {
            var point = new Point2d(x, y);

            // A new center within LengthUnitsTolerance of the entity's current center counts as no
            // move; notifying both coordinates resets the bound fields.
            if (point.IsWithinCircle(Entity.Center, LengthUnitsTolerance))
            {
                RaisePropertyChanged(() => CenterX);
                RaisePropertyChanged(() => CenterY);
                return;
            }

            Set(() => CenterX, ref _centerX, x);
            Set(() => CenterY, ref _centerY, y);

            var newEntity = Entity.With(center: point);

            var report = new BarcodeGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double CenterX
        {
            get => _centerX;
            // Changing one coordinate pairs it with the other coordinate's stored value.
            set => ChangeCenter(value, _centerY);
        }

        public double CenterY
        {
            get => _centerY;
            set => ChangeCenter(_centerX, value);
        }

        private double _height;
        private void ChangeHeight(double height, Tool tool)
        {
            // The comparison uses the requested height before clamping.
            if (IsEqual(_height, height))
            {
                return;
            }

            // The minimum height is 0.0625 for a tool whose process type is Reference and 0.125
            // otherwise; for example, 0.1 on a non-Reference tool is stored as 0.125.
            var minimum = tool.ProcessType == ProcessType.Reference ? 0.0625 : 0.125;

            Set(() => Height, ref _height, Math.Max(height, minimum));

            var newEntity = Entity.With(height: _height);

            var report = new BarcodeGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double Height
        {
            get => _height;
            set => ChangeHeight(value, Editor.GetPlottingTool(Entity.Layer));
        }

        private double _rotation;
        private void ChangeRotation(double rotation)
        {
            // The angle is normalized by ConstrainAngle before both the comparison and the store,
            // so a value equivalent to the current rotation causes no replacement.
            if (IsEqualAngle(_rotation, rotation.ConstrainAngle(true)))
            {
                return;
            }

            Set(() => Rotation, ref _rotation, rotation.ConstrainAngle(true));

            var newEntity = Entity.With(rotation: _rotation);

            var report = new BarcodeGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double Rotation
        {
            get => _rotation;
            set => ChangeRotation(value);
        }
    
        private bool _printWithText;
        private void ChangePrintWithText(bool printWithText)
        {
            if (_printWithText == printWithText)
            {
                return;
            }

            Set(() => PrintWithText, ref _printWithText, printWithText);

            var newEntity = Entity.With(printWithText: _printWithText);

            var report = new BarcodeGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public bool PrintWithText
        {
            get => _printWithText;
            set => ChangePrintWithText(value);
        }

        private void ConvertToText()
        {
            // The layer for the new text entity is chosen by TextGeometry.GetSupportedLayer from
            // the editing source and this barcode.
            var newEntity = Entity.ToTextEntity(layer: TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, Entity));

            var report = new BarcodeGeometryReport(Entity, newEntity);

            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        private RelayCommand _convertToTextCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public RelayCommand ConvertToTextCommand => _convertToTextCommand ?? (_convertToTextCommand = new RelayCommand(ConvertToText));
    }
}
