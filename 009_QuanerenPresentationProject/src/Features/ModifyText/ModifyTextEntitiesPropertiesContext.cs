/*
 * Holds the editable properties of one text, font or barcode entity for a multi-item edit dialog.
 * The current values are bindable and raise change notifications. The values captured at
 * construction stay fixed and serve as the baseline for the Has...Changed flags. The public
 * constructors read values from each entity kind and resolve its tool through the tool reference
 * of the entity's layer. GetSelectedToolLayer maps the chosen tool back to a layer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
    public class ModifyTextEntitiesPropertiesContext : ObservableObject
    {
        #region Constructors

        /// <summary>
        /// The tool is found by indexing the references with the entity's layer. A layer missing
        /// from the dictionary makes the ReadOnlyDictionary indexer throw KeyNotFoundException.
        /// </summary>
        public ModifyTextEntitiesPropertiesContext(BarcodeEntity entity,
            ReadOnlyDictionary<Layer, ToolReference> toolReferences, ToolCollection toolCollection)
            : this(entity.PersistentId, entity.Text, TextType.Barcode, entity.PrintWithText,
                entity.Height, entity.Rotation, toolReferences, toolCollection,
                toolCollection.GetTool(toolReferences[entity.Layer]))
        { ;}

        /// <summary>
        /// Text and font entities have no print-with-text setting, so both constructors start that
        /// flag as false.
        /// </summary>
        public ModifyTextEntitiesPropertiesContext(TextEntity entity, ReadOnlyDictionary<Layer, ToolReference> toolReferences,
            ToolCollection toolCollection)
            : this(entity.PersistentId, entity.Text, TextType.Text, false,
                entity.Height, entity.Rotation, toolReferences, toolCollection,
                toolCollection.GetTool(toolReferences[entity.Layer]))
        { ;}

        public ModifyTextEntitiesPropertiesContext(FontEntity entity, ReadOnlyDictionary<Layer, ToolReference> toolReferences,
           ToolCollection toolCollection)
           : this(entity.PersistentId, entity.Text, TextType.Font, false,
               entity.Height, entity.Rotation, toolReferences, toolCollection,
               toolCollection.GetTool(toolReferences[entity.Layer]))
        { ;}

        /// <summary>
        /// Each working field is seeded together with its default counterpart. Only the working
        /// fields change later, so every Has...Changed property compares against the entity's
        /// values at open time. entityTool must not be null, because its Id is read here.
        /// </summary>
        private ModifyTextEntitiesPropertiesContext(Guid persistentId, string text, TextType type,
            bool printWithText, double height, double rotation,
            ReadOnlyDictionary<Layer, ToolReference> toolReferences, ToolCollection toolCollection, Tool entityTool)
        {
            Id = persistentId;
            Text = text;
            _type = type;
            _printWithText = printWithText;
            _height = height;
            _rotation = rotation;
            _toolReferences = toolReferences;
            _toolCollection = toolCollection;
            _selectedTool = entityTool;

            _defaultType = type;
            _defaultPrintWithText = printWithText;
            _defaultHeight = height;
            _defaultRotation = rotation;
            _defaultToolId = entityTool.Id;
            OriginalTool = entityTool;
        }

        #endregion

        #region Public Methods

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        public Tool OriginalTool { get; }

        public Tool SelectedTool
        {
            get => _selectedTool;
            set => Set(() => SelectedTool, ref _selectedTool, value);
        }
        /// <summary>
        /// Tools are compared by Id rather than by reference, so another Tool instance with the
        /// same Id counts as unchanged.
        /// </summary>
        public bool HasToolChanged => SelectedTool.Id != _defaultToolId;

        /// <summary>
        /// This is a reverse lookup: it takes the first reference whose process type matches the
        /// selected tool and whose index equals that tool's index in the collection. If nothing
        /// matches, FirstOrDefault yields a default KeyValuePair, and the result is the default
        /// Layer value.
        /// </summary>
        public Layer GetSelectedToolLayer()
        {
            var toolReference = _toolReferences.FirstOrDefault(p =>
                p.Value.ProcessType == SelectedTool.ProcessType && 
                p.Value.Index == _toolCollection.GetToolIndex(SelectedTool));
            return toolReference.Key;
        }

        #endregion

        #region Private Fields

        private readonly TextType _defaultType;
        private readonly double _defaultHeight;
        private readonly double _defaultRotation;
        private readonly bool _defaultPrintWithText;
        private readonly Guid _defaultToolId;

        private ReadOnlyDictionary<Layer, ToolReference> _toolReferences;
        private ToolCollection _toolCollection;

        private bool _isSelected;
        private Tool _selectedTool;
        private double _height;
        private double _rotation;
        private TextType _type;
        private bool _printWithText;

        #endregion

        #region Public Properties

        public Guid Id { get; }

        public string Text { get; }

        public double OriginalHeight => _defaultHeight;
        public double Height
        {
            get => _height;
            set => Set(() => Height, ref _height, value);
        }
        /// <summary>
        /// Uses the 0.01 tolerance of IsHeightSame. For example, a default of 2.000 and a height of
        /// 2.005 differ by 0.005, so the height does not count as changed.
        /// </summary>
        public bool HasHeightChanged => !IsHeightSame(_height, _defaultHeight);

        public double OriginalRotation => _defaultRotation;
        public double Rotation
        {
            get => _rotation;
            // The assigned value passes through ConstrainAngle before it is stored. Reading
            // Rotation back can therefore return a different number than the one assigned.
            set => Set(() => Rotation, ref _rotation, value.ConstrainAngle());
        }
        public bool HasRotationChanged => !IsRotationSame(_rotation, _defaultRotation);

        public TextType OriginalType => _defaultType;
        public TextType Type
        {
            get => _type;
            set => Set(() => Type, ref _type, value);
        }
        public bool HasTypeChanged => _type != _defaultType;

        public bool PrintWithText
        {
            get => _printWithText;
            set => Set(() => PrintWithText, ref _printWithText, value);
        }
        public bool HasPrintWithTextChanged => _printWithText != _defaultPrintWithText;

        /// <summary>
        /// True as soon as any one of the five tracked properties differs from its value at
        /// construction.
        /// </summary>
        public bool HasAnyChanged => HasToolChanged || HasPrintWithTextChanged || HasTypeChanged ||
            HasHeightChanged || HasRotationChanged;

        /// <summary>
        /// These tolerances are shared with the window context, which uses them when aggregating
        /// items. Rotations 0.0005 apart count as the same; heights 0.02 apart do not.
        /// </summary>
        public static bool IsHeightSame(double height1, double height2) => Math.Abs(height1 - height2) < 0.01;
        public static bool IsRotationSame(double rotation1, double rotation2) => Math.Abs(rotation1 - rotation2) < 0.001;

        #endregion
    }
}
