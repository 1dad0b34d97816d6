/*
 * Holds two double offsets, DeltaX and DeltaY, as a SettingsBase object. Each offset has a static
 * AtomicElement that ties its field name and default of 1 to a version-1 XML name, a double reader
 * and an as-is builder. The static constructor sets the defaults before building the elements, and
 * instance fields start from those defaults.
 */
using System.Linq.Expressions;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
    public class CopyDuplicateDeltaSettings : SettingsBase
    {
        /// <summary>
        ///     Static constructor.
        ///     <para>
        ///         Initializes default values and atomic elements.
        ///     </para>
        /// </summary>
        static CopyDuplicateDeltaSettings()
        {
            // initialize defaults
            DeltaXDefault = 1;
            // The defaults must be set before the elements below, because each element takes its
            // default value when it is built; in the reverse order, both elements would get 0.
            DeltaYDefault = 1;

            // initialize atomic elements

            DeltaXElement =
                new AtomicElement<double>
                (
                    nameof(_deltaX),
                    DeltaXDefault,
                    new[]
                    {
                        new AtomicVersion<double>
                        (1,
                            CopyDuplicateDeltaSettingsXml.Constants.V0001.DeltaX,
                            AtomicReader.ReadAsDouble,
                            AtomicBuilder.BuildAsIs)
                    });

            // Matches DeltaXElement except for the Y field name and XML constant.
            DeltaYElement =
                new AtomicElement<double>
                (
                    nameof(_deltaY),
                    DeltaYDefault,
                    new[]
                    {
                        new AtomicVersion<double>
                        (1,
                            CopyDuplicateDeltaSettingsXml.Constants.V0001.DeltaY,
                            AtomicReader.ReadAsDouble,
                            AtomicBuilder.BuildAsIs)
                    });
        }

        /// <summary>
        ///     X Default value
        /// </summary>
        public static readonly double DeltaXDefault;

        /// <summary>
        ///     Y Default value
        /// </summary>
        public static readonly double DeltaYDefault;
        public static readonly AtomicElement<double> DeltaXElement;
        public static readonly AtomicElement<double> DeltaYElement;
        /// <summary>
        /// The static constructor runs before any instance exists, so these fields start at 1, not
        /// 0.
        /// </summary>
        private double _deltaX = DeltaXDefault;
        private double _deltaY = DeltaYDefault;
        public double DeltaX
        {
            get { return _deltaX; }
            // Writes go through the base Set with an expression naming this property, not a direct
            // field assignment.
            set { Set(() => DeltaX, ref _deltaX, value); }
        }

        public double DeltaY
        {
            get { return _deltaY; }
            set { Set(() => DeltaY, ref _deltaY, value); }
        }
    }
}
