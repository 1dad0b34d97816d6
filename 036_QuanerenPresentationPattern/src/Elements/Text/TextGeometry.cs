/*
 * Edits one text entity through bindable properties. Each setter normalizes its input and compares
 * it with a cached copy of the value. If nothing changed, it only re-raises PropertyChanged so the
 * view shows the kept value. Otherwise it updates the cache and asks the editor to replace the
 * entity with a modified copy and a report. Refresh resyncs the caches from the entity it
 * receives. Height is clamped by the plotting tool's process type, and a tool change can wait to
 * assign the tool until the editor reports its changes complete. Commands convert the text into
 * characters, a barcode or a point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WpfTextDecorationCollection = System.Windows.TextDecorationCollection;
using WpfTextDecorations = System.Windows.TextDecorations;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    [Obfuscation(Exclude = true)]
    public class TextGeometry : ElementGeometry
    {
        /// <summary>
        /// Cached copies of the entity's values that the bindings read; setters update them before
        /// replacing the entity, and Refresh overwrites them from the entity it receives.
        /// </summary>
        private string _text;
        private double _centerX;
        private double _centerY;

        private double _height;
        private double _rotation;

        /// <summary>
        /// Command fields stay null until their properties are first read, then hold the same
        /// instance.
        /// </summary>
        private RelayCommand _convertToCharactersCommand;

        private RelayCommand _convertToBarcodeCommand;

        private RelayCommand _convertToPointCommand;

        public TextGeometry(IEditor editor, Entity entity)
            : base(editor)
        {
            // Throws ArgumentNullException both when entity is null and when it is not a
            // TextEntity, because the as-cast yields null in either case.
            Entity = entity as TextEntity ?? throw new ArgumentNullException("entity");

            _text = Entity.Text;
            _centerX = Entity.Center.X;
            _centerY = Entity.Center.Y;
            _height = Entity.Height;
            _rotation = Entity.Rotation;
        }

        public TextEntity Entity { get; private set; }

        public override void Refresh(Entity entity)
        {
            // Entity is swapped first so later edits build their copies from the new entity; each
            // Set then brings its cached field in line with it.
            Entity = (TextEntity)entity;
            Set(() => Text, ref _text, Entity.Text);
            Set(() => CenterX, ref _centerX, Entity.Center.X);
            Set(() => CenterY, ref _centerY, Entity.Center.Y);

            Set(() => Height, ref _height, Entity.Height);
            Set(() => Rotation, ref _rotation, Entity.Rotation);
        }

        /// <summary>
        /// Keeps the entity's own layer only when the editing source maps it to a tool whose
        /// process type is allowed for T; otherwise returns the reference layer. The ContainsKey
        /// check makes a layer missing from ToolMap fall back too, instead of making the indexer
        /// throw. Example: converting on a layer whose tool's process type is not listed for
        /// BarcodeEntity yields ReferenceLayer.
        /// </summary>
        public static Layer GetSupportedLayer<T>(Quaneren.Presentation.Core.Editors.IPatternEditingSource editingSource, Entity entity)
            where T : Entity
        {
            var entityProcessTypes = ProcessTypeUtilities.GetProcessTypesByEntityType<T>();
            if (!editingSource.ToolMap.ContainsKey(entity.Layer) || !entityProcessTypes.Contains(editingSource.ToolMap[entity.Layer].ProcessType))
                return editingSource.ReferenceLayer;
            return entity.Layer;
        }

        public override void Focus(object state)
        {
            // A geometry point is focused as given; any other state, including null, focuses the
            // text field.
            switch (state)
            {
                case GeometryPoint geometryPoint:
                    base.Focus(geometryPoint);
                    break;

                default:
                    base.Focus(TextGeometryFocusProperty.Text);
                    break;
            }
        }

        /// <summary>
        /// Blank or whitespace-only text is rejected. Ordinal comparison treats a case change as a
        /// real change, so "abc" to "ABC" replaces the entity.
        /// </summary>
        private void ChangeText(string text)
        {
            // false return event since we have to update original value even if the change value is "" or equal original value
            if (string.IsNullOrWhiteSpace(text) || string.CompareOrdinal(_text, text) == 0)
            {
                // Raising the notification without changing _text makes the view reread the old
                // value, discarding the rejected input.
                RaisePropertyChanged(() => Text);
                return;
            }

            Set(() => Text, ref _text, text);

            var resultEntity = Entity.With(textString: _text);
            var richReport = new TextGeometryReport(Entity, Entity.Text, resultEntity, resultEntity.Text, TextGeometryReportType.Text);

            Editor.ReplaceEntity(Entity, resultEntity, richReport);
        }

        public string Text
        {
            get { return _text; }
            // Leading and trailing whitespace is trimmed before validation, so "  " becomes empty
            // and is rejected.
            set { ChangeText(value.Trim()); }
        }

        private void ChangeCenter(double x, double y)
        {
            var center = new Point2d(x, y);
            // A move that stays within LengthUnitsTolerance of the current center counts as no
            // change and only refreshes both coordinates in the view.
            if (center.IsWithinCircle(Entity.Center, LengthUnitsTolerance))
            {
                RaisePropertyChanged(() => CenterX);
                RaisePropertyChanged(() => CenterY);
                return;
            }

            // Both coordinates are set because the center changes as one point even when only X or
            // Y was edited.
            Set(() => CenterX, ref _centerX, center.X);
            Set(() => CenterY, ref _centerY, center.Y);

            var resultEntity = Entity.With(center: center);
            var richReport = new TextGeometryReport(Entity, Entity.Center, resultEntity, resultEntity.Center, TextGeometryReportType.Center);

            Editor.ReplaceEntity(Entity, resultEntity, richReport);
        }

        public double CenterX
        {
            get { return _centerX; }
            // Each coordinate setter pairs its new value with the other cached coordinate.
            set { ChangeCenter(value, _centerY); }
        }

        public double CenterY
        {
            get { return _centerY; }
            set { ChangeCenter(_centerX, value); }
        }

        /// <summary>
        /// Text has no editable width: the getter is always NaN and assignments are ignored.
        /// </summary>
        public double Width
        {
            get { return double.NaN; }
            set { }
        }

        public string WidthHintText { get { return string.Empty; } }

        /// <summary>
        /// Resolves the tool to its reference in the settings' tool collection and assigns that
        /// reference as the editing source's plotting tool.
        /// </summary>
        private void AssignPlottingTool(Tool tool)
        {
            var toolReference = Editor.EditingSource.SettingsSource.ToolCollection.GetToolReference(tool);
            Editor.EditingSource.AssignPlottingTool(toolReference);
        }

        /// <summary>
        /// Re-applies the current height under the new tool's minimum. If the height stays the
        /// same, the tool is assigned at once. Otherwise ChangeHeight assigns it once the
        /// replacement completes.
        /// </summary>
        public void ChangeTool(Tool tool)
        {
            if (!ChangeHeight(Entity.Height, tool, true))
                AssignPlottingTool(tool);
        }

        /// <summary>
        /// Returns true only when it replaced the entity. Mark tools allow heights down to 0.0625
        /// and every other process type down to 0.125. A requested 0.1 stays 0.1 under a Mark tool
        /// but becomes 0.125 otherwise.
        /// </summary>
        private bool ChangeHeight(double height, Tool tool, bool changeToolAfterChangingHeight)
        {
            var capHeightCondition = tool.ProcessType == ProcessType.Mark;
            var textHeightLimit = capHeightCondition ? 0.0625 : 0.125;

            height = Math.Max(height, textHeightLimit);

            // The clamped value is compared with the cached height, so a request that clamps to
            // the current height only refreshes the view.
            if (IsEqual(_height, height))
            {
                RaisePropertyChanged(() => Height);
                return false;
            }

            Set(() => Height, ref _height, height);

            var resultEntity = Entity.With(height: _height);
            var richReport = new TextGeometryReport(Entity, Entity.Height, resultEntity, resultEntity.Height, TextGeometryReportType.Height);

            // The handler unsubscribes itself on its first call, so the tool is assigned once,
            // after the editor raises ChangesCompleted.
            void saveToContext(object sender, ChangesCompletedEventArgs e)
            {
                Editor.ChangesCompleted -= saveToContext;
                AssignPlottingTool(tool);
            }

            // Subscribing before ReplaceEntity puts the handler in place even if ChangesCompleted
            // is raised during the replacement.
            if (changeToolAfterChangingHeight)
                Editor.ChangesCompleted += saveToContext;

            Editor.ReplaceEntity(Entity, resultEntity, richReport);
            return true;
        }

        public double Height
        {
            get { return _height; }
            // Direct height edits take the minimum from the plotting tool of the entity's layer
            // and never reassign the tool.
            set { ChangeHeight(value, Editor.GetPlottingTool(Entity.Layer), false); }
        }

        private void ChangeRotation(double rotation)
        {
            // A rotation that IsEqualAngle matches to the cached one only refreshes the view.
            if (IsEqualAngle(_rotation, rotation))
            {
                RaisePropertyChanged(() => Rotation);
                return;
            }

            Set(() => Rotation, ref _rotation, rotation);

            var resultEntity = Entity.With(rotation: _rotation);
            var richReport = new TextGeometryReport(Entity, Entity.Rotation, resultEntity, resultEntity.Rotation, TextGeometryReportType.Rotation);

            Editor.ReplaceEntity(Entity, resultEntity, richReport);
        }

        public double Rotation
        {
            get { return _rotation; }
            // The input goes through ConstrainAngle before comparison, so inputs that constrain to
            // the same angle count as unchanged.
            set { ChangeRotation(value.ConstrainAngle()); }
        }

        public Visibility FontPropertiesVisibility
        {
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// Always reads false. Setting true converts the text into a font entity on a layer whose
        /// tool supports FontEntity, and setting false does nothing.
        /// </summary>
        public bool IsUsingSystemFont
        {
            get { return false; }
            set
            {
                if (!value)
                    return;

                var supportedLayer = GetSupportedLayer<FontEntity>(Editor.EditingSource, Entity);
                var resultEntity = Entity.ToFontEntity(supportedLayer);
                var richReport = new TextGeometryReport(Entity, resultEntity);

                Editor.ReplaceEntity(Entity, resultEntity, richReport);
            }
        }

        /// <summary>
        /// The font, style, preview and aspect members from here on return fixed defaults and
        /// ignore assignments.
        /// </summary>
        public string FontFamilyName
        {
            get { return null; }
            set { }
        }

        public string FontSize
        {
            get { return null; }
            set { }
        }

        public string PreviewFontFamilyName
        {
            get { return "Arial"; }
        }

        public System.Drawing.FontStyle? FontStyle
        {
            get { return (System.Drawing.FontStyle?)null; }
            set { }
        }

        public bool IsFontBold
        {
            get { return false; }
            set { }
        }

        public bool IsFontItalic
        {
            get { return false; }
            set { }
        }

        public bool IsFontUnderline
        {
            get { return false; }
            set { }
        }

        public bool IsFontStrikeout
        {
            get { return false; }
            set { }
        }

        public bool IsMaintainingAspectRatio
        {
            get { return false; }
            set { }
        }

        public string PreviewText { get { return ""; } }

        public System.Windows.FontStyle WpfFontStyle
        {
            get { return System.Windows.FontStyles.Normal; }
        }

        public FontWeight WpfFontWeight
        {
            get { return FontWeights.Normal; }
        }

        public WpfTextDecorationCollection WpfTextDecorations
        {
            get { return null; }
        }

        /// <summary>
        /// Scaling is fixed at 1 on both axes, and assignments are ignored.
        /// </summary>
        public double ScaleFactorX
        {
            get { return 1; }
            set { }
        }

        public double ScaleFactorY
        {
            get { return 1; }
            set { }
        }

        public RelayCommand ResetScalingCommand
        {
            get { return null; }
        }

        /// <summary>
        /// Swaps the single text entity for the entities from ToCharacterEntities in one
        /// ReplaceEntities call with one report.
        /// </summary>
        private void ConvertToCharacters()
        {
            var oldEntities = new List<Entity> { Entity }.AsReadOnly();
            var newEntities = Entity.ToCharacterEntities().ToList().AsReadOnly();
            var richReport = new TextGeometryReport(oldEntities, newEntities, null, TextGeometryReportType.ConvertToCharacters);

            Editor.ReplaceEntities(oldEntities, newEntities, richReport);
        }

        /// <summary>
        /// Created on first read and kept in the backing field, so every binding gets the same
        /// command instance.
        /// </summary>
        public RelayCommand ConvertToCharactersCommand => _convertToCharactersCommand ?? (_convertToCharactersCommand = new RelayCommand(ConvertToCharacters));

        public Visibility ConvertToCharactersVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public RelayCommand ConvertToGeometricElementsCommand
        {
            get { return null; }
        }

        private void ConvertToBarcode()
        {
            // The layer is kept only if its tool supports BarcodeEntity; otherwise the reference
            // layer is used.
            var supportedLayer = GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, Entity);
            var resultEntity = Entity.ToBarcodeEntity(supportedLayer);
            var richReport = new TextGeometryReport(Entity, resultEntity);

            Editor.ReplaceEntity(Entity, resultEntity, richReport);
        }

        public RelayCommand ConvertToBarcodeCommand => _convertToBarcodeCommand ?? (_convertToBarcodeCommand = new RelayCommand(ConvertToBarcode));

        private void ConvertToPoint()
        {
            var supportedLayer = GetSupportedLayer<PointEntity>(Editor.EditingSource, Entity);
            // The point's height comes from the bounding box of the entity's primitives, not from
            // the Height setting, and is wrapped as a NonnegativeDouble with tolerance 1e-05.
            // Layers, center, rotation, text, order and ids carry over.
            var boundingBoxHeight = new RectangularBounds(Entity.Primitives).Height;
            var resultEntity = new PointEntity(
                supportedLayer,
                Entity.SecondaryLayers,
                Entity.Center,
                Entity.Rotation,
                new NonnegativeDouble(boundingBoxHeight, 1e-05),
                Entity.Text,
                Entity.Order,
                Entity.PersistentId,
                Entity.PartTemplateId);

            var richReport = new TextGeometryReport(Entity, resultEntity);

            Editor.ReplaceEntity(Entity, resultEntity, richReport);
        }

        public RelayCommand ConvertToPointCommand => _convertToPointCommand ?? (_convertToPointCommand = new RelayCommand(ConvertToPoint));
    }
}
