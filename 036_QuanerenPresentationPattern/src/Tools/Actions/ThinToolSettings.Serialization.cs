/*
 * Creates the thinning settings' defaults and version-1 serialization descriptors in the static
 * constructor: a maximum error of 0.03 and the flag for showing original geometry points, which
 * defaults to false. Each element binds a private field name from the other part of the class to
 * its default, an XML constant, a reader and a builder.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class ThinToolSettings
    {
        #region Fields

        public static readonly double MaximumErrorDefault;
        public static readonly AtomicElement<double> MaximumErrorElement;

        public static readonly bool IsShowingOriginalGeometryPointsDefault;
        public static readonly AtomicElement<bool> IsShowingOriginalGeometryPointsElement;

        #endregion

        #region Initialization

        static ThinToolSettings ()
        {
            // 0.03 lies inside the range of 0.01 to 1.0 that the MaximumError setter enforces.
            MaximumErrorDefault = 0.03;

            MaximumErrorElement = new AtomicElement<double>

                ("_maximumError",

                 MaximumErrorDefault,

                 new AtomicVersion<double>
                     (1, ThinToolSettingsXml.Constants.V0001.MaximumError,
                      AtomicReader.ReadAsDouble,
                      AtomicBuilder.BuildAsIs));

            IsShowingOriginalGeometryPointsDefault = false;

            IsShowingOriginalGeometryPointsElement = new AtomicElement<bool>

                ("_isShowingOriginalGeometryPoints",

                 IsShowingOriginalGeometryPointsDefault,

                 new AtomicVersion<bool>
                     (1, ThinToolSettingsXml.Constants.V0001.IsShowingOriginalGeometryPoints,
                      AtomicReader.ReadAsBoolean,
                      AtomicBuilder.BuildAsIs));
        }

        #endregion
    }
}
