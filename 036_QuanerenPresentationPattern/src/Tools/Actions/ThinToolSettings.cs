/*
 * Holds the thinning tool's maximum error and whether original geometry points are shown, and
 * ToolType links them to ThinTool. MaximumError is the only setting here kept within bounds. Those
 * bounds come from the static MinimumMaximumError and MaximumMaximumError properties.
 */
using System;


namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class ThinToolSettings
        : EditingToolSettings
    {
        #region Overrides

        public override Type ToolType
        {
            get { return typeof(ThinTool); }
        }

        #endregion

        #region Public Members

        public static double MinimumMaximumError
        {
            get
            {
                return 0.01;
            }
        }

        public static double MaximumMaximumError
        {
            get
            {
                return 1.0;
            }
        }

        public double MaximumErrorTickFrequency
        {
            get
            {
                return 0.1;
            }
        }

        public double MaximumError
        {
            get
            {
                return _maximumError;
            }
            set
            {
                // The value is clamped into [0.01, 1.0] before Set stores and reports it: 5
                // becomes 1.0, 0.001 becomes 0.01, and 0.5 stays as it is.
                Set(() => MaximumError, ref _maximumError, Math.Min(Math.Max(value, MinimumMaximumError), MaximumMaximumError));
            }
        }

        public bool IsShowingOriginalGeometryPoints
        {
            get
            {
                return _isShowingOriginalGeometryPoints;
            }
            set
            {
                Set(() => IsShowingOriginalGeometryPoints, ref _isShowingOriginalGeometryPoints, value);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The field initializer skips the setter's clamp, but the 0.03 default is already in
        /// range.
        /// </summary>
        private double _maximumError = MaximumErrorDefault;

        private bool _isShowingOriginalGeometryPoints = IsShowingOriginalGeometryPointsDefault;

        #endregion
    }
}
