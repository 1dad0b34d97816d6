/*
 * Bundles the five settings objects of the Duplicate tools (delta, array, polar array, offset and
 * offset-trim) into one settings entry titled "Duplicate" in the "Actions" category. Each static
 * AtomicElement pairs one child with a name string, a default value, a version 1 XML name and that
 * child's reader and builder methods. Every instance creates its own child objects and exposes
 * them through read-only properties and ChildSettingsCollection. Any SettingsSource assigned to
 * the parent is pushed down to all five children, so parent and children share one source.
 */
using System.Collections.Generic;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ConsolidatedSettings : ToolSettingsBase
    {
        /// <summary>
        /// Describes how the delta settings are serialized. The name string is spelled like the
        /// private field it pairs with, the default comes from DeltaSettingsDefault, and version 1
        /// uses the V0001 XML name with the delta reader and builder. The four descriptors below
        /// follow the same pattern for their own child.
        /// </summary>
        public static readonly AtomicElement<Delta.ToolSettings> DeltaSettingsElement = new AtomicElement<Delta.ToolSettings>("_deltaSettings", DeltaSettingsDefault,
                new AtomicVersion<Delta.ToolSettings>(1, ConsolidatedSettingsXmlConstants.V0001.DeltaSettings,   Delta.ToolSettingsXmlReader.BuildObject, Delta.ToolSettingsXmlBuilder.BuildElement));

        public static readonly AtomicElement<Array.ToolSettings> ArraySettingsElement = new AtomicElement<Array.ToolSettings>("_arraySettings", ArraySettingsDefault,
                new AtomicVersion<Array.ToolSettings>(1, ConsolidatedSettingsXmlConstants.V0001.ArraySettings, Array.ToolSettingsXmlReader.BuildObject, Array.ToolSettingsXmlBuilder.BuildElement));

        public static readonly AtomicElement<PolarArray.ToolSettings> PolarArraySettingsElement = new AtomicElement<PolarArray.ToolSettings>("_polarArraySettings", PolarArraySettingsDefault,
                new AtomicVersion<PolarArray.ToolSettings>(1, ConsolidatedSettingsXmlConstants.V0001.PolarArraySettings, PolarArray.ToolSettingsXmlReader.BuildObject, PolarArray.ToolSettingsXmlBuilder.BuildElement));

        public static readonly AtomicElement<Offset.ToolSettings> OffsetSettingsElement = new AtomicElement<Offset.ToolSettings>("_offsetSettings", OffsetSettingsDefault,
                new AtomicVersion<Offset.ToolSettings>(1, ConsolidatedSettingsXmlConstants.V0001.OffsetSettings, Offset.ToolSettingsXmlReader.BuildObject, Offset.ToolSettingsXmlBuilder.BuildElement));


        public static readonly AtomicElement<OffsetTrim.ToolSettings> OffsetTrimSettingsElement = new AtomicElement<OffsetTrim.ToolSettings>("_offsetTrimSettings", OffsetTrimSettingsDefault,
        new AtomicVersion<OffsetTrim.ToolSettings>(1, ConsolidatedSettingsXmlConstants.V0001.OffsetTrim, OffsetTrim.ToolSettingsXmlReader.BuildObject, OffsetTrim.ToolSettingsXmlBuilder.BuildElement));

        public ConsolidatedSettings() { }
        
        /// <summary>
        /// Set from DeltaSettingsDefault, which builds a new object on every read, so two
        /// ConsolidatedSettings instances never share a child. Because the field is readonly, the
        /// DeltaSettings property and ChildSettingsCollection always return this same instance.
        /// </summary>
        private readonly Delta.ToolSettings _deltaSettings = DeltaSettingsDefault;
        public override IPresentationSettingsSource SettingsSource 
        { 
            get => base.SettingsSource; 
            // Assigns the base first and then the same value to each child, so all six objects
            // report one source. A child that is added to the class but not to this list keeps its
            // own source.
            set 
            { 
                base.SettingsSource = value;
                _deltaSettings.SettingsSource = value;
                _arraySettings.SettingsSource = value;
                _polarArraySettings.SettingsSource = value;
                _offsetSettings.SettingsSource = value;
                _offsetTrimSettings.SettingsSource = value;
            } 
        }

        public static Delta.ToolSettings DeltaSettingsDefault => new Delta.ToolSettings();
        public Delta.ToolSettings DeltaSettings => _deltaSettings;

        private readonly Array.ToolSettings _arraySettings = ArraySettingsDefault;

        public static Array.ToolSettings ArraySettingsDefault => new Array.ToolSettings();

        public Array.ToolSettings ArraySettings => _arraySettings;

        private readonly PolarArray.ToolSettings _polarArraySettings = PolarArraySettingsDefault;

        public static PolarArray.ToolSettings PolarArraySettingsDefault => new PolarArray.ToolSettings();

        public PolarArray.ToolSettings PolarArraySettings => _polarArraySettings;
        private readonly Offset.ToolSettings _offsetSettings = OffsetSettingsDefault;

        public static Offset.ToolSettings OffsetSettingsDefault => new Offset.ToolSettings();

        public Offset.ToolSettings OffsetSettings => _offsetSettings;

        private readonly OffsetTrim.ToolSettings _offsetTrimSettings = OffsetTrimSettingsDefault;

        public static OffsetTrim.ToolSettings OffsetTrimSettingsDefault => new OffsetTrim.ToolSettings();

        public OffsetTrim.ToolSettings OffsetTrimSettings => _offsetTrimSettings;
        public override string Title => "Duplicate";

        public override System.Type ToolType => typeof(EditingTool);

        public override string Category => "Actions";



        public override IEnumerable<IEditorToolSettings> ChildSettingsCollection
        {
            // Lazily yields the five child instances in a fixed order on each enumeration. The
            // same objects come back every time because the fields are readonly.
            get
            {
                yield return _deltaSettings;
                yield return _arraySettings;
                yield return _polarArraySettings;
                yield return _offsetSettings;
                yield return _offsetTrimSettings;
            }
        }
    }
}
