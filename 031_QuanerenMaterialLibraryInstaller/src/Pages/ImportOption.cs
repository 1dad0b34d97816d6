/*
 * Choice on the import page that selects ProcessingPage's action.
 */
namespace Quaneren.MaterialLibrary.Installer.Pages
{
    public enum ImportOption
    {
        Import,
        Replace,
        Skip
    }
}
