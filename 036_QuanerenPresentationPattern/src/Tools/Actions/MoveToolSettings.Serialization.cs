/*
 * Declares the default value and a serialization descriptor for each of the three move settings,
 * and builds them all in the static constructor. Each AtomicElement pairs the name of a private
 * field from the other part of the class with its default. It also holds a single version-1 entry
 * that ties an XML constant to a reader and a builder. The instance field initializers read these
 * defaults, which works because the static constructor finishes before any instance is created.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class MoveToolSettings
    {
        #region Fields

        public static readonly double OffsetXDefault;
        public static readonly AtomicElement<double> OffsetXElement;

        public static readonly double OffsetYDefault;
        public static readonly AtomicElement<double> OffsetYElement;

        public static readonly bool IsMovingBackgroundPhotoDefault;
        public static readonly AtomicElement<bool> IsMovingBackgroundPhotoElement;

        #endregion

        #region Initialization

        static MoveToolSettings ()
        {
            OffsetXDefault = 1;

            // The string must match the private field name _offsetX exactly, and the same pattern
            // holds for the other two elements.
            OffsetXElement = new AtomicElement<double>

                ("_offsetX",

                 OffsetXDefault,

                 new AtomicVersion<double>
                     (1, MoveToolSettingsXml.Constants.V0001.OffsetX,
                      AtomicReader.ReadAsDouble,
                      AtomicBuilder.BuildAsIs));

            OffsetYDefault = 1;

            OffsetYElement = new AtomicElement<double>

                ("_offsetY",

                 OffsetYDefault,

                 new AtomicVersion<double>
                     (1, MoveToolSettingsXml.Constants.V0001.OffsetY,
                      AtomicReader.ReadAsDouble,
                      AtomicBuilder.BuildAsIs));

            IsMovingBackgroundPhotoDefault = true;

            IsMovingBackgroundPhotoElement = new AtomicElement<bool>

                ("_isMovingBackgroundPhoto",

                 IsMovingBackgroundPhotoDefault,

                 new AtomicVersion<bool>
                     (1, MoveToolSettingsXml.Constants.V0001.IsMovingBackgroundPhoto,
                      AtomicReader.ReadAsBoolean,
                      AtomicBuilder.BuildAsIs));
        }

        #endregion
    }
}
