/*
 * Holds four import settings for conversion: a text height, whether punches import as notches, a
 * maximum notch depth, and whether the options dialog is shown. Each setting has a public static
 * default, a backing field that starts at that default, a property whose setter goes through the
 * base class Set, and a static element that describes its version-1 XML mapping. A shared static
 * key object is also exposed.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.Cmd
{
    [Obfuscation(Exclude = true)]
    public class CmdImportOptions : SettingsBase, ISettingsSource
    {
        #region Stored attribute definitions

        /// <summary>
        /// Default text height, used both as the field's starting value and as the default passed
        /// to its element descriptor.
        /// </summary>
        public static readonly double Version3TextHeightDefault = 1.0;

        private double _version3TextHeight = Version3TextHeightDefault;
        public double Version3TextHeight
        {
            get { return _version3TextHeight; }
            // Assignment goes through the base Set, with a lambda naming this property, instead of
            // writing the field directly.
            set { Set(() => Version3TextHeight, ref _version3TextHeight, value); }
        }
        /// <summary>
        /// Describes the stored form: the backing field's name as a string, the default, and a
        /// version-1 entry mapping to an XML name that is read as a double and built as is.
        /// </summary>
        public static readonly AtomicElement<double> Version3TextHeightElement = new AtomicElement<double>("_version3TextHeight", Version3TextHeightDefault, new AtomicVersion<double>(1, CmdOptionsXmlConstants.V0001.Version3TextHeight, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));


        public static readonly bool ImportPunchAsNotchDefault = true;
        private bool _importPunchAsNotch = ImportPunchAsNotchDefault;
        public bool ImportPunchAsNotch
        {
            get { return _importPunchAsNotch; }
            set { Set(() => ImportPunchAsNotch, ref _importPunchAsNotch, value); }
        }
        /// <summary>
        /// Follows the same pattern as the text height element, but the value is read as a boolean.
        /// </summary>
        public static readonly AtomicElement<bool> ImportPunchAsNotchElement = new AtomicElement<bool>("_importPunchAsNotch", ImportPunchAsNotchDefault, new AtomicVersion<bool>(1, CmdOptionsXmlConstants.V0001.ImportPunchAsNotch, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));


        /// <summary>
        /// Default of 0.25, used for both the field and its element descriptor.
        /// </summary>
        public static readonly double MaximumNotchDepthDefault = 0.25;
        private double _maximumNotchDepth = MaximumNotchDepthDefault;
        public double MaximumNotchDepth
        {
            get { return _maximumNotchDepth; }
            set { Set(() => MaximumNotchDepth, ref _maximumNotchDepth, value); }
        }
        public static readonly AtomicElement<double> MaximumNotchDepthElement = new AtomicElement<double>("_maximumNotchDepth", MaximumNotchDepthDefault, new AtomicVersion<double>(1, CmdOptionsXmlConstants.V0001.MaximumNotchDepth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));


        public static readonly bool ShowImportOptionsDialogDefault = true;
        private bool _showImportOptionsDialog = ShowImportOptionsDialogDefault;
        public bool ShowImportOptionsDialog
        {
            get { return _showImportOptionsDialog; }
            set { Set(() => ShowImportOptionsDialog, ref _showImportOptionsDialog, value); }
        }
        public static readonly AtomicElement<bool> ShowImportOptionsDialogElement = new AtomicElement<bool>("_showImportOptionsDialog", ShowImportOptionsDialogDefault, new AtomicVersion<bool>(1, CmdOptionsXmlConstants.V0001.ShowImportOptionsDialog, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        #endregion

        /// <summary>
        /// Every setting starts at its static default through the field initializers above.
        /// </summary>
        public CmdImportOptions()
        {
        }

        /// <summary>
        /// A single object created once and kept for the life of the type; it carries no data, so
        /// only its reference identity can distinguish it.
        /// </summary>
        public static object CmdImportOptionsDisableKey { get; } = new object();
    }
}
