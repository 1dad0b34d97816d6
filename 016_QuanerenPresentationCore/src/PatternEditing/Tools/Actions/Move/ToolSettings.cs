/*
 * Holds the Move tool's saved settings: the X and Y offsets, and whether closing the tool writes
 * its current offsets back. The setters raise change notifications through Set. For each property,
 * a static AtomicElement pairs the backing field name with its default and with how version 1
 * reads and writes it in XML, so the fields and deserialization share one set of defaults.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Move
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region Private Data Members

        /// <summary>
        /// These fields start from the same static defaults that the AtomicElements below use.
        /// </summary>
        private double _offsetX = OffsetXDefault;
        private double _offsetY = OffsetYDefault;
        private bool _offsetUpdate = OffsetUpdateDefault;

        #endregion

        #region Public Properties

        public override string Title => Resources.MoveLabel;

        /// <summary>
        /// ToolType links these settings to the Move Tool class.
        /// </summary>
        public override System.Type ToolType => typeof(Tool);
        public override string Category => Resources.Actions;

        public double OffsetX
        {
            get => _offsetX;
            set => Set(() => OffsetX, ref _offsetX, value);
        }

        public double OffsetY
        {
            get => _offsetY;
            set => Set(() => OffsetY, ref _offsetY, value);
        }

        public bool OffsetUpdate
        {
            get => _offsetUpdate;
            set => Set(() => OffsetUpdate, ref _offsetUpdate, value);
        }

        #endregion

        #region Constructors

        public ToolSettings()
        {
        }

        #endregion

        #region Atomic Elements

        /// <summary>
        /// Each default is declared above its AtomicElement because static initializers run in text
        /// order; moving it below would hand the element 0.
        /// </summary>
        public static readonly double OffsetXDefault = 1.0;

        /// <summary>
        /// Version 1 reads this value with ReadAsDouble under the V0001 OffsetX name and writes it
        /// unchanged.
        /// </summary>
        public static readonly AtomicElement<double> OffsetXElement = new AtomicElement<double>(
            "_offsetX", OffsetXDefault,
            new[]
            {
                new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.OffsetX, AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs<double>)
            });

        public static readonly double OffsetYDefault = 1.0;

        public static readonly AtomicElement<double> OffsetYElement = new AtomicElement<double>(
            "_offsetY", OffsetYDefault,
            new[]
            {
                new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.OffsetY, AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs<double>)
            });

        /// <summary>
        /// With a true default, Cleanup copies the offsets back on close unless this is switched
        /// off.
        /// </summary>
        public static readonly bool OffsetUpdateDefault = true;

        public static readonly AtomicElement<bool> OffsetUpdateElement = new AtomicElement<bool>(
            "_offsetUpdate", OffsetUpdateDefault,
            new[]
            {
                new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.OffsetUpdate, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs<bool>)
            });

        #endregion
    }
}
