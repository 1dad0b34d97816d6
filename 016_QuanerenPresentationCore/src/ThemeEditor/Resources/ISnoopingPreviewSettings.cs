namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    /// <summary>
    /// The theme editor's snooping preview settings, as a snooped property item reads them.
    /// </summary>
    public interface ISnoopingPreviewSettings
    {
        bool IsSnoopingPreviewEnabled { get; }

        bool IsSnoopingPreviewTimerEnabled { get; }

        double SnoopingPreviewBrightnessValue { get; }
    }
}
