/*
 * Presents a selection of text entities as one set of editable geometry properties. Each getter
 * merges the entities' values through ConsolidationHelper. Each setter builds replacement entities
 * with With and passes them to the helper together with a factory for a TextGeometryReport. The
 * font, scaling and width members return fixed empty, false, null or collapsed values, and their
 * setters do nothing, so those parts of the view stay inert for text. Setting IsUsingSystemFont to
 * true, or running either convert command, replaces each entity with one of another type, on a
 * layer chosen by TextGeometry.GetSupportedLayer.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    [Obfuscation (Exclude = true)]
    public class ConsolidatedTextGeometry : ConsolidatedElementGeometry
    {
        /// <summary>
        /// Every element is cast to TextEntity and copied into a read-only list, so a non-text
        /// element makes the constructor throw InvalidCastException. A null sequence yields null
        /// through ?. and is reported as ArgumentNullException on entities.
        /// </summary>
        public ConsolidatedTextGeometry (IEditor editor, IEnumerable<Entity> entities) : base (editor)
        {
            var textEntities = entities?.Cast<TextEntity> ().ToList ().AsReadOnly ();

            if (textEntities == null)
                throw new ArgumentNullException (nameof (entities));

            Entities = textEntities;
        }

        #region Inherit properties (Text)

        /// <summary>
        /// Set once in the constructor; the setters below hand replacements to the editor and do
        /// not reassign this list.
        /// </summary>
        public ReadOnlyCollection<TextEntity> Entities { get; }

        public string Text
        {
            get => ConsolidationHelper.GetText (Entities, e => e.Text);

            set
            {
                // Blank or whitespace input is refused without a change; raising PropertyChanged
                // makes a bound view read the merged text back, which drops what was typed.
                if (string.IsNullOrWhiteSpace (value))
                {
                    RaisePropertyChanged (() => Text);
                    return;
                }

                ConsolidationHelper.SetText
                (
                    Editor,
                    Entities,
                    value,
                    e => e.Text,
                    e => e.With (textString: value),
                    (o, n) => new TextGeometryReport (o, n, value, TextGeometryReportType.Text)
                );
            }
        }

        public string CenterX
        {
            get => ConsolidationHelper.GetLength (Entities, e => e.Center.X);

            // The typed value goes in the first coordinate slot with null in the second, and
            // CenterY does the reverse. The report records the center of the first new entity,
            // n[0].
            set => ConsolidationHelper.SetPoint
            (
                Editor,
                Entities,
                value,
                null,
                e => e.Center,
                (e, p) => e.With (center: p),
                (o, n) => new TextGeometryReport (o, n, ((TextEntity) n[0]).Center, TextGeometryReportType.Center)
            );
        }

        public string CenterY
        {
            get => ConsolidationHelper.GetLength (Entities, e => e.Center.Y);

            set => ConsolidationHelper.SetPoint
            (
                Editor,
                Entities,
                null,
                value,
                e => e.Center,
                (e, p) => e.With (center: p),
                (o, n) => new TextGeometryReport (o, n, ((TextEntity) n[0]).Center, TextGeometryReportType.Center)
            );
        }

        public string Width
        {
            // Text has no editable width here, so the value is always empty and writes are
            // ignored; WidthHintText is likewise empty.
            get => string.Empty;
            set { }
        }

        public string WidthHintText
        {
            get => string.Empty;
        }

        /// <summary>
        /// Per-entity lower bound given to SetLength, read from the plotting tool of the entity's
        /// layer: 1/16 (0.0625) when that tool's ProcessType is Mark, otherwise 1/8 (0.125).
        /// </summary>
        private double GetMinimumHeight (TextEntity entity)
        {
            var tool = Editor.GetPlottingTool (entity.Layer);
            return tool.ProcessType == ProcessType.Mark ? 1 / 16d : 1 / 8d;
        }

        public string Height
        {
            get => ConsolidationHelper.GetLength (Entities, e => e.Height);

            set => ConsolidationHelper.SetLength
            (
                Editor,
                Entities,
                value,
                GetMinimumHeight,
                null,
                IsEqual,
                e => e.Height,
                (e, l) => e.With (height: l),
                (o, n) => new TextGeometryReport (o, n, value, TextGeometryReportType.Height)
            );
        }

        /// <summary>
        /// Fixed to false and writes are ignored, because only the height is editable for text.
        /// </summary>
        public bool MaintainAspectRatio
        {
            get => false;
            set { }
        }

        public string Rotation
        {
            get => ConsolidationHelper.GetAngle (Entities, e => e.Rotation);

            set => ConsolidationHelper.SetAngle
            (
                Editor,
                Entities,
                value,
                IsEqual,
                e => e.Rotation,
                (e, r) => e.With (rotation: r),
                (o, n) => new TextGeometryReport (o, n, value, TextGeometryReportType.Rotation),
                false,
                true
            );
        }

        #endregion

        #region Inherit properties (Font)

        public Visibility FontPropertiesVisibility => Visibility.Collapsed;

        public bool IsUsingSystemFont
        {
            get => false;

            // Only true acts, so the getter's constant false lets the control offer the switch
            // again.
            set
            {
                if (!value)
                    return;

                // Based on https://docs.microsoft.com/en-us/dotnet/standard/design-guidelines/immutability, two copies of the collection are needed.
                var oldEntities = Entities.Cast<Entity> ().ToList ().AsReadOnly ();
                // The old list is Entities recast to Entity, and the new list holds one FontEntity
                // per text entity in the same order. That lets ReplaceEntities and the report pair
                // the items up by position.
                var newEntities = Entities.Select (e => e.ToFontEntity (TextGeometry.GetSupportedLayer<FontEntity> (Editor.EditingSource, e))).Cast<Entity> ().ToList ().AsReadOnly ();

                var report = new TextGeometryReport (oldEntities.Cast<TextEntity> ().ToList (), newEntities.Cast<FontEntity> ().ToList ());
                Editor.ReplaceEntities (oldEntities, newEntities, report, false, true);
            }

        }

        public bool IsUsingSystemFontThreeState => false;

        public IEnumerable<string> FontFamilyNames
        {
            get
            {
                yield break;
            }
        }

        public string FontFamilyName
        {
            get => string.Empty;

            set { }
        }

        public string FontSize
        {
            get => null;

            set { }
        }

        public bool IsFontBold
        {
            get => false;

            set { }
        }

        public bool IsFontItalic
        {
            get => false;

            set { }
        }

        public bool IsFontUnderline
        {
            get => false;

            set { }
        }

        public bool IsFontStrikeout
        {
            get => false;

            set { }
        }

        #endregion

        public string ScaleFactorX
        {
            get => string.Empty;
            set { }
        }

        public string ScaleFactorY
        {
            get => string.Empty;
            set { }
        }

        public RelayCommand ResetScalingCommand => null;

        public RelayCommand ConvertToCharactersCommand => null;

        public Visibility ConvertToCharactersVisibility => Visibility.Collapsed;

        public RelayCommand ConvertToGeometricElementsCommand => null;

        #region Specific properties (Barcode)

        /// <summary>
        /// Every selected entity becomes a BarcodeEntity on a layer supported for barcodes, with
        /// null as the extra argument. The report carries null as its value.
        /// </summary>
        private void ConvertToBarcode ()
        {
            // Replace the label with a clone of itself, but with a different type.
            ConsolidationHelper.SetValue
            (
                Editor,
                Entities,
                e => e.ToBarcodeEntity (TextGeometry.GetSupportedLayer<BarcodeEntity> (Editor.EditingSource, e), null),
                (o, n) => new TextGeometryReport (o, n, null, TextGeometryReportType.ConvertToBarcode)
            );
        }

        private RelayCommand _convertToBarcodeCommand;
        /// <summary>
        /// Created on first read and reused after that, so the bound view always receives the same
        /// instance.
        /// </summary>
        public RelayCommand ConvertToBarcodeCommand => _convertToBarcodeCommand ??
            (
                _convertToBarcodeCommand = new RelayCommand (ConvertToBarcode, false)
            );

        #endregion

        #region Specific properties (PointEntity)

        /// <summary>
        /// Keeps the secondary layers, center, rotation, text, order, persistent id and part
        /// template id. The point's size is the height of the rectangular bounds of the text's
        /// primitives, wrapped in a NonnegativeDouble together with 1e-05.
        /// </summary>
        private Entity ToPoint (TextEntity entity)
        {
            return new PointEntity (TextGeometry.GetSupportedLayer<PointEntity> (Editor.EditingSource, entity), entity.SecondaryLayers, entity.Center, entity.Rotation, new NonnegativeDouble (new RectangularBounds (entity.Primitives).Height, 1e-05), entity.Text, entity.Order, entity.PersistentId, entity.PartTemplateId);
        }

        /// <summary>
        /// Works like ConvertToBarcode but uses ToPoint for each entity, so every selected text
        /// becomes a PointEntity.
        /// </summary>
        private void ConvertToPoint ()
        {
            // Replace the label with a clone of itself, but with a different type.
            ConsolidationHelper.SetValue
            (
                Editor,
                Entities,
                ToPoint,
                (o, n) => new TextGeometryReport (o, n, null, TextGeometryReportType.ConvertToPoint)
            );
        }

        private RelayCommand _convertToPointCommand;
        public RelayCommand ConvertToPointCommand => _convertToPointCommand ??
            (
                _convertToPointCommand = new RelayCommand (ConvertToPoint, false)
            );

        #endregion
    }
}
