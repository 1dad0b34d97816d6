/*
 * Holds the two PDF import settings, whether paths are grouped and whether the import options
 * dialog is shown, with defaults false and true. Each property pairs with a static AtomicElement
 * that records the backing field's name, the default, and a version-1 entry with its XML name,
 * boolean reader and as-is builder.
 */
using System.Windows;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.Pdf
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class PdfImportOptions : SettingsBase, ISettingsSource
    {
        #region Private Fields

        /// <summary>
        /// These initializers read the statics, which the static constructor has already set before
        /// any instance exists.
        /// </summary>
        private bool _groupPdfPaths = GroupPdfPathsDefault;
        private bool _showImportOptionsDialog = ShowImportOptionsDialogDefault;

        #endregion

        #region Public Properties

        public bool GroupPdfPaths
        {
            get => _groupPdfPaths;
            set => Set(() => GroupPdfPaths, ref _groupPdfPaths, value);
        }

        public bool ShowImportOptionsDialog
        {
            get => _showImportOptionsDialog;
            set => Set(() => ShowImportOptionsDialog, ref _showImportOptionsDialog, value);
        }

        #endregion

        #region Statics

        public static readonly bool GroupPdfPathsDefault;
        public static readonly AtomicElement<bool> GroupPdfPathsElement;

        public static readonly bool ShowImportOptionsDialogDefault;
        public static readonly AtomicElement<bool> ShowImportOptionsDialogElement;
        #endregion

        #region Static Constructor

        static PdfImportOptions()
        {
            GroupPdfPathsDefault = false;
            // Each default must be assigned before its element is built, since the element takes
            // that value. If swapped, ShowImportOptionsDialogElement would get false instead of
            // true. The nameof string ties each element to its backing field's name, so renaming
            // the field changes that name.
            GroupPdfPathsElement = new AtomicElement<bool>(
                nameof(_groupPdfPaths),
                GroupPdfPathsDefault, 
                new AtomicVersion<bool>(
                    1,
                    PdfOptionsXmlConstants.V0001.GroupPdfPaths,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                );

            ShowImportOptionsDialogDefault = true;
            ShowImportOptionsDialogElement = new AtomicElement<bool>(
                nameof(_showImportOptionsDialog),
                ShowImportOptionsDialogDefault,
                new AtomicVersion<bool>(
                    1,
                    PdfOptionsXmlConstants.V0001.ShowImportOptionsDialog,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );
        }

        #endregion
    }
}
