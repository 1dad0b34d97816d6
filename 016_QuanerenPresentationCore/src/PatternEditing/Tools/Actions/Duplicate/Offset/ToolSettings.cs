/*
 * Persisted settings for the offset duplicate tool: the last offset used and whether the tool
 * saves its offset on cleanup. Each value has a property that raises change notification and a
 * static AtomicElement giving its stored name, default and version-1 reader and builder. Tool
 * reads Offset when it is constructed. Its Cleanup writes Offset back only when OffsetUpdate is
 * true.
 */
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Offset
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        /// <summary>
        /// Used both for the element default and for the field initializer; Tool's own starting
        /// value of 1 applies only when no settings object exists.
        /// </summary>
        public static readonly double OffsetDefault = 0.5;
        public static readonly AtomicElement<double> OffsetElement = new AtomicElement<double>("_offset", OffsetDefault, new[]
        {
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Offset, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>)
        });

        /// <summary>
        /// Because this defaults to true, the tool remembers its last offset unless the user turns
        /// this off.
        /// </summary>
        public static readonly bool OffsetUpdateDefault = true;
        public static readonly AtomicElement<bool> OffsetUpdateElement = new AtomicElement<bool>("_offsetUpdate", OffsetUpdateDefault, new[]
        {
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.OffsetUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
        });

        public override string Title
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.DuplicateOffsetLabel; }
        }

        public override System.Type ToolType
        {
            get { return typeof(Tool); }
        }

        public override string Category
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.Actions; }
        }

        /// <summary>
        /// Starts at the same default the element uses, so a fresh instance matches what is read
        /// when the value is absent.
        /// </summary>
        private double _offset = OffsetDefault;
        public double Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                Set(() => Offset, ref _offset, value);
            }
        }

        /// <summary>
        /// Starts at the same default as OffsetUpdateElement.
        /// </summary>
        private bool _offsetUpdate = OffsetUpdateDefault;
        public bool OffsetUpdate
        {
            get
            {
                return _offsetUpdate;
            }
            set
            {
                Set(() => OffsetUpdate, ref _offsetUpdate, value);
            }
        }
    }
}
