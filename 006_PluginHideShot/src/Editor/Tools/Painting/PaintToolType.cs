/*
 * Two modes of a paint tool: applying paint or erasing it.
 */
namespace Plugin.HideShot.Editor.Tools.Painting
{
    public enum PaintToolType
    {
        Paint,
        Erase
    }
}
