/*
 * Property-panel model that edits one or more barcode entities together. The constructor turns the
 * entities into a read-only barcode collection and renders a QR bitmap from their shared text.
 * Each property reads a consolidated value across Entities through ConsolidationHelper. On write,
 * each property passes the helper the editor, the entities, a With-based copier and a
 * BarcodeGeometryReport factory, so changes carry an undo report. ConvertToTextCommand replaces
 * the barcodes with text entities on a layer suitable for text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.Command;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedBarcodeGeometry : ConsolidatedElementGeometry
    {
        public ConsolidatedBarcodeGeometry(IEditor editor, IEnumerable<Entity> entities)
            : base(editor)
        {
            // The null-conditional keeps a null argument as null, so the next line can report it
            // as ArgumentNullException. Cast throws if any entity is not a BarcodeEntity.
            var barcodeEntities = entities?
                .Cast<BarcodeEntity>()
                .ToList()
                .AsReadOnly();

            if (barcodeEntities == null) throw new ArgumentNullException(nameof(entities));

            Entities = barcodeEntities;
            // This must follow the Entities assignment because Text reads Entities. The bitmap is
            // computed only here, since the property is get-only.
            BarcodeImage = MakeBitmap();
        }

        public ReadOnlyCollection<BarcodeEntity> Entities { get; }

        public Bitmap BarcodeImage { get; }

        private Bitmap MakeBitmap()
        {
            // Yields no bitmap (null) when the consolidated text is null or empty.
            if (string.IsNullOrEmpty(Text)) return null;
            return BarcodeImageUtility.GenerateQrCodeBitmap(Text, true);
        }

        public string Text
        {
            get { return ConsolidationHelper.GetText(Entities, e => e.Text); }
            set
            {
                // Blank or whitespace input is not applied. Raising PropertyChanged makes a bound
                // view re-read the current text.
                if (string.IsNullOrWhiteSpace(value))
                {
                    RaisePropertyChanged(() => Text);
                }
                else
                {
                    ConsolidationHelper.SetText(Editor, Entities, value,
                        e => e.Text,
                        e => e.With(text: value),
                        (o, n) => new BarcodeGeometryReport(o, n));
                }
            }
        }

        public string CenterX
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.Center.X); }
            set
            {
                // The value goes in the X slot and null in the Y slot. CenterY swaps them.
                ConsolidationHelper.SetPoint(Editor, Entities, value, null, e => e.Center,
                    (e, p) => e.With(center: p), (o, n) => new BarcodeGeometryReport(o, n));
            }
        }

        public string CenterY
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.Center.Y); }
            set
            {
                ConsolidationHelper.SetPoint(Editor, Entities, null, value, e => e.Center,
                    (e, p) => e.With(center: p), (o, n) => new BarcodeGeometryReport(o, n));
            }
        }

        private double GetMinimumHeight(BarcodeEntity entity)
        {
            // Layers whose plotting tool uses the Reference process get a minimum height of
            // 0.0625; all others get 0.125. SetLength calls this once per entity.
            return Editor.GetPlottingTool(entity.Layer).ProcessType == ProcessType.Reference ? 0.0625 : 0.125;
        }

        public string Height
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.Height); }
            set
            {
                ConsolidationHelper.SetLength(Editor, Entities, value,
                    GetMinimumHeight, null, IsEqual,
                    e => e.Height, (e, l) => e.With(height: l),
                    (o, n) => new BarcodeGeometryReport(o, n));
            }
        }

        public string Rotation
        {
            get { return ConsolidationHelper.GetAngle(Entities, e => e.Rotation); }
            set
            {
                ConsolidationHelper.SetAngle(Editor, Entities, value, IsEqual,
                    e => e.Rotation, (e, r) => e.With(rotation: r),
                    (o, n) => new BarcodeGeometryReport(o, n), false, true);
            }
        }

        public bool? PrintWithText
        {
            get { return ConsolidationHelper.GetBoolean(Entities, e => e.PrintWithText); }
            set 
            {
                // A null value is written as false on the entities.
                ConsolidationHelper.SetValue(Editor, Entities, 
                    e => e.With(printWithText: value ?? false),
                    (o, n) => new BarcodeGeometryReport(o, n));
            }
        }

        private void ConvertToText()
        {
            // Each barcode becomes a TextEntity on the layer returned by
            // TextGeometry.GetSupportedLayer for the current editing source.
            ConsolidationHelper.SetValue(Editor, Entities,
                e => e.ToTextEntity(Elements.Text.TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, e)),
                (o, n) => new BarcodeGeometryReport(o, n));
        }

        private RelayCommand _convertToTextCommand;

        /// <summary>
        /// The command is created on first access and cached. The false argument is RelayCommand's
        /// keepTargetAlive flag.
        /// </summary>
        public RelayCommand ConvertToTextCommand => _convertToTextCommand ?? (_convertToTextCommand =
            new RelayCommand(() => ConvertToText(), false));
    }
}
