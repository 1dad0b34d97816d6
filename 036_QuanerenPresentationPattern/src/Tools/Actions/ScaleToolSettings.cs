/*
 * Holds the scale tool's settings: whether scaling is relative, the X and Y factors, and whether
 * the factors are linked, with ToolType pointing at ScaleTool. Every setter is a plain Set call
 * with no clamping and no cross-updates. The factors are therefore stored as given even when
 * LinkScaleFactors is true.
 */
using System;


namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class ScaleToolSettings
        : EditingToolSettings
    {
        #region Overrides

        public override Type ToolType
        {
            get { return typeof(ScaleTool); }
        }

        #endregion

        #region Public Members

        public bool IsRelativeScaling
        {
            get
            {
                return _isRelativeScaling;
            }
            set
            {
                Set(() => IsRelativeScaling, ref _isRelativeScaling, value);
            }
        }

        public double FactorX
        {
            get
            {
                return _factorX;
            }
            set
            {
                // Any double is accepted here, including 0 and negatives, because this class makes
                // no range check.
                Set(() => FactorX, ref _factorX, value);
            }
        }

        public double FactorY
        {
            get
            {
                return _factorY;
            }
            set
            {
                Set(() => FactorY, ref _factorY, value);
            }
        }

        public bool LinkScaleFactors
        {
            get
            {
                return _linkScaleFactors;
            }
            set
            {
                Set(() => LinkScaleFactors, ref _linkScaleFactors, value);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The initializers copy the static defaults: not relative, factors of 1 and 1, and
        /// unlinked.
        /// </summary>
        private bool _isRelativeScaling = IsRelativeScalingDefault;

        private double _factorX = FactorXDefault;
        private double _factorY = FactorYDefault;

        private bool _linkScaleFactors = LinkScaleFactorsDefault;

        #endregion
    }
}
