/*
 * Shows and edits one barcode entity's text, center, height and print-with-text flag, plus a QR
 * bitmap made from its text. The constructor reads every value once from the entity behind the
 * visual, and the getters keep returning those values. Each setter except Text leaves its field
 * alone. Instead it wraps the visual and the new value in a source object, opens an undo record,
 * and hands the source to the pattern manager's Replace with a static factory that reads the value
 * back and returns a changed copy of the entity. It then closes the record under a labelled undo
 * entry, so Record, Replace and Stop must stay in that order.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Parts;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.Converters;
using QRCoder;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class BarcodeGeometry : Geometry
    {
        #region Variables
        /// <summary>
        /// Null whenever the text was null or empty when the bitmap was last built.
        /// </summary>
        private Bitmap _barcodeImage;
        private string _text;
        /// <summary>
        /// Captured once in the constructor and never reassigned, so later edits through this
        /// instance do not change what these getters report.
        /// </summary>
        private readonly double _centerY;
        private readonly double _centerX;
        private readonly double _height;
        private readonly bool _printWithText;
        #endregion

        #region Constructor
        public BarcodeGeometry(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
            // Throws InvalidCastException if the visual's entity is not a BarcodeEntity.
            var entity = (BarcodeEntity)Visual.Entity;

            _text = entity.Text;
            _centerX = entity.Center.X;
            _centerY = entity.Center.Y;
            _height = entity.Height;
            _printWithText = entity.PrintWithText;
            // Must run after _text is assigned, because MakeBitmap reads it.
            MakeBitmap();
        }
        #endregion

        /// <summary>
        /// Passed to Replace as a factory; its state is the SimpleValueSource built in ChangeText,
        /// and it returns a copy of the entity with only the text replaced.
        /// </summary>
        private static Entity MakeEntityWithText(object state)
        {
            var source = (SimpleValueSource<string>)state;

            return ((BarcodeEntity)source.Visual.Entity).With(text: source.Value);
        }

        /// <summary>
        /// Uses QRCoder with error-correction level Q and 10 pixels per module. Whitespace-only
        /// text still produces a code here, because only null or empty text is skipped.
        /// </summary>
        private void MakeBitmap()
        {            
            if (!string.IsNullOrEmpty(_text))
            {
                var generator = new QRCodeGenerator();
                var data = generator.CreateQrCode(_text, QRCodeGenerator.ECCLevel.Q);
                var code = new QRCode(data);
                _barcodeImage = code.GetGraphic(10);
            }
            else
            {
                _barcodeImage = null;
            }
        }

        private void ChangeText(string text)
        {
            // Null, empty or whitespace text shows an error and returns before any undo record is
            // opened, so the entity is left unchanged.
            if (string.IsNullOrWhiteSpace(text))
            {
                UniformMessageBox.ShowError(Resources.InvalidText);
                return;
            }
            
            var source = new SimpleValueSource<string>(Visual, text);

            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithText, AddToHost);

            Host.UndoRedo.Stop(Resources.ChangedTextTextUndoHeader);
        }
        #region Properties
        public Bitmap BarcodeImage
        {
            get { return _barcodeImage; }
        }

        /// <summary>
        /// For example "Min Height: 0.13 in", using the current unit label and format.
        /// </summary>
        public string HeightRestriction
        {
            get
            {
                var lengthUnits = Host.EditingSource.SettingsSource.LengthUnitsLabel;
                var text = new System.Text.StringBuilder();
                text.Append("Min Height: ");
                text.Append(Quaneren.Core.Vals.MinPlottingTextHeight.ToString(LengthUnitsConverter.GetFormat()));
                text.Append(" ");
                text.Append(lengthUnits);
                
                return text.ToString();
            } 
        }
        public string Text
        {
            get { return _text; }
            // Set stores the new value and raises the change before ChangeText validates it, so on
            // blank input this property holds the blank text while the entity keeps its old text;
            // the bitmap is not rebuilt here.
            set { Set(() => Text, ref _text, value); ChangeText(value); }
        }
        public double CenterY
        {
            get { return _centerY; }
            // Pairs the new Y with the X captured at construction.
            set { ChangeCenterY(value); }
        }
        public double CenterX
        {
            get { return _centerX; }
            // Pairs the new X with the Y captured at construction; setting X to 5 when the stored
            // Y is 2 asks for center (5, 2).
            set { ChangeCenterX(value); }
        }
        public double Height
        {
            get { return _height; }
            // Clamps to the smallest plottable height first, so 0 becomes MinPlottingTextHeight.
            set { ChangeHeight(Math.Max(value, Quaneren.Core.Vals.MinPlottingTextHeight)); }
        }
        public bool PrintWithText
        {
            get { return _printWithText; }
            set { ChangePrintWithText(value); }
        }
        #endregion
        /// <summary>
        /// Factory for ChangeCenter(x, y); the state is the PointSource holding the new center, and
        /// the cast through DiscreteEntity reaches WithCenter.
        /// </summary>
        private static Entity ChangeCenter(object state)
        {
            var source = (PointSource)state;

            return ((DiscreteEntity)(BarcodeEntity)source.Visual.Entity).WithCenter(source.Point);
        }
        private void ChangeCenter(double x, double y)
        {
            // The text-change undo label is reused for this move.
            var source = new PointSource(Visual, new Point2d(x, y));

            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, ChangeCenter, AddToHost);

            Host.UndoRedo.Stop(Resources.ChangedTextCenterUndoHeader);
        }

        private void ChangeCenterX(double x)
        {
            ChangeCenter(x, _centerY);
        }

        private void ChangeCenterY(double y)
        {
            ChangeCenter(_centerX, y);
        }

        /// <summary>
        /// Factory that returns a copy of the entity with only the height replaced; the value has
        /// already been clamped by the Height setter.
        /// </summary>
        private static Entity MakeEntityWithHeight(object state)
        {
            var source = (SimpleValueSource<double>)state;

            return ((BarcodeEntity)source.Visual.Entity).With(height: source.Value);
        }

         private void ChangeHeight(double height)
        {
            var source = new SimpleValueSource<double>(Visual, height);

            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithHeight, AddToHost);

            Host.UndoRedo.Stop(Resources.ChangedTextHeightUndoHeader);
        }

         /// <summary>
         /// Factory that returns a copy of the entity with only the print-with-text flag replaced.
         /// </summary>
         private static Entity MakeEntityWithPrintWithText(object state)
         {
             var source = (SimpleValueSource<bool>)state;

             return ((BarcodeEntity)source.Visual.Entity).With(printWithText: source.Value);
         }

         private void ChangePrintWithText(bool printWithText)
         {
             var source = new SimpleValueSource<bool>(Visual, printWithText);

             Host.UndoRedo.Record();

             Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithPrintWithText, AddToHost);

             Host.UndoRedo.Stop(Resources.ChangedBarcodePrintWithText);
         }
    }
}
