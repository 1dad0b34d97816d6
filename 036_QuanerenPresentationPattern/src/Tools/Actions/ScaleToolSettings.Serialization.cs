/*
 * Sets up the scale tool's defaults and version-1 serialization descriptors for relative scaling,
 * the two scale factors and the flag linking them, all in the static constructor. Each
 * AtomicElement joins a private field name from the other part of the class with its default and
 * with an XML constant, a reader and a builder. Booleans use ReadAsBoolean and the factors use
 * ReadAsDouble. The static constructor runs before the first instance exists, so the instance
 * field initializers see these values and not zero or false.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class ScaleToolSettings
    {
        #region Properties

        public static readonly bool IsRelativeScalingDefault;
        public static readonly AtomicElement<bool> IsRelativeScalingElement;

        public static readonly double FactorXDefault;
        public static readonly AtomicElement<double> FactorXElement;

        public static readonly double FactorYDefault;
        public static readonly AtomicElement<double> FactorYElement;

        public static readonly bool LinkScaleFactorsDefault;
        public static readonly AtomicElement<bool> LinkScaleFactorsElement;

        #endregion

        #region Initialization

        static ScaleToolSettings ()
        {
            IsRelativeScalingDefault = false;

            IsRelativeScalingElement = new AtomicElement<bool>

                ("_isRelativeScaling",

                 IsRelativeScalingDefault,

                 new AtomicVersion<bool>
                     (1, ScaleToolSettingsXml.Constants.V0001.IsRelativeScaling,
                      AtomicReader.ReadAsBoolean,
                      AtomicBuilder.BuildAsIs));

            // Both factors default to 1, while the relative and linking flags default to false.
            FactorXDefault = 1;

            FactorXElement = new AtomicElement<double>

                ("_factorX",

                 FactorXDefault,

                 new AtomicVersion<double>
                     (1, ScaleToolSettingsXml.Constants.V0001.FactorX,
                      AtomicReader.ReadAsDouble,
                      AtomicBuilder.BuildAsIs));

            FactorYDefault = 1;

            FactorYElement = new AtomicElement<double>

                ("_factorY",

                 FactorYDefault,

                 new AtomicVersion<double>
                     (1, ScaleToolSettingsXml.Constants.V0001.FactorY,
                      AtomicReader.ReadAsDouble,
                      AtomicBuilder.BuildAsIs));

            LinkScaleFactorsDefault = false;

            // Element names must equal the private field names exactly, here _linkScaleFactors.
            LinkScaleFactorsElement = new AtomicElement<bool>

                ("_linkScaleFactors",

                 LinkScaleFactorsDefault,

                 new AtomicVersion<bool>
                     (1, ScaleToolSettingsXml.Constants.V0001.LinkScaleFactors,
                      AtomicReader.ReadAsBoolean,
                      AtomicBuilder.BuildAsIs));
        }

        #endregion
    }
}
