/*
 * Presents one editable property sheet over a selection of text and font entities, so a single
 * edit can change the whole selection. Getters read a value from each entity and merge the values
 * through ConsolidationHelper. Most setters skip entities that already hold the new value, build
 * matching lists of originals and replacements, and pass both lists with a TextGeometryReport to
 * Editor.ReplaceEntities in a single call. Several properties touch only the FontEntity members,
 * and commands convert the font or text entities into characters, geometric elements, barcodes or
 * points, or reset their scale. The selection is fixed at construction, and the commands are
 * created lazily and cached.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Elements.Text;
using Quaneren.Presentation.Pattern.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using FontStyle = System.Drawing.FontStyle;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Pattern.Elements
{
    /// <summary>
    /// View model over a mixed selection of TextEntity and FontEntity items; each setter replaces
    /// entities through the editor rather than changing them in place.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ConsolidatedTextFontGeometry : ConsolidatedElementGeometry
    {
        #region Constructor

        /// <summary>
        /// A null entities argument throws ArgumentNullException; an element that is not a
        /// DiscreteEntity makes Cast throw InvalidCastException while ToList runs.
        /// </summary>
        public ConsolidatedTextFontGeometry(IEditor editor, IEnumerable<Entity> entities)
            : base(editor)
        {
            // ToList takes the snapshot once, so later changes to the caller's sequence do not
            // alter Entities.
            var discretes = entities?.Cast<DiscreteEntity>().ToList().AsReadOnly();
            if (discretes == null)
                throw new ArgumentNullException("entities");

            Entities = discretes;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Selection this sheet edits; read-only, and set once in the constructor.
        /// </summary>
        public ReadOnlyCollection<DiscreteEntity> Entities { get; }

        /// <summary>
        /// Reads the text of either supported entity type; any other DiscreteEntity reads as an
        /// empty string.
        /// </summary>
        private static string GetTextFromDiscrete(DiscreteEntity entity)
        {
            switch (entity)
            {
                case FontEntity font:
                    return font.Text;
                case TextEntity text:
                    return text.Text;
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Builds the replacement entity for a text change; unlike the getter it throws for an
        /// unsupported type rather than skipping it.
        /// </summary>
        private static Entity WithText(DiscreteEntity entity, string value)
        {
            switch (entity)
            {
                case FontEntity font:
                    return font.WithText(value);
                case TextEntity text:
                    return text.With(textString: value);
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity));
            }
        }
        
        /// <summary>
        /// The getter merges the texts of all entities; the setter replaces only the entities whose
        /// text differs from the new value.
        /// </summary>
        public string Text
        {
            get { return ConsolidationHelper.GetText(Entities, GetTextFromDiscrete); }
            set
            {
                List<Entity> original = new List<Entity>();
                List<Entity> modefied = new List<Entity>();

                foreach (DiscreteEntity item in Entities)
                {
                    // A null or whitespace-only value fails this test for every item, so such a
                    // value leaves the selection unchanged.
                    if ((string.CompareOrdinal(GetTextFromDiscrete(item), value) != 0) && !string.IsNullOrWhiteSpace(value))
                    {
                        original.Add(item);
                        modefied.Add(WithText(item, value));
                    }
                }
                // Returning here avoids an empty replace and an empty report when nothing differs.
                if (modefied.Count == 0)
                    return;

                Editor.ReplaceEntities(original.AsReadOnly(), modefied.AsReadOnly(), new TextGeometryReport(original, modefied, value, TextGeometryReportType.Text));
            }
        }

        /// <summary>
        /// Used by the center reports to read the position of the first replaced entity; an
        /// unsupported type reads as Point2d.Zero.
        /// </summary>
        private static Point2d GetCenter(Entity entity)
        {
            switch (entity)
            {
                case TextEntity text:
                    return text.Center;
                case FontEntity font:
                    return font.Center;
                default:
                    return Point2d.Zero;
            }
        }

        /// <summary>
        /// CenterX hands SetPoint the X text and null for Y; CenterY does the reverse.
        /// </summary>
        public string CenterX
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.Center.X);
            }
            set
            {
                // The report lambda records the center of n[0], the first replacement, as the new
                // value.
                ConsolidationHelper.SetPoint(Editor, Entities, value, null, e => e.Center, (e, p) => e.With(p), (o, n) => new TextGeometryReport(o, n, GetCenter(n[0]), TextGeometryReportType.Center));
            }
        }

        public string CenterY
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.Center.Y);
            }
            set
            {
                ConsolidationHelper.SetPoint(Editor, Entities, null, value, e => e.Center, (e, p) => e.With(p), (o, n) => new TextGeometryReport(o, n, GetCenter(n[0]), TextGeometryReportType.Center));
            }
        }

        /// <summary>
        /// Width exists only on FontEntity, so text entities are left out of both the read and the
        /// write.
        /// </summary>
        public string Width
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities.OfType<FontEntity>().ToList(), e => e.Width);
            }
            set
            {
                // Text that is blank or does not parse as a double is ignored, and no replace or
                // report is made.
                if (string.IsNullOrWhiteSpace(value) || !value.IsDouble())
                    return;

                var original = new List<Entity>();
                var modefied = new List<Entity>();
                var valueD = value.AsDouble();

                foreach (FontEntity item in Entities.OfType<FontEntity>())
                {
                    // Comparing against double.Epsilon amounts to an exact-equality test, so only
                    // a bit-identical width is skipped.
                    if (Math.Abs(item.Width - valueD) < double.Epsilon) continue;

                    original.Add(item);
                    modefied.Add(item.WithWidth(value.AsDouble()));
                }

                if (modefied.Count == 0)
                    return;

                // The report carries the width of the first replaced entity, which equals the
                // parsed value.
                Editor.ReplaceEntities(original.AsReadOnly(), modefied.AsReadOnly(), new TextGeometryReport(original, modefied, ((FontEntity)modefied[0]).Width, TextGeometryReportType.Width));
            }
        }

        /// <summary>
        /// Shows the Ellipsis text as the hint in the width field.
        /// </summary>
        public string WidthHintText
        {
            get { return Ellipsis; }
        }

        /// <summary>
        /// Gives the height of either entity type; any other type reads as 0.
        /// </summary>
        private static double GetHeight(Entity entity)
        {
            switch (entity)
            {
                case FontEntity font:
                    return font.Height;
                case TextEntity text:
                    return text.Height;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns null when the text does not parse; the Height setter checks the parse first, so
        /// it never receives null from here.
        /// </summary>
        private static Entity WithHeight(DiscreteEntity entity, string value)
        {
            if (!value.IsDouble())
                return null;

            switch (entity)
            {
                case FontEntity font:
                    return font.WithHeight(value.AsDouble());
                case TextEntity text:
                    // textString is passed as null together with the new height, and only the
                    // height is meant to change.
                    return text.With(textString: null, height: value.AsDouble());
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity));
            }
        }

        /// <summary>
        /// Unlike Width, Height applies to both text and font entities.
        /// </summary>
        public string Height
        {
            get { return ConsolidationHelper.GetLength(Entities, GetHeight); }
            set
            {
                if (string.IsNullOrWhiteSpace(value) || !value.IsDouble())
                    return;

                var original = new List<Entity>();
                var modefied = new List<Entity>();
                double valueD = value.AsDouble();

                foreach (DiscreteEntity item in Entities)
                {
                    // Items already at the parsed height are skipped; for example, setting "5" on
                    // heights 5 and 3 replaces only the second entity.
                    if (Math.Abs(GetHeight(item) - valueD) < double.Epsilon) continue;

                    original.Add(item);
                    modefied.Add(WithHeight(item, value));
                }

                if (modefied.Count == 0)
                    return;

                // GetHeight(modefied[0]) reads the height back from the first replacement so it
                // can be reported.
                Editor.ReplaceEntities(original.AsReadOnly(), modefied.AsReadOnly(), new TextGeometryReport(original, modefied, GetHeight(modefied[0]), TextGeometryReportType.Height));
            }
        }
        
        /// <summary>
        /// The read and the write both cover the FontEntity members of the selection.
        /// </summary>
        public bool? MaintainAspectRatio
        {
            get { return ConsolidationHelper.GetBoolean(Entities.OfType<FontEntity>().ToList(), e => e.MaintainAspectRatio); }
            set
            {
                // A null value from an indeterminate checkbox is stored as false, so clicking a
                // mixed state clears the flag on every font entity.
                ConsolidationHelper.SetValue(Editor, Entities.OfType<FontEntity>().ToList().AsReadOnly(), e => e.With(maintainAspectRatio: !value.HasValue ? false : value), (o, n) => new TextGeometryReport(o, n, ((FontEntity)n[0]).MaintainAspectRatio, TextGeometryReportType.MaintainAspectRatio));
            }
        }

        private static double GetRotation(Entity entity)
        {
            switch (entity)
            {
                case FontEntity font:
                    return font.Rotation;
                case TextEntity text:
                    return text.Rotation;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Rotation applies to both entity types and goes through ConsolidationHelper's angle
        /// routines rather than the length routines.
        /// </summary>
        public string Rotation
        {
            get
            {
                return ConsolidationHelper.GetAngle(Entities, e => e.Rotation);
            }
            set
            {
                // IsEqual is the comparison passed to SetAngle; the report records the rotation of
                // the first replacement.
                ConsolidationHelper.SetAngle(Editor, Entities, value, IsEqual, e => e.Rotation, (e, r) => e.With(rotation: r), (o, n) => new TextGeometryReport(o, n, GetRotation(n[0]), TextGeometryReportType.Rotation), false, true);
            }
        }

        /// <summary>
        /// The font section stays visible whatever the selection holds.
        /// </summary>
        public Visibility FontPropertiesVisibility
        {
            get { return System.Windows.Visibility.Visible; }
        }

        /// <summary>
        /// The getter merges whether each entity is a FontEntity, so a mixed selection gives a
        /// mixed result; the setter converts between the two types.
        /// </summary>
        public bool? IsUsingSystemFont
        {
            get
            {
                return ConsolidationHelper.GetBoolean(Entities, e => e is FontEntity);
            }
            set
            {
                // A null request, such as the indeterminate checkbox state, converts nothing.
                if (!value.HasValue)
                    return;

                // True turns each TextEntity into a FontEntity and false does the reverse;
                // entities already of the target type stay out of both lists.
                if (value.Value)
                {
                    var original = Entities.OfType<TextEntity>().Cast<Entity>().ToList().AsReadOnly();
                    // Each converted entity receives a layer chosen by
                    // TextGeometry.GetSupportedLayer for the target type, rather than keeping its
                    // current layer.
                    var modefied = Entities.OfType<TextEntity>().Select(e => e.ToFontEntity(TextGeometry.GetSupportedLayer<FontEntity>(Editor.EditingSource, e))).Cast<Entity>().ToList().AsReadOnly();
                    var report = new TextGeometryReport(original, modefied, null, TextGeometryReportType.ConvertToFont);
                    Editor.ReplaceEntities(original, modefied, report);
                }
                else
                {
                    var original = Entities.OfType<FontEntity>().Cast<Entity>().ToList().AsReadOnly();
                    var modefied = Entities.OfType<FontEntity>().Select(e => e.ToTextEntity(TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, e))).Cast<Entity>().ToList().AsReadOnly();
                    var report = new TextGeometryReport(original, modefied, null, TextGeometryReportType.ConvertToText);
                    Editor.ReplaceEntities(original, modefied, report);
                }
            }
        }

        /// <summary>
        /// The Ellipsis entry comes first, ahead of the editor's font names, so the list holds a
        /// value the getter can show for a mixed selection.
        /// </summary>
        public IEnumerable<string> FontFamilyNames
        {
            get
            {
                yield return Ellipsis;

                foreach (string item in Editor.FontFamilyNames)
                    yield return item;
            }
        }

        /// <summary>
        /// Fonts are compared by name across the FontEntity members, with Ellipsis passed to the
        /// getter as its fallback text.
        /// </summary>
        public string FontFamilyName
        {
            get { return ConsolidationHelper.GetText(Entities.OfType<FontEntity>().ToList(), e => e.Font.Name, Ellipsis); }
            set
            {
                // For an unknown name nothing changes; raising PropertyChanged makes the bound
                // control read the current value again and drop the rejected entry.
                if (!Editor.FontFamilyNames.Contains(value))
                {
                    RaisePropertyChanged(() => FontFamilyName);
                    return;
                }

                IEditor edi = (IEditor) Editor;
                // If any selected entity is missing from the editable pattern's entity list, the
                // change is abandoned entirely.
                if (!Entities.All(e => edi.EditingSource.EditablePattern.Entities.Contains(e)))
                    return;

                var original = Entities.OfType<FontEntity>().Cast<Entity>().ToList().AsReadOnly();
                var modefied = Entities.OfType<FontEntity>().Select(e => e.WithFontFamilyName(value)).Cast<Entity>().ToList().AsReadOnly();
                var report = new TextGeometryReport(original, modefied, value, TextGeometryReportType.FontFamilyName);
                Editor.ReplaceEntities(original, modefied, report);
            }
        }

        /// <summary>
        /// Size is read and compared in points as a float, matching Font.SizeInPoints.
        /// </summary>
        public string FontSize
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities.OfType<FontEntity>().ToList(), e => e.Font.SizeInPoints);
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value) || !value.IsFloat())
                    return;

                List<Entity> original = new List<Entity>();
                List<Entity> modefied = new List<Entity>();
                float valueD = value.AsFloat();

                foreach (FontEntity item in Entities.OfType<FontEntity>())
                {
                    // The float.Epsilon test acts as an exact match, so only an identical size is
                    // skipped.
                    if (Math.Abs(item.Font.SizeInPoints - valueD) < float.Epsilon) continue;

                    var modefiedEntity = item.WithFontSize(valueD);
                    // When WithFontSize returns the same instance it was given, the entity did not
                    // change and is left out of the replace.
                    if (ObjectExtensions.References(modefiedEntity, item)) continue;

                    original.Add(item);
                    modefied.Add(modefiedEntity);
                }


                if (modefied.Count == 0)
                    return;

                Editor.ReplaceEntities(original.AsReadOnly(), modefied.AsReadOnly(), new TextGeometryReport(original, modefied, ((FontEntity)modefied[0]).Font.SizeInPoints, TextGeometryReportType.FontSize));
            }
        }

        /// <summary>
        /// Always reports true, so the system-font checkbox can show an indeterminate state.
        /// </summary>
        public bool IsUsingSystemFontThreeState
        {
            get { return true; }
        }

        /// <summary>
        /// Shared by the four style toggles: each sets or clears one FontStyle flag on every font
        /// entity and leaves the other flags as they are.
        /// </summary>
        private void ChangeFontStyle(bool? value, FontStyle flag, TextGeometryReportType reportType)
        {
            bool v = value ?? false;
            var original = Entities.OfType<FontEntity>().Cast<Entity>().ToList().AsReadOnly();
            // Example: a style of Bold|Italic with flag Bold and v false gives Italic; a style of
            // Regular with v true gives Bold.
            var modefied = Entities.OfType<FontEntity>().Select(e => e.WithFontStyle(v ? e.Font.Style | flag : e.Font.Style & ~flag)).Cast<Entity>().ToList().AsReadOnly();
            // The report stores the requested value, including null, not the value v that was
            // applied.
            var report = new TextGeometryReport(original, modefied, value, reportType);
            Editor.ReplaceEntities(original, modefied, report);
        }

        public bool? IsFontBold
        {
            get
            {
                return ConsolidationHelper.GetBoolean(Entities.OfType<FontEntity>().ToList(), e => e.Font.Style.HasFlag(FontStyle.Bold));
            }
            set
            {
                ChangeFontStyle(value, FontStyle.Bold, TextGeometryReportType.FontBold);
            }
        }

        public bool? IsFontItalic
        {
            get
            {
                return ConsolidationHelper.GetBoolean(Entities.OfType<FontEntity>().ToList(), e => e.Font.Style.HasFlag(FontStyle.Italic));
            }
            set
            {
                ChangeFontStyle(value, FontStyle.Italic, TextGeometryReportType.FontItalic);
            }
        }

        public bool? IsFontUnderline
        {
            get
            {
                return ConsolidationHelper.GetBoolean(Entities.OfType<FontEntity>().ToList(), e => e.Font.Style.HasFlag(FontStyle.Underline));
            }
            set
            {
                ChangeFontStyle(value, FontStyle.Underline, TextGeometryReportType.FontUnderline);
            }
        }

        public bool? IsFontStrikeout
        {
            get
            {
                return ConsolidationHelper.GetBoolean(Entities.OfType<FontEntity>().ToList(), e => e.Font.Style.HasFlag(FontStyle.Strikeout));
            }
            set
            {
                ChangeFontStyle(value, FontStyle.Strikeout, TextGeometryReportType.FontStrikeout);
            }
        }
        
        /// <summary>
        /// Shared by ScaleFactorX and ScaleFactorY; any other report type is ignored.
        /// </summary>
        private void ChangeScaleFactor(string value, TextGeometryReportType reportType)
        {
            if (string.IsNullOrWhiteSpace(value) || !value.IsDouble() || !(reportType == TextGeometryReportType.ScaleFactorX || reportType == TextGeometryReportType.ScaleFactorY))
                return;

            var original = new List<Entity>();
            var modefied = new List<Entity>();
            var valueD = value.AsDouble();

            foreach (FontEntity item in Entities.OfType<FontEntity>())
            {
                switch (reportType)
                {
                    case TextGeometryReportType.ScaleFactorX:
                        // Items whose scale on the edited axis already equals the new value are
                        // skipped; the other axis is not compared.
                        if (Math.Abs(item.ScaleFactor.X - valueD) < float.Epsilon) continue;
                        break;
                    case TextGeometryReportType.ScaleFactorY:
                        if (Math.Abs(item.ScaleFactor.Y - valueD) < float.Epsilon) continue;
                        break;
                }

                // Only the edited axis changes: setting X to 2 on a scale of (1, 1.5) gives (2,
                // 1.5).
                var point = reportType == TextGeometryReportType.ScaleFactorX ? new Point2d(valueD, item.ScaleFactor.Y) : new Point2d(item.ScaleFactor.X, valueD);
                original.Add(item);
                modefied.Add(item.With(scaleFactor: point));
            }

            if (modefied.Count == 0)
                return;

            // The reported value is read from the first replacement on the axis that was edited.
            double newValue = reportType == TextGeometryReportType.ScaleFactorX ? ((FontEntity)modefied[0]).ScaleFactor.X : ((FontEntity)modefied[0]).ScaleFactor.Y;
            Editor.ReplaceEntities(original.AsReadOnly(), modefied.AsReadOnly(), new TextGeometryReport(original, modefied, newValue, reportType));
        }

        public string ScaleFactorX
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities.OfType<FontEntity>().ToList(), e => e.ScaleFactor.X);
            }
            set
            {
                ChangeScaleFactor(value, TextGeometryReportType.ScaleFactorX);
            }
        }

        public string ScaleFactorY
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities.OfType<FontEntity>().ToList(), e => e.ScaleFactor.Y);
            }
            set
            {
                ChangeScaleFactor(value, TextGeometryReportType.ScaleFactorY);
            }
        }
        
        /// <summary>
        /// Sets both scale axes of every font entity back to 1, including entities already at 1.
        /// </summary>
        private void ResetScaling()
        {
            if (!CanResetScaling())
                return;

            ReadOnlyCollection<FontEntity> entities = Entities.OfType<FontEntity>().ToList().AsReadOnly();

            // Kept as a second guard even though CanResetScaling already needs at least one font
            // entity to pass.
            if (!entities.Any())
                return;

            var newEntities = entities.Select(e => e.With(scaleFactor: new Point2d(1d, 1d))).ToList();
            var report = new TextGeometryReport(entities, newEntities, TextGeometryReportType.ScaleFactor);
            Editor.ReplaceEntities(entities.ToReadOnly(), newEntities.ToReadOnly(), report);
        }

        /// <summary>
        /// True when some font entity has either scale axis away from 1, for example (1.2, 1); a
        /// scale of (1, 1) gives false.
        /// </summary>
        private bool CanResetScaling()
        {
            return Entities.OfType<FontEntity>().Any(e => Math.Abs(e.ScaleFactor.X - 1.0) > float.Epsilon || Math.Abs(e.ScaleFactor.Y - 1.0) > float.Epsilon);
        }

        RelayCommand _resetScalingCommand;
        public RelayCommand ResetScalingCommand
        {
            // CanResetScaling is the command's CanExecute, so the reset stays disabled while every
            // scale is already 1.
            get { return _resetScalingCommand ?? (_resetScalingCommand = new RelayCommand(ResetScaling, CanResetScaling)); }
        }

        /// <summary>
        /// One font entity can become several entities, so the original and replacement lists need
        /// not have the same length.
        /// </summary>
        private void ConvertToCharacters()
        {
            List<Entity> original = new List<Entity>();
            List<Entity> modefied = new List<Entity>();
            foreach (FontEntity entity in Entities.OfType<FontEntity>())
            {
                original.Add(entity);
                // AddRange appends the characters of each entity in selection order.
                modefied.AddRange(entity.ToCharacterEntities());
            }
            var report = new TextGeometryReport(original, modefied, null, TextGeometryReportType.ConvertToCharacters);
            Editor.ReplaceEntities(original.AsReadOnly(), modefied.AsReadOnly(), report);
        }

        RelayCommand _convertToCharactersCommand;
        public RelayCommand ConvertToCharactersCommand
        {
            get { return _convertToCharactersCommand ?? (_convertToCharactersCommand = new RelayCommand(ConvertToCharacters)); }
        }

        /// <summary>
        /// Conversion to characters is hidden when there is nothing to split.
        /// </summary>
        public Visibility ConvertToCharactersVisibility
        {
            get
            {
                // All returns true for an empty set, so the command is also hidden when no font
                // entity is selected.
                if (Entities.OfType<FontEntity>().All(e => e.Text.Length == 1))
                    return System.Windows.Visibility.Collapsed;

                return System.Windows.Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Replaces the font entities with the primitives returned by
        /// FontGeometry.GetValidCopiedPrimitives; text entities are left out of the conversion.
        /// </summary>
        private void ConvertToGeometricElements()
        {
            ReadOnlyCollection<Entity> original = Entities.OfType<FontEntity>().Cast<Entity>().ToList().AsReadOnly();
            ReadOnlyCollection<Entity> modefied;
            bool hasInvalidPrimitives;

            modefied = Elements.Font.FontGeometry.GetValidCopiedPrimitives(Entities.OfType<FontEntity>(), out hasInvalidPrimitives);

            var report = new TextGeometryReport(original, modefied, null, TextGeometryReportType.ConvertToGeometricElements);
            // The warning is shown before the replace happens, and the conversion goes ahead after
            // the user closes it.
            if (hasInvalidPrimitives)
                UniformMessageBox.ShowWarning(Editor.EditingSource.EditorWindow, Resources.ConvertFontToElementsInvalidPrimitivesMessage, MessageBoxButton.OK);

            Editor.ReplaceEntities(original, modefied, report);
        }

        RelayCommand _convertToGeometricElementsCommand;
        public RelayCommand ConvertToGeometricElementsCommand
        {
            get { return _convertToGeometricElementsCommand ?? (_convertToGeometricElementsCommand = new RelayCommand(ConvertToGeometricElements)); }
        }

        /// <summary>
        /// Each type is converted with a layer suited to BarcodeEntity; any other type gives null.
        /// </summary>
        private Entity ToBarcode(DiscreteEntity entity)
        {
            switch (entity)
            {
                case FontEntity font:
                    return font.ToBarcodeEntity(TextGeometry.GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, font));
                case TextEntity text:
                    return text.ToBarcodeEntity(TextGeometry.GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, text));
                default:
                    return null;
            }
        }

        private void ConvertToBarcode()
        {
            // ConsolidationHelper.SetValue applies ToBarcode to each entity and builds the report
            // with no value attached.
            ConsolidationHelper.SetValue(Editor, Entities, ToBarcode, (o, n) => new TextGeometryReport(o, n, null, TextGeometryReportType.ConvertToBarcode));
        }

        RelayCommand _convertToBarcodeCommand;
        public RelayCommand ConvertToBarcodeCommand
        {
            get { return _convertToBarcodeCommand ?? (_convertToBarcodeCommand = new RelayCommand(ConvertToBarcode)); }
        }

        /// <summary>
        /// Keeps the center, rotation, text, order, persistent id, part template id and secondary
        /// layers; the height is passed to NonnegativeDouble, and the layer is chosen for
        /// PointEntity.
        /// </summary>
        private Entity ToPoint(DiscreteEntity entity)
        {
            switch (entity)
            {
                case FontEntity font:
                    return new PointEntity(TextGeometry.GetSupportedLayer<PointEntity>(Editor.EditingSource, font), font.SecondaryLayers, font.Center, font.Rotation, new NonnegativeDouble(font.Height, 1e-05), font.Text, font.Order, font.PersistentId, font.PartTemplateId);
                case TextEntity text:
                    return new PointEntity(TextGeometry.GetSupportedLayer<PointEntity>(Editor.EditingSource, text), text.SecondaryLayers, text.Center, text.Rotation, new NonnegativeDouble(text.Height, 1e-05), text.Text, text.Order, text.PersistentId, text.PartTemplateId);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Follows the same route as ConvertToBarcode, with ToPoint as the converter.
        /// </summary>
        private void ConvertToPoint()
        {
            ConsolidationHelper.SetValue(Editor, Entities, ToPoint, (o, n) => new TextGeometryReport(o, n, null, TextGeometryReportType.ConvertToPoint));
        }

        RelayCommand _convertToPointCommand;
        public RelayCommand ConvertToPointCommand
        {
            get { return _convertToPointCommand ?? (_convertToPointCommand = new RelayCommand(ConvertToPoint)); }
        }

        #endregion
    }
}
