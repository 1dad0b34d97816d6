/*
 * Stored settings for the tangent guide tool: the guide offset, and whether the tool writes its
 * offset back on cleanup. Each one is described for XML version 1 by an AtomicElement that names
 * its backing field, default value and element name.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.TangentGuide
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        public override string Title { get { return Resources.Tangent; } }
        public override System.Type ToolType { get { return typeof(Tool); } }
        public override string Category { get { return Resources.Guides; } }

        public double Offset
        {
            get { return _offset; }
            set { Set(() => Offset, ref _offset, value); }
        }

        public bool OffsetUpdate
        {
            get { return _offsetUpdate; }
            set { Set(() => OffsetUpdate, ref _offsetUpdate, value); }
        }

        private double _offset = OffsetDefault;
        private bool _offsetUpdate = OffsetUpdateDefault;

        public static readonly double OffsetDefault = 0.0;

        /// <summary>
        /// Static initializers run in text order, so OffsetDefault must stay above this field;
        /// otherwise the element would capture the type's default instead. fieldName names the
        /// private backing field, not the property.
        /// </summary>
        public static readonly AtomicElement<double> OffsetElement =
            new AtomicElement<double>(fieldName: nameof(_offset),
                defaultValue: OffsetDefault,
                versions: new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Offset, 
                    AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// When this is true, the tool's current offset is saved on cleanup. It must stay above
        /// OffsetUpdateElement, for the same initializer-order reason.
        /// </summary>
        public static readonly bool OffsetUpdateDefault = true;

        public static readonly AtomicElement<bool> OffsetUpdateElement =
            new AtomicElement<bool>(fieldName: nameof(_offsetUpdate),
                defaultValue: OffsetUpdateDefault,
                versions: new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.OffsetUpdate,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
    }
}
