/*
 * A paint tool that keeps all the base stroke behaviour but always paints in a fixed
 * half-transparent dark gray (alpha 128), ignoring the selected paint color.
 */
using System.Windows.Media;
using Plugin.HideShot.Settings;
using Plugin.HideShot.Editor.Tools.Painting;

namespace Plugin.HideShot.Editor.Tools
{
    public sealed class EraseZonesTool : PaintTool
    {
        public EraseZonesTool(IHidePerimeterEditor editor, IHideShotSettings settings) : base(editor, settings)
        {
        }

        protected override Color SelectedPaintColor => Color.FromArgb(128, 64, 64, 64);
    }
}
