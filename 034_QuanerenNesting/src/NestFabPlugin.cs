/*
 * Declares the auto-nest mode enum and two contracts: what a preset parent must expose (material
 * bounds, unit labels and a command that removes a preset) and a single finalize step for a
 * nesting job.
 */
using Quaneren.Core.Geometry;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Nesting
{
    public enum AutoNestOption
    {
        Full,
        Partial,
        BackFill,
        NestFromCurrent
    }
}

namespace Quaneren.Nesting.Forge
{
    public interface IPresetParent
    {
        /// <summary>
        /// NestPreset compares its width and height against these bounds.
        /// </summary>
        RectangularBounds NestMaterialBounds { get; }
        string LengthUnitsLabel { get; }
        string LengthUnitsToolTip { get; }
        RelayCommand<NestPreset> RemoveNestPresetCommand { get; }
    }
}

namespace Quaneren.Nesting.NestFab.Serialization
{
    public interface IFinalizeNestingJob
    {
        void FinalizeJob();
    }
}
