/*
 * Holds the settings of the length editing tool: a length kept as text, the distance units it is
 * written in, and two on/off options. Each setting has a private field, a static default and a
 * static AtomicElement that describes it for serialization by field name, default, element version
 * 1, element name and a reader and builder converter. Every property setter goes through the
 * inherited Set helper. Changing the units also rewrites the stored length text for the new units.
 */
namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Core.Serialization;
    using System.Reflection;
    using Constants = LengthToolSettingsXml.Constants;

    [Obfuscation(Exclude = true)]
    public class LengthToolSettings : EditingToolSettings
    {
        /// <summary>
        /// The length is stored as text rather than as a number, starting from this formatted zero.
        /// </summary>
        public static readonly string LengthDefault = "0.000";
        /// <summary>
        /// The object name comes from nameof, so renaming the field changes this key as well. The
        /// value is read as a string and built back unchanged.
        /// </summary>
        public static readonly AtomicElement<string> LengthElement = new AtomicElement<string>(
            /*objectName      */ nameof(_length),
            /*defaultValue    */ LengthDefault,
            /*atomicVersions  */ new AtomicVersion<string>(
              /*elementVersion       */ 1,
              /*elementName          */ Constants.V0001.Length,
              /*valueConverterMethod */ AtomicReader.ReadAsString,
              /*objectConverterMethod*/ AtomicBuilder.BuildAsIs));

        public static readonly DistanceUnits LengthUnitsDefault = DistanceUnits.Native;
        /// <summary>
        /// Units are read as a DistanceUnits enum value and built back as they are.
        /// </summary>
        public static readonly AtomicElement<DistanceUnits> LengthUnitsElement = new AtomicElement<DistanceUnits>(
            /*objectName      */ nameof(_lengthUnits),
            /*defaultValue    */ LengthUnitsDefault,
            /*atomicVersions  */ new AtomicVersion<DistanceUnits>(
              /*elementVersion       */ 1,
              /*elementName          */ Constants.V0001.LengthUnits,
              /*valueConverterMethod */ AtomicReader.ReadAsEnum<DistanceUnits>,
              /*objectConverterMethod*/ AtomicBuilder.BuildAsIs));

        public static readonly bool IsExtendingEndDefault = true;
        public static readonly AtomicElement<bool> IsExtendingEndElement = new AtomicElement<bool>(
            /*objectName      */ nameof(_isExtendingEnd),
            /*defaultValue    */ IsExtendingEndDefault,
            /*atomicVersions  */ new AtomicVersion<bool>(
              /*elementVersion       */ 1,
              /*elementName          */ Constants.V0001.IsExtendingEnd,
              /*valueConverterMethod */ AtomicReader.ReadAsBoolean,
              /*objectConverterMethod*/ AtomicBuilder.BuildAsIs));

        public static readonly bool IsStayingConnectedDefault = true;
        public static readonly AtomicElement<bool> IsStayingConnectedElement = new AtomicElement<bool>(
            /*objectName      */ nameof(_isStayingConnected),
            /*defaultValue    */ IsStayingConnectedDefault,
            /*atomicVersions  */ new AtomicVersion<bool>(
              /*elementVersion       */ 1,
              /*elementName          */ Constants.V0001.IsStayingConnected,
              /*valueConverterMethod */ AtomicReader.ReadAsBoolean,
              /*objectConverterMethod*/ AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Each field starts from the same static default that its descriptor uses, so the two stay
        /// in step.
        /// </summary>
        private string _length = LengthDefault;
        
        private DistanceUnits _lengthUnits = LengthUnitsDefault;
        
        private bool _isExtendingEnd = IsExtendingEndDefault;
        
        private bool _isStayingConnected = IsStayingConnectedDefault;

        /// <summary>
        /// Ties these settings to the LengthTool type.
        /// </summary>
        public override System.Type ToolType => typeof(LengthTool);

        public string Length
        {
            get => _length;
            set => Set(() => Length, ref _length, value);
        }

        public DistanceUnits LengthUnits
        {
            get => _lengthUnits;
            set
            {
                // The units must be set first, because the next line reformats the length using
                // the already updated _lengthUnits.
                Set(() => LengthUnits, ref _lengthUnits, value);
                // This runs on every units assignment, so the length text is reformatted even when
                // the units did not change.
                Set(() => Length, ref _length, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(_length, _lengthUnits));
            }
        }

        public bool IsExtendingEnd
        {
            get => _isExtendingEnd;
            set => Set(() => IsExtendingEnd, ref _isExtendingEnd, value);
        }

        public bool IsStayingConnected
        {
            get => _isStayingConnected;
            set => Set(() => IsStayingConnected, ref _isStayingConnected, value);
        }
    }
}
