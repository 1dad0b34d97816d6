/*
 * View model for a dialog that edits several text, font and barcode entities at once. The
 * constructor sorts the tool collection into per-kind lists, sets up height, rotation, tool and
 * type filters over the items, and fills the dialog fields from them. Each field holds either a
 * shared value or an aggregated result. Accept writes back only the fields that hold a value,
 * through DoForEach. Changing Type switches AvailableTools, clears a selected tool that no longer
 * fits and re-evaluates whether Accept is allowed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Project.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
    public sealed class ModifyTextEntitiesWindowContext : MultiItemContext<ModifyTextEntitiesPropertiesContext>
    {
        #region Constructors

        public ModifyTextEntitiesWindowContext(IPresentationSettingsSource settingsSource,
            IReadOnlyList<ModifyTextEntitiesPropertiesContext> items, ToolCollection tools)
            : base(items)
        {
            SettingsSource = settingsSource;

            _barcodeTools = ProcessTypeUtilities.GetToolsByEntityType(typeof(BarcodeEntity), tools).ToList();
            _textTools = ProcessTypeUtilities.GetToolsByEntityType(typeof(TextEntity), tools).ToList();
            _fontTools = ProcessTypeUtilities.GetToolsByEntityType(typeof(FontEntity), tools).ToList();

            // items must not be empty, because Min over an empty sequence throws
            // InvalidOperationException. The tolerances 0.01 and 0.001 passed below match
            // IsHeightSame and IsRotationSame.
            double smallestHeight = items.Min(i => i.Height);
            HeightPropertyFilter = new DoublePropertyFilter(i => i.OriginalHeight, settingsSource, 0.01, smallestHeight);

            double smallestRotation = items.Min(i => i.Rotation);
            RotationPropertyFilter = new DoublePropertyFilter(i => i.OriginalRotation, settingsSource, 0.001,
                smallestRotation);

            // These are the distinct tools currently selected on the items, using Tool's equality.
            // They become the choices offered by the tool filter.
            List<Tool> tools2 = items.Select(i => i.SelectedTool).Distinct().ToList();
            ToolPropertyFilter = new ToolPropertyFilter(tools2, settingsSource);

            List<TextType> types = items.Select(i => i.Type).Distinct().ToList();
            TypePropertyFilter = new TextTypePropertyFilter(types, settingsSource);

            // SetPropertiesBasedOnItems runs after the filters are added, so the initial field
            // values are aggregated over the items as the filters leave them.
            AddFilters(new IMultiItemFilter<ModifyTextEntitiesPropertiesContext>[] { HeightPropertyFilter, RotationPropertyFilter, ToolPropertyFilter, TypePropertyFilter });
            SetPropertiesBasedOnItems();
        }

        #endregion

        #region Methods

        public override void ConsolidateItems(IReadOnlyList<ModifyTextEntitiesPropertiesContext> items = null)
        {
            base.ConsolidateItems(items);
            RaisePropertyChanged();
        }

        /// <summary>
        /// After the base filtering, everything that depends on the item set is refreshed. This
        /// covers the heading, the warning icon, the tool choices and the Accept state, and the
        /// fields are recomputed from the remaining items.
        /// </summary>
        protected override void FilterAndRaiseProperties()
        {
            base.FilterAndRaiseProperties();

            RaisePropertyChanged(() => ModifyElementsHeading);
            RaisePropertyChanged(() => WarningIcon);
            RaisePropertyChanged(() => AvailableTools);
            AcceptCommand.RaiseCanExecuteChanged();
            SetPropertiesBasedOnItems();
        }

        private void SetPropertiesBasedOnItems()
        {
            // Height and rotation are aggregated with the same tolerances as the per-item change
            // checks and then turned into the text shown in the field.
            Height = GetAggregatedString(GetAggregatedProperty(i => i.Height, -1, -1, ModifyTextEntitiesPropertiesContext.IsHeightSame));
            Rotation = GetAggregatedString(GetAggregatedProperty(i => i.Rotation, -1, -1, ModifyTextEntitiesPropertiesContext.IsRotationSame));
            Type = GetAggregatedProperty(i => (TextType?)i.Type);
            SelectedTool = GetAggregatedProperty(i => i.SelectedTool);
            PrintWithText = GetAggregatedProperty(i => (bool?)i.PrintWithText, false);
        }

        private void Accept()
        {
            // A height or rotation is applied only when its text parses under invariant number
            // formatting. Otherwise that property is left as it is on every item.
            bool hasHeight = _height.TryParse(NumberFormatInfo.InvariantInfo, out double heightValue);
            bool hasRotation = _rotation.TryParse(NumberFormatInfo.InvariantInfo, out double rotationValue);

            DoForEach(i =>
            {
                if (hasHeight) i.Height = heightValue;
                if (hasRotation) i.Rotation = rotationValue;
                // A null tool, type or print flag means no single value was chosen, so the item
                // keeps its own.
                if (_selectedTool != null) i.SelectedTool = _selectedTool;
                if (_type != null) i.Type = _type.Value;
                if (_printWithText != null) i.PrintWithText = _printWithText.Value;
            }, true);
        }

        /// <summary>
        /// Accept needs at least one item. Beyond that it needs one of three things: no type
        /// chosen, a tool chosen, or every item's current tool among the tools for the chosen type.
        /// For example, choosing Barcode with no tool while an item still uses a text tool disables
        /// Accept.
        /// </summary>
        private bool CanAccept()
        {
            return ItemCount > 0 && (_type == null || _selectedTool != null
                || Items.All(i => AvailableTools.Contains(i.SelectedTool)));
        }

        #endregion

        #region Private Fields

        private readonly IReadOnlyList<Tool> _barcodeTools;
        private readonly IReadOnlyList<Tool> _textTools;
        private readonly IReadOnlyList<Tool> _fontTools;

        private string _height;
        private string _rotation;
        private TextType? _type;
        private bool? _printWithText;
        private Tool _selectedTool;
        private RelayCommand _acceptCommand;

        #endregion

        #region Public Properties

        public IPresentationSettingsSource SettingsSource { get; }

        /// <summary>
        /// Uses the singular heading for exactly one item. Otherwise it formats the count into the
        /// plural heading, which includes zero.
        /// </summary>
        public string ModifyElementsHeading => ItemCount == 1
            ? Resources.ModifyElementHeading
            : string.Format(Resources.ModifyElementsHeading, ItemCount);

        /// <summary>
        /// The warning icon appears only when the filters leave no items.
        /// </summary>
        public ImageSource WarningIcon => ItemCount == 0
            ? BindImageExtension.Get("Warning", 16, 16, null) as ImageSource
            : null;

        public string Height
        {
            get => _height;
            set => Set(() => Height, ref _height, value);
        }
        public DoublePropertyFilter HeightPropertyFilter { get; }

        public string Rotation
        {
            get => _rotation;
            set => Set(() => Rotation, ref _rotation, value);
        }
        public DoublePropertyFilter RotationPropertyFilter { get; }

        public TextType? Type
        {
            get => _type;
            // AvailableTools is notified first so bindings see the new list. The selected tool is
            // then cleared if it is not in that list, and finally the Accept state is
            // re-evaluated.
            set {
                Set(() => Type, ref _type, value);
                RaisePropertyChanged(() => AvailableTools);

                if (_selectedTool != null && !AvailableTools.Contains(_selectedTool))
                    SelectedTool = null;
                AcceptCommand.RaiseCanExecuteChanged();
            }
        }
        public TextTypePropertyFilter TypePropertyFilter { get; }

        public bool? PrintWithText
        {
            get => _printWithText;
            set => Set(() => PrintWithText, ref _printWithText, value);
        }

        public IReadOnlyList<Tool> AvailableTools
        {
            get
            {
                // With a type chosen, the list for that type is returned.
                switch (_type)
                {
                    case TextType.Text:
                        return _textTools;
                    case TextType.Barcode:
                        return _barcodeTools;
                    case TextType.Font:
                        return _fontTools;
                    // With no type chosen, the list comes from the items' original types in
                    // priority order. For example, a mix of Text and Barcode items gives barcode
                    // tools, and only Font items or no items at all give font tools.
                    case null:
                        if (Items.Any(i => i.OriginalType == TextType.Barcode)) return _barcodeTools;
                        if (Items.Any(i => i.OriginalType == TextType.Text)) return _textTools;
                        return _fontTools;
                    default:
                        // Reached only for a TextType value outside the three named members.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public Tool SelectedTool
        {
            get => _selectedTool;
            set
            {
                Set(() => SelectedTool, ref _selectedTool, value);
                AcceptCommand.RaiseCanExecuteChanged();
            }
        }
        public ToolPropertyFilter ToolPropertyFilter { get; }

        /// <summary>
        /// The command is created on first access, and the Type and SelectedTool setters rely on
        /// that when they raise its CanExecuteChanged.
        /// </summary>
        public RelayCommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new RelayCommand(Accept, CanAccept));

        #endregion
    }
}
