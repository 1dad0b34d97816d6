/*
 * Bundles the settings, zoom factor and tool map that RevolverDialog.Show receives. It exposes
 * them as get-only properties assigned once in the constructor.
 */
using System.Windows;
using Quaneren.Core.Plotting;
using Plugin.Revolver.Settings;

namespace Plugin.Revolver
{
    public class RevolverDataContainer
    {
        public RevolverDataContainer(RevolverSettings settings, float zoomFactor, ToolMap toolMap)
        {
            Settings = settings;
            ZoomFactor = zoomFactor;
            ToolMap = toolMap;
        }

        public float ZoomFactor { get; }

        public RevolverSettings Settings { get; }

        public ToolMap ToolMap { get; }
    }
}
