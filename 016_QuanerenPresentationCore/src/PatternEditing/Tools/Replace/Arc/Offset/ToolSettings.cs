/*
 * Holds the Arc Offset tool's persisted options: an Offset distance that defaults to 1 and an
 * OffsetUpdate flag that defaults to true. Each option pairs a private backing field with a static
 * AtomicElement descriptor. The descriptor names the field, gives its default and maps format
 * version 1 to an XML name with a reader and a builder. Both properties write through Set, which
 * the base class supplies.
 */
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        public static readonly double OffsetDefault = 1;
        [SuppressMessage(
            "ReSharper", "InconsistentNaming")]
        public static readonly AtomicElement<double> OffsetElement = new AtomicElement<double>("_offset", OffsetDefault, new[]
        {
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Offset, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>), 
        });

        public static readonly bool OffsetUpdateDefault = true;
        [SuppressMessage(
            "ReSharper", "InconsistentNaming")]
        public static readonly AtomicElement<bool> OffsetUpdateElement = new AtomicElement<bool>("_offsetUpdate", OffsetUpdateDefault, new[]
        {
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.OffsetUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>), 
        });
        private double _offset = OffsetDefault;
        private bool _offsetUpdate = OffsetUpdateDefault;

        public override string Title => Resources.ArcOffsetLabel;
        public override Type ToolType => typeof(Tool);
        public override string Category => Resources.ReplaceLabel;

        public double Offset
        {
            get => _offset;
            set => Set(() => Offset, ref _offset, value);
        }

        public bool OffsetUpdate
        {
            get => _offsetUpdate;
            set => Set(() => OffsetUpdate, ref _offsetUpdate, value);
        }
    }
}
