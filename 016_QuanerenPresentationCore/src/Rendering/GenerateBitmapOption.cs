/*
 * Two bitmap generation choices: background alone, or background and foreground.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum GenerateBitmapOption
    {
        BackgroundOnly,
        BackgroundAndForeground
    }
}
