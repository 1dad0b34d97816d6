namespace Quaneren.Presentation.Project.Features
{
    /// <summary>
    /// Defines the various plugin categories available.
    /// </summary>
    public enum PluginType
    {
        /// <summary>
        /// Contains all the features that appear by default in the Pattern Editor window.
        /// </summary>
        PatternEditor = 0,

        /// <summary>
        /// Contains all the features that appear by default in the Slicer window.
        /// </summary>
        Slicer,

        /// <summary>
        /// Contains all the features that appear by default in the Revolver window.
        /// </summary>
        Revolver,

        /// <summary>
        /// Contains all the features that appear by default in the Digitizing Editor window.
        /// </summary>
        Digitizing,
    }
}
