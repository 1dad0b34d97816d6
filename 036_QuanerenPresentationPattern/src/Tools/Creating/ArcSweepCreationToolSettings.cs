/*
 * Holds the turning-direction option for the arc sweep creation tool, and ToolType links it to
 * that tool. The static constructor sets the default and builds the element that describes the
 * option for serialization. The setter passes each change to the base Set helper.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class ArcSweepCreationToolSettings : EditingToolSettings
    {
        #region Constructor

        public ArcSweepCreationToolSettings()
        {
        }

        #endregion

        #region EditingToolSettings overrides

        public override Type ToolType => typeof(ArcSweepCreationTool);

        #endregion

        #region Static initialization
        public static readonly bool IsCounterClockwiseDefault;
        public static readonly AtomicElement<bool> IsCounterClockwiseElement;

        static ArcSweepCreationToolSettings()
        {
            IsCounterClockwiseDefault = false;
            // The first argument spells the private backing field's name, and the default must
            // already be assigned here. If the lines were swapped, the element would capture false
            // from the not-yet-set static field.
            IsCounterClockwiseElement = new AtomicElement<bool>("_isCounterClockwise", IsCounterClockwiseDefault, new AtomicVersion<bool>(1, ArcSweepCreationToolSettingsXml.Constants.V0001.IsCounterClockwise, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        }
        #endregion

        #region IsCounterClockwise

        public bool IsCounterClockwise
        {
            get => _isCounterClockwise;
            set => Set(() => IsCounterClockwise, ref _isCounterClockwise, value);
        }
        /// <summary>
        /// Static constructors run before any instance is created, so this initializer always reads
        /// the assigned default.
        /// </summary>
        private bool _isCounterClockwise = IsCounterClockwiseDefault;

        #endregion
    }
}
