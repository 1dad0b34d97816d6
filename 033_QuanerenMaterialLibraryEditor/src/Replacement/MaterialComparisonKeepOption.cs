namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    /// <summary>
    /// Which of the two compared materials is kept.
    /// </summary>
    public enum MaterialComparisonKeepOption
    {
        None,
        KeepLibraryMaterial,
        KeepWorkspaceMaterial
    }
}
