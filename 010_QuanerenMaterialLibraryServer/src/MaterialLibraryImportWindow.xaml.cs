namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Progress view of a ProcessNotificationDialogBase, which must be set as the DataContext; it
    /// closes when the dialog requests it.
    /// </summary>
    public partial class MaterialLibraryImportWindow
    {
        public MaterialLibraryImportWindow()
        {
            InitializeComponent();
        }
    }
}
