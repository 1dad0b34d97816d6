/*
 * Exposes one font-based text entity to a property editor as bindable properties and commands, and
 * turns each edit into an immutable replacement entity handed to the editor together with an undo
 * report. The constructor and Refresh copy the entity's values into backing fields, which the
 * getters return. Each setter goes through a Change method. That method compares the new value
 * with the field or the entity, and on no change it only raises a property-changed notice so the
 * bound control reads the old value back. Otherwise it updates the field, builds a replacement
 * with a With method, records old and new values in a TextGeometryReport and calls
 * Editor.ReplaceEntity or ReplaceEntities. Commands convert the entity into a text, barcode,
 * point, per-character or geometric-primitive form.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Elements.Text;
using Quaneren.Presentation.Pattern.Properties;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using DrawingFont = System.Drawing.Font;
using DrawingFontStyle = System.Drawing.FontStyle;
using WPFFontStyle = System.Windows.FontStyle;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    /// <summary>
    /// Property model for a FontEntity, where Entity is always the entity currently being edited
    /// and the fields below mirror its values.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class FontGeometry : ElementGeometry
    {
        /// <summary>
        /// Cached copies of the entity's values that the getters return; a Change method writes its
        /// field before asking the editor to replace the entity, so for a moment the field can lead
        /// Entity.
        /// </summary>
        private string _text;
        private double _centerX;
        private double _centerY;
        private double _width;
        private double _height;
        private bool _isMaintainingAspectRatio;
        private double _rotation;
        private string _fontFamilyName;
        private float _fontSize;
        private bool _isFontBold;
        private bool _isFontItalic;
        private bool _isFontUnderline;
        private bool _isFontStrikeout;
        private double _scaleFactorX;
        private double _scaleFactorY;
        /// <summary>
        /// Commands are created on first read and then reused from these fields.
        /// </summary>
        private RelayCommand _resetScalingCommand;
        private RelayCommand _convertToCharactersCommand;
        private RelayCommand _convertToGeometricElementsCommand;
        private RelayCommand _convertToBarcodeCommand;
        private RelayCommand _convertToPointCommand;

        public FontGeometry(IEditor editor, Entity entity)
            : base(editor)
        {
            // A null entity and an entity of any other type both end in ArgumentNullException,
            // because the as-cast gives null before the throw is reached.
            Entity = entity as FontEntity ?? throw new ArgumentNullException(nameof(entity));

            _text = Entity.Text;
            _centerX = Entity.Center.X;
            _centerY = Entity.Center.Y;
            _width = Entity.Width;
            _height = Entity.Height;
            _isMaintainingAspectRatio = Entity.MaintainAspectRatio;
            _rotation = Entity.Rotation;
            _fontFamilyName = Entity.Font.Name;
            _fontSize = Entity.Font.SizeInPoints;
            // Each style flag is read separately from the combined System.Drawing style, so
            // Bold|Underline gives bold and underline true and the other two false.
            _isFontBold = Entity.Font.Style.HasFlag(DrawingFontStyle.Bold);
            _isFontItalic = Entity.Font.Style.HasFlag(DrawingFontStyle.Italic);
            _isFontUnderline = Entity.Font.Style.HasFlag(DrawingFontStyle.Underline);
            _isFontStrikeout = Entity.Font.Style.HasFlag(DrawingFontStyle.Strikeout);
            _scaleFactorX = Entity.ScaleFactor.X;
            _scaleFactorY = Entity.ScaleFactor.Y;
        }

        public FontEntity Entity { get; private set; }

        public override void Refresh(Entity entity)
        {
            // A direct cast, so an entity that is not a FontEntity throws InvalidCastException
            // here before any field changes.
            Entity = (FontEntity)entity;

            // Set writes each field and notifies bindings, so the view follows the new entity
            // field by field.
            Set(() => Text, ref _text, Entity.Text);
            Set(() => CenterX, ref _centerX, Entity.Center.X);
            Set(() => CenterY, ref _centerY, Entity.Center.Y);
            Set(() => Width, ref _width, Entity.Width);
            Set(() => Height, ref _height, Entity.Height);
            Set(() => IsMaintainingAspectRatio, ref _isMaintainingAspectRatio, Entity.MaintainAspectRatio);
            Set(() => Rotation, ref _rotation, Entity.Rotation);
            Set(() => FontFamilyName, ref _fontFamilyName, Entity.Font.Name);
            Set(() => FontSize, ref _fontSize, Entity.Font.SizeInPoints);
            Set(() => IsFontBold, ref _isFontBold, Entity.Font.Style.HasFlag(DrawingFontStyle.Bold));
            Set(() => IsFontItalic, ref _isFontItalic, Entity.Font.Style.HasFlag(DrawingFontStyle.Italic));
            Set(() => IsFontUnderline, ref _isFontUnderline, Entity.Font.Style.HasFlag(DrawingFontStyle.Underline));
            Set(() => IsFontStrikeout, ref _isFontStrikeout, Entity.Font.Style.HasFlag(DrawingFontStyle.Strikeout));
            Set(() => ScaleFactorX, ref _scaleFactorX, Entity.ScaleFactor.X);
            Set(() => ScaleFactorY, ref _scaleFactorY, Entity.ScaleFactor.Y);
        }

        public override void Focus(object state)
        {
            // With no state, or any state other than a geometry point, focus goes to the text
            // property; a GeometryPoint is passed on to the base as it is.
            switch (state)
            {
                case null:
                    base.Focus(FontGeometryFocusProperty.Text);
                    break;

                case GeometryPoint geometryPoint:
                    base.Focus(geometryPoint);
                    break;

                default:
                    base.Focus(FontGeometryFocusProperty.Text);
                    break;
            }
        }

        #region Text

        /// <summary>
        /// Rejects blank text and skips unchanged text; otherwise it stores the text and replaces
        /// the entity with one that has the new text.
        /// </summary>
        private void ChangeText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                // Raising the notice without changing _text makes the bound control show the
                // previous text again instead of the rejected blank entry.
                RaisePropertyChanged(() => Text);
                return;
            }

            // Don't replace the entity if the string hasn't changed

            if (string.CompareOrdinal(_text, text) == 0)
            {
                return;
            }

            // The comparison is against the field and is ordinal, so after trimming "  abc " to
            // "abc" nothing happens when _text is already "abc", while "ABC" counts as a change.
            Set(() => Text, ref _text, text);

            var replacementEntity = Entity.WithText(text: text);
            var operationReport = new TextGeometryReport(Entity, Entity.Text, replacementEntity, replacementEntity.Text, TextGeometryReportType.Text);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public string Text
        {
            get => _text;
            // The value is trimmed before any check, so leading and trailing spaces never reach
            // the entity.
            set => ChangeText(value.Trim());
        }

        /// <summary>
        /// Reads the entity directly, so it shows the committed text and not the field.
        /// </summary>
        public string PreviewText => Entity.Text;

        #endregion Text

        #region Position

        /// <summary>
        /// The current entity center, not the fields, decides whether the point has moved.
        /// </summary>
        private void ChangeCenter(double x, double y)
        {
            // Update the text geometry

            var center = new Point2d(x, y);

            // A new point inside the IsWithinCircle test around the current center counts as
            // unchanged, and only the notices are raised so both boxes show their field values
            // again.
            if (center.IsWithinCircle(Entity.Center))
            {
                RaisePropertyChanged(() => CenterX);
                RaisePropertyChanged(() => CenterY);
                return;
            }

            Set(() => CenterX, ref _centerX, x);
            Set(() => CenterY, ref _centerY, y);

            var replacementEntity = Entity.With(center: center);
            var operationReport = new TextGeometryReport(Entity, Entity.Center, replacementEntity, replacementEntity.Center, TextGeometryReportType.Center);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public double CenterX
        {
            get => _centerX;
            // Keeps the other coordinate at its field value, so editing X moves the center only
            // horizontally.
            set => ChangeCenter(value, _centerY);
        }

        public double CenterY
        {
            get => _centerY;
            set => ChangeCenter(_centerX, value);
        }

        #endregion Position

        #region Width

        /// <summary>
        /// The new width is compared with the field by IsEqual, not with the entity.
        /// </summary>
        private void ChangeWidth(double width)
        {
            if (IsEqual(_width, width))
            {
                RaisePropertyChanged(() => Width);
                return;
            }

            // Update the text geometry

            Set(() => Width, ref _width, width);

            // The replacement is built from the field just set, so entity and field carry the same
            // width.
            var replacementEntity = Entity.WithWidth(_width);
            var operationReport = new TextGeometryReport(Entity, Entity.Width, replacementEntity, replacementEntity.Width, TextGeometryReportType.Width);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public double Width
        {
            get => _width;
            set => ChangeWidth(value);
        }

        #endregion

        #region Height

        /// <summary>
        /// Same path as ChangeWidth: compare with the field, notify on no change, otherwise set the
        /// field and replace the entity.
        /// </summary>
        private void ChangeHeight(double height)
        {
            if (IsEqual(_height, height))
            {
                RaisePropertyChanged(() => Height);
                return;
            }

            // Update the text geometry

            Set(() => Height, ref _height, height);

            var replacementEntity = Entity.WithHeight(height: _height);
            var operationReport = new TextGeometryReport(Entity, Entity.Height, replacementEntity, replacementEntity.Height, TextGeometryReportType.Height);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public double Height
        {
            get => _height;
            set => ChangeHeight(value);
        }

        #endregion

        #region Maintain Aspect Ratio

        /// <summary>
        /// Unlike the other changes, this compares with the entity's flag and raises no notice when
        /// nothing changed.
        /// </summary>
        private void ChangeMaintainAspectRatio(bool state)
        {
            if (state == Entity.MaintainAspectRatio)
            {
                return;
            }

            Set(() => IsMaintainingAspectRatio, ref _isMaintainingAspectRatio, state);

            // The report records the flag of the old and the new entity so the toggle can be
            // undone.
            var replacementEntity = Entity.With(maintainAspectRatio: _isMaintainingAspectRatio);
            var operationReport = new TextGeometryReport(Entity, Entity.MaintainAspectRatio, replacementEntity, replacementEntity.MaintainAspectRatio, TextGeometryReportType.MaintainAspectRatio);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public bool IsMaintainingAspectRatio
        {
            get => _isMaintainingAspectRatio;
            set => ChangeMaintainAspectRatio(value);
        }

        #endregion

        #region Rotation

        /// <summary>
        /// The new angle is compared with the field by IsEqualAngle rather than by plain equality.
        /// </summary>
        private void ChangeRotation(double rotation)
        {
            if (IsEqualAngle(_rotation, rotation))
            {
                RaisePropertyChanged(() => Rotation);
                return;
            }

            // The field stores the ConstrainAngle result, not the typed value, and the replacement
            // uses that stored value.
            Set(() => Rotation, ref _rotation, rotation.ConstrainAngle());

            var replacementEntity = Entity.With(rotation: _rotation);
            var operationReport = new TextGeometryReport(Entity, Entity.Rotation, replacementEntity, replacementEntity.Rotation, TextGeometryReportType.Rotation);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public double Rotation
        {
            get => _rotation;
            set => ChangeRotation(value);
        }

        #endregion

        #region Font Family

        /// <summary>
        /// Font properties are always shown for this element.
        /// </summary>
        public Visibility FontPropertiesVisibility => Visibility.Visible;

        public bool IsUsingSystemFont
        {
            // Always reports true; setting true does nothing and setting false converts the
            // entity.
            get => true;
            set
            {
                if (value)
                {
                    return;
                }

                // Convert to a TextEntity

                var supportedLayer = TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, Entity);

                // The text entity goes on a layer that TextGeometry.GetSupportedLayer picks for
                // TextEntity from the editing source and this entity.
                var textEntity = Entity.ToTextEntity(supportedLayer);
                var operationReport = new TextGeometryReport(Entity, textEntity);

                Editor.ReplaceEntity(Entity, textEntity, operationReport);
            }
        }

        /// <summary>
        /// Returns without any notice when the editor has no visual for this entity.
        /// </summary>
        private void ChangeFontFamilyName(string name)
        {
            if (!((IEditor) Editor).EntityVisuals.ContainsKey(Entity))
            {
                return;
            }

            // Update the text geometry

            if (!Editor.FontFamilyNames.Contains(name) || string.IsNullOrWhiteSpace(name))
            {
                RaisePropertyChanged(() => FontFamilyName);
                RaisePropertyChanged(() => PreviewFontFamilyName);
                return;
            }

            // The field is set only after the replacement is built, so on a null replacement below
            // the field and the entity both keep the old name; the raised events then show it.
            var replacementEntity = Entity.WithFontFamilyName(fontFamilyName: name);

            if (replacementEntity == null)
            {
                RaisePropertyChanged(() => FontFamilyName);
                RaisePropertyChanged(() => PreviewFontFamilyName);
                return;
            }

            // PreviewFontFamilyName just returns FontFamilyName, so it is raised by hand because
            // Set notifies only FontFamilyName.
            Set(() => FontFamilyName, ref _fontFamilyName, name);
            RaisePropertyChanged(() => PreviewFontFamilyName);

            var operationReport = new TextGeometryReport(Entity, Entity.Font.Name, replacementEntity, replacementEntity.Font.Name, TextGeometryReportType.FontFamilyName);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public string FontFamilyName
        {
            get => _fontFamilyName;
            set => ChangeFontFamilyName(value);
        }

        public string PreviewFontFamilyName => FontFamilyName;

        #endregion Font Family

        #region Font Size

        /// <summary>
        /// The replacement is built first, and whether it refers to the current entity decides if
        /// anything changed.
        /// </summary>
        private void ChangeFontSize(float fontSize)
        {
            // Update the text geometry

            var replacementEntity = Entity.WithFontSize(fontSize: fontSize);

            // When References holds for the new entity and the current one, the size is treated as
            // unchanged and the box is refreshed from the field.
            if (replacementEntity.References(Entity))
            {
                RaisePropertyChanged(() => FontSize);
                return;
            }

            // The field takes the size the replacement actually has, not the requested one, so any
            // change WithFontSize makes to the size is what the box shows.
            Set(() => FontSize, ref _fontSize, replacementEntity.Font.SizeInPoints);

            var operationReport = new TextGeometryReport(Entity, Entity.Font.SizeInPoints, replacementEntity, replacementEntity.Font.SizeInPoints, TextGeometryReportType.FontSize);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public float FontSize
        {
            get => _fontSize;
            set => ChangeFontSize(value);
        }

        #endregion

        #region Font Style

        /// <summary>
        /// Adds the flag when value is true and removes it when false, keeping the other flags;
        /// with Bold|Italic, clearing Italic gives Bold &amp; ~Italic = Bold.
        /// </summary>
        private void ChangeFontStyle(bool value, DrawingFontStyle flag, TextGeometryReportType reportType)
        {
            var style = value ? Entity.Font.Style | flag : Entity.Font.Style & ~flag;

            var replacementEntity = Entity.WithFontStyle(style);

            // A null replacement leaves entity and fields unchanged, and all four toggles are
            // refreshed so the one just clicked returns to its old state.
            if (replacementEntity == null)
            {
                RaisePropertyChanged(() => IsFontBold);
                RaisePropertyChanged(() => IsFontItalic);
                RaisePropertyChanged(() => IsFontUnderline);
                RaisePropertyChanged(() => IsFontStrikeout);
                return;
            }

            // Need to Set these too because Xaml supports an arbitrary number of font styles

            Set(() => IsFontBold, ref _isFontBold, replacementEntity.Font.Style.HasFlag(DrawingFontStyle.Bold));
            // All four flags come from the replacement's style, not from the request, so the
            // toggles match what the font really got.
            Set(() => IsFontItalic, ref _isFontItalic, replacementEntity.Font.Style.HasFlag(DrawingFontStyle.Italic));
            Set(() => IsFontUnderline, ref _isFontUnderline, replacementEntity.Font.Style.HasFlag(DrawingFontStyle.Underline));
            Set(() => IsFontStrikeout, ref _isFontStrikeout, replacementEntity.Font.Style.HasFlag(DrawingFontStyle.Strikeout));

            // These derived properties are computed from the style fields and have no fields of
            // their own, so they must be raised after the fields change.
            RaisePropertyChanged(() => WpfFontStyle);
            RaisePropertyChanged(() => WpfFontWeight);
            RaisePropertyChanged(() => WpfTextDecorations);

            var operationReport = new TextGeometryReport(Entity, Entity.Font.Style, replacementEntity, replacementEntity.Font.Style, reportType);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public bool IsFontBold
        {
            get => _isFontBold;
            set => ChangeFontStyle(value, DrawingFontStyle.Bold, TextGeometryReportType.FontBold);
        }

        public bool IsFontItalic
        {
            get => _isFontItalic;
            set => ChangeFontStyle(value, DrawingFontStyle.Italic, TextGeometryReportType.FontItalic);
        }

        public bool IsFontUnderline
        {
            get => _isFontUnderline;
            set => ChangeFontStyle(value, DrawingFontStyle.Underline, TextGeometryReportType.FontUnderline);
        }

        public bool IsFontStrikeout
        {
            get => _isFontStrikeout;
            set => ChangeFontStyle(value, DrawingFontStyle.Strikeout, TextGeometryReportType.FontStrikeout);
        }

        /// <summary>
        /// Italic is the only WPF font style used; every other case maps to Normal.
        /// </summary>
        public WPFFontStyle WpfFontStyle => _isFontItalic ? FontStyles.Italic : FontStyles.Normal;

        /// <summary>
        /// Only bold and normal weights are produced.
        /// </summary>
        public FontWeight WpfFontWeight => _isFontBold ? FontWeights.Bold : FontWeights.Normal;

        public TextDecorationCollection WpfTextDecorations
        {
            get
            {
                // A new collection is built on each read, holding underline, strikethrough, both
                // or neither.
                var textDecorationCollection = new TextDecorationCollection();

                if (_isFontUnderline)
                {
                    textDecorationCollection.Add(TextDecorations.Underline);
                }

                if (_isFontStrikeout)
                {
                    textDecorationCollection.Add(TextDecorations.Strikethrough);
                }

                return textDecorationCollection;
            }
        }

        #endregion Font Style

        #region Scale Factor

        /// <summary>
        /// Picks the scale component that matches the report type, so the report holds just the
        /// edited axis; any other report type throws NotSupportedException.
        /// </summary>
        private static double GetScaleFactor(FontEntity entity, TextGeometryReportType reportType)
        {
            switch (reportType)
            {
                case TextGeometryReportType.ScaleFactorX:
                    return entity.ScaleFactor.X;

                case TextGeometryReportType.ScaleFactorY:
                    return entity.ScaleFactor.Y;

                default:
                    throw new NotSupportedException(nameof(reportType));
            }
        }

        /// <summary>
        /// Both axes are passed in even though only one was edited, so the other axis keeps its
        /// field value in the replacement.
        /// </summary>
        private void ChangeScaleFactor(double x, double y, TextGeometryReportType reportType)
        {
            // Only when both axes match their fields within IsEqual is the edit ignored.
            if (IsEqual(_scaleFactorX, x) && IsEqual(_scaleFactorY, y))
            {
                RaisePropertyChanged(() => ScaleFactorX);
                RaisePropertyChanged(() => ScaleFactorY);
                return;
            }

            // MinMax gets a lower bound of .5 divided by the font size in points and an upper
            // bound of double.MaxValue; for a 10-point font the lower bound is .5 / 10 = 0.05.
            Set(() => ScaleFactorX, ref _scaleFactorX, x.MinMax(.5 / Entity.Font.SizeInPoints, double.MaxValue));
            Set(() => ScaleFactorY, ref _scaleFactorY, y.MinMax(.5 / Entity.Font.SizeInPoints, double.MaxValue));

            // The replacement uses the stored, limited values, so entity and fields agree.
            var replacementEntity = Entity.With(scaleFactor: new Point2d(_scaleFactorX, _scaleFactorY));

            var operationReport = new TextGeometryReport(Entity, GetScaleFactor(Entity, reportType), replacementEntity, GetScaleFactor(replacementEntity, reportType), reportType);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        public double ScaleFactorX
        {
            get => _scaleFactorX;
            set => ChangeScaleFactor(value, _scaleFactorY, TextGeometryReportType.ScaleFactorX);
        }

        public double ScaleFactorY
        {
            get => _scaleFactorY;
            set => ChangeScaleFactor(_scaleFactorX, value, TextGeometryReportType.ScaleFactorY);
        }

        #endregion Scale Factor

        #region Reset Scaling

        /// <summary>
        /// Restores both axes to 1.0 in one replacement; the guard repeats the command's
        /// can-execute test because the method can run without it.
        /// </summary>
        private void ResetScaling()
        {
            if (!CanResetScaling())
            {
                return;
            }

            var replacementEntity = Entity.With(scaleFactor: new Point2d(1.0, 1.0));
            // The report holds the X component and the ScaleFactorX type.
            var operationReport = new TextGeometryReport(Entity, Entity.ScaleFactor.X, replacementEntity, replacementEntity.ScaleFactor.X, TextGeometryReportType.ScaleFactorX);

            Editor.ReplaceEntity(Entity, replacementEntity, operationReport);
        }

        private bool CanResetScaling()
        {
            // The scale factor is not the default (1.0)

            return Math.Abs(Entity.ScaleFactor.X - 1.0) > float.Epsilon || Math.Abs(Entity.ScaleFactor.Y - 1.0) > float.Epsilon;
        }

        /// <summary>
        /// The can-execute function reads the entity, so the command's state follows the current
        /// scale factors.
        /// </summary>
        public RelayCommand ResetScalingCommand => _resetScalingCommand ?? (_resetScalingCommand = new RelayCommand(ResetScaling, CanResetScaling, false));

        #endregion Reset Scaling

        #region Convert To Characters

        private void ConvertToCharacters()
        {
            // The single entity is removed and replaced by the list from ToCharacterEntities in
            // one ReplaceEntities call with one report.
            var removedEntities = new Entity[] { Entity }.ToList().AsReadOnly();
            var addedEntities = Entity.ToCharacterEntities().ToList().AsReadOnly();
            var operationReport = new TextGeometryReport(removedEntities, addedEntities, null, TextGeometryReportType.ConvertToCharacters);

            Editor.ReplaceEntities(removedEntities, addedEntities, operationReport);
        }

        public RelayCommand ConvertToCharactersCommand => _convertToCharactersCommand ?? (_convertToCharactersCommand = new RelayCommand(ConvertToCharacters, false));

        public Visibility ConvertToCharactersVisibility
        {
            get
            {
                // Shown only when the text has two or more characters.
                if (Entity.Text.Length > 1)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        #endregion

        #region Convert To Geometric Elements

        /// <summary>
        /// Walks the absolute primitives of each entity, copies every primitive that passes IsValid
        /// and drops the rest, setting the out flag if anything was dropped; empty input gives an
        /// empty list and false.
        /// </summary>
        public static ReadOnlyCollection<Entity> GetValidCopiedPrimitives(IEnumerable<FontEntity> entities, out bool removedInvalidPrimitives)
        {
            removedInvalidPrimitives = false;

            // Create copies of the primitives to use in the operation report
            // Replace with a new entity each time, so that redo operations will properly rebuild the text

            var copiedPrimitives = new List<Entity>();

            foreach (var entity in entities)
            {
                foreach (var primitive in entity.AbsolutePrimitives)
                {
                    if (!primitive.IsValid())
                    {
                        removedInvalidPrimitives = true;
                        continue;
                    }

                    copiedPrimitives.Add(primitive.Copy());
                }
            }

            return copiedPrimitives.AsReadOnly();
        }

        private void ConvertToGeometricElements()
        {
            var removedEntities = new Entity[] {Entity}.ToList().AsReadOnly();

            // The entity is wrapped in an array because the helper takes a sequence and can also
            // serve several font entities at once.
            var addedEntities = GetValidCopiedPrimitives(new[]{Entity}, out var removedInvalidPrimitives);
            // Each copied primitive is cast to ContinuousEntity for the report; ToList runs the
            // casts at once.
            var operationReport = new TextGeometryReport(Entity, addedEntities.Cast<ContinuousEntity>().ToList());

            // The warning is shown before the replacement, and the conversion goes ahead with the
            // valid primitives that are left.
            if (removedInvalidPrimitives)
            {
                UniformMessageBox.ShowWarning(Editor.EditingSource.EditorWindow, Resources.ConvertFontToElementsInvalidPrimitivesMessage);
            }

            Editor.ReplaceEntities(removedEntities, addedEntities, operationReport);
        }

        public RelayCommand ConvertToGeometricElementsCommand => _convertToGeometricElementsCommand ?? (_convertToGeometricElementsCommand = new RelayCommand(ConvertToGeometricElements, false));

        #endregion

        #region Convert To Barcode

        private void ConvertToBarcode()
        {
            // Like the switch to a system-font text entity, the barcode goes on a layer that
            // GetSupportedLayer picks for its type.
            var supportedLayer = TextGeometry.GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, Entity);

            var barcodeEntity = Entity.ToBarcodeEntity(supportedLayer);
            var operationReport = new TextGeometryReport(Entity, barcodeEntity);

            Editor.ReplaceEntity(Entity, barcodeEntity, operationReport);
        }

        public RelayCommand ConvertToBarcodeCommand => _convertToBarcodeCommand ?? (_convertToBarcodeCommand = new RelayCommand(ConvertToBarcode, false));

        #endregion

        #region Convert To Point

        private void ConvertToPoint()
        {
            var supportedLayer = TextGeometry.GetSupportedLayer<PointEntity>(Editor.EditingSource, Entity);

            // The point's height comes from the entity's bounds height, wrapped as a
            // NonnegativeDouble.
            var bounds = Entity.GetBounds();
            var height = new NonnegativeDouble(bounds.Height);

            // The point keeps the center, rotation, text, order, persistent id, part template id
            // and secondary layers of the font entity, so only its type and layer change.
            var pointEntity = new PointEntity(supportedLayer, Entity.SecondaryLayers, Entity.Center, Entity.Rotation, height, Entity.Text, Entity.Order, Entity.PersistentId, Entity.PartTemplateId);
            var operationReport = new TextGeometryReport(Entity, pointEntity);

            Editor.ReplaceEntity(Entity, pointEntity, operationReport);
        }

        public RelayCommand ConvertToPointCommand => _convertToPointCommand ?? (_convertToPointCommand = new RelayCommand(ConvertToPoint, false));

        #endregion
    }
}
