/*
 * Backs the per-material part of the nesting options dialog. It derives a default nest size from
 * the roll width and the given material length, seeds the alignment choices from AppSettings, and
 * lets the user add or remove nest presets. The edited values stay in the context until
 * GetNestingContainer packages them, together with an AlignmentManager, into a
 * NestingDataContainer.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Nesting.Forge;
using Quaneren.Nesting.Properties;

using GalaSoft.MvvmLight.CommandWpf;

namespace Workflow.ProductPackaging.Nesting
{
    using Resources = global::Quaneren.Nesting.Properties.Resources;

    public class NestableMaterialContext : ObservableObject, IPresetParent
    {
        private double _defaultNestWidth;
        private double _defaultNestHeight;
        private int _alignmentLayer;
        private AlignmentDirection _alignmentDirection;

        public ObservableCollection<NestPreset> NestPresets { get; } = new ObservableCollection<NestPreset>();

        public NestableMaterialContext(PackageMaterialTree materialTree, double materialLength)
        {
            MaterialTree = materialTree;
            // The template must be a RollTemplate; any other template type makes this cast throw
            // InvalidCastException.
            var width = ((RollTemplate)materialTree.MaterialTemplate).Pattern.Width;
            // The material area runs from the origin to (materialLength, roll width). For example,
            // a length of 1000 and a width of 60 give corners (0,0) and (1000,60), and the default
            // nest size is then read from these bounds.
            var bounds = new RectangularBounds(Point2d.Zero, new Point2d(materialLength, (double)width));
            NestMaterialBounds = bounds;
            _defaultNestWidth = bounds.Width;
            _defaultNestHeight = bounds.Height;
            _alignmentLayer = AppSettings.Default.AlignmentLayer;
            _alignmentDirection = AppSettings.Default.AlignmentDirection;
        }

        public PackageMaterialTree MaterialTree { get; }

        public RectangularBounds NestMaterialBounds { get; }

        public string LengthUnitsLabel => UnitsLabels.UnitsLabelFromUnits(AppSettings.Default.LengthUnits);

        public string LengthUnitsToolTip => UnitsLabels.LengthUnitsTooltipFromUnits(AppSettings.Default.LengthUnits);

        public double DefaultNestWidth
        {
            get { return _defaultNestWidth; }
            set { Set(() => DefaultNestWidth, ref _defaultNestWidth, value); }
        }

        public double DefaultNestHeight
        {
            get { return _defaultNestHeight; }
            set { Set(() => DefaultNestHeight, ref _defaultNestHeight, value); }
        }

        public int AlignmentLayer
        {
            get { return _alignmentLayer; }
            set
            {
                // AlignmentEnabled depends on this value, so its change notification is raised as
                // well, even when Set found no change.
                Set(() => AlignmentLayer, ref _alignmentLayer, value);
                RaisePropertyChanged(() => AlignmentEnabled);
            }
        }

        /// <summary>
        /// Layer 0 is Off, which matches GetAlignmentLayer returning null for 0.
        /// </summary>
        public bool AlignmentEnabled => _alignmentLayer != 0;

        public AlignmentDirection AlignmentDirection
        {
            get { return _alignmentDirection; }
            set { Set(() => AlignmentDirection, ref _alignmentDirection, value); }
        }

        public bool CanAddNestPresets => true;

        public bool ShowNestHelp => false;

        public bool ShowPresets => true;

        private RelayCommand _addNestPresetCommand;
        public RelayCommand AddNestPresetCommand => _addNestPresetCommand ??
                                                    (_addNestPresetCommand =
                                                        new RelayCommand(AddNestPreset, false));

        private void AddNestPreset()
        {
            // The number follows the current count, so with two presets the new one is numbered 3.
            // Names are not checked against existing presets, so a number can repeat after a
            // removal.
            var presetName = $"{Resources.ForgeNestBaseName} {NestPresets.Count + 1}";
            NestPresets.Add(new NestPreset(this, presetName, _defaultNestWidth, _defaultNestHeight, false));
        }

        private RelayCommand<NestPreset> _removeNestPresetCommand;
        public RelayCommand<NestPreset> RemoveNestPresetCommand => _removeNestPresetCommand ??
                                                                   (_removeNestPresetCommand =
                                                                       new RelayCommand<NestPreset>(RemoveNestPreset, false));

        private void RemoveNestPreset(NestPreset preset)
        {
            NestPresets.Remove(preset);
        }

        public NestingDataContainer GetNestingContainer()
        {
            // Passes the NestPresets collection itself rather than a copy, while the size and
            // alignment values are captured as they stand at this call.
            return new NestingDataContainer(MaterialTree.MaterialId,
                NestPresets,
                _defaultNestWidth,
                _defaultNestHeight,
                new AlignmentManager(_alignmentLayer, _alignmentDirection));
        }
    }
}
