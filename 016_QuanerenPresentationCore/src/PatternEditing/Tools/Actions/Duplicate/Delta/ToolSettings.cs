/*
 * Holds the offset tool's stored values, the X and Y offsets and the copy count, along with two
 * flags that decide whether Tool.Cleanup overwrites them. Each value has a public default and an
 * AtomicElement descriptor that ties the backing field's name to its version 1 XML name and its
 * read and write functions. Property setters go through Set, so changes raise notifications for a
 * bound settings view.
 */
using System;
using System.Reflection;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Delta
{
    /// <summary>
    /// This class holds the last-used values for the duplicate tool
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        public override string Title => Resources.DuplicateDeltaLabel;

        /// <summary>
        /// This links the settings entry to the duplicate-by-offset Tool type.
        /// </summary>
        public override Type ToolType => typeof(Tool);

        public override string Category => Resources.Actions;

        //
        // Delta X
        //

        public static readonly double DeltaXDefault = 1.0;
        /// <summary>
        /// The descriptor uses the backing field's name, not the property's, and falls back to
        /// DeltaXDefault. Version 1 reads the value as a double and writes it as is.
        /// </summary>
        public static readonly AtomicElement<double> DeltaXElement = new AtomicElement<double>
        (
            nameof(_deltaX),
            DeltaXDefault,
            // Version 1
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.DeltaX, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        );

        public double DeltaX
        {
            get
            {
                return _deltaX;
            }

            set
            {
                Set(() => DeltaX, ref _deltaX, value);
            }
        }
        private double _deltaX = DeltaXDefault;

        //
        // Delta Y
        //

        public static readonly double DeltaYDefault = 1.0;
        public static readonly AtomicElement<double> DeltaYElement = new AtomicElement<double>
        (
            nameof(_deltaY),
            DeltaYDefault,
            // Version 1
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.DeltaY, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        );

        public double DeltaY
        {
            get
            {
                return _deltaY;
            }

            set
            {
                Set(() => DeltaY, ref _deltaY, value);
            }
        }
        /// <summary>
        /// The literal 1.0 is equal to DeltaYDefault.
        /// </summary>
        private double _deltaY = 1.0;


        //
        // DeltaUpdate
        //

        public static readonly bool DeltaUpdateDefault = true;
        public static readonly AtomicElement<bool> DeltaUpdateElement = new AtomicElement<bool>
        (
            nameof(_deltaUpdate),
            DeltaUpdateDefault,
            // Version 1
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.DeltaUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
            );

        /// <summary>
        /// When this is false, Tool.Cleanup leaves DeltaX and DeltaY unchanged, so the tool keeps
        /// opening with the stored offsets.
        /// </summary>
        public bool DeltaUpdate
        {
            get
            {
                return _deltaUpdate;
            }

            set
            {
                Set(() => DeltaUpdate, ref _deltaUpdate, value);
            }
        }
        private bool _deltaUpdate = DeltaUpdateDefault;

        //
        // Copy Count
        //

        public static readonly int CopyCountDefault = 1;
        public static readonly AtomicElement<int> CopyCountElement = new AtomicElement<int>
        (
            nameof(_copyCount),
            CopyCountDefault,
            // Version 1
            new AtomicVersion<int>(1, ToolSettingsXmlConstants.V0001.CopyCount, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs)
        );

        /// <summary>
        /// The setter does not check the range, so a stored value below 1 goes straight into the
        /// tool's field through the constructor.
        /// </summary>
        public int CopyCount
        {
            get
            {
                return _copyCount;
            }

            set
            {
                Set(() => CopyCount, ref _copyCount, value);
            }
        }
        private int _copyCount = CopyCountDefault;

        //
        // CopyCountUpdate
        //

        public static readonly bool CopyCountUpdateDefault = true;
        public static readonly AtomicElement<bool> CopyCountUpdateElement = new AtomicElement<bool>
        (
            nameof(_copyCountUpdate),
            CopyCountUpdateDefault,
            // Version 1
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.CopyCountUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        /// <summary>
        /// When this is false, Tool.Cleanup leaves CopyCount unchanged.
        /// </summary>
        public bool CopyCountUpdate
        {
            get
            {
                return _copyCountUpdate;
            }

            set
            {
                Set(() => CopyCountUpdate, ref _copyCountUpdate, value);
            }
        }
        private bool _copyCountUpdate = CopyCountUpdateDefault;
    }
}
