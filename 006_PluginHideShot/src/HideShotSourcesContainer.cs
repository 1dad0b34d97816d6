using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Plotting;
using Quaneren.Vision;
using Quaneren.Vision.Projection;
using Quaneren.Vision.Settings;
using Quaneren.Vision.Transforms;
using Plugin.HideShot.Settings;

namespace Plugin.HideShot
{
    /// <summary>
    /// What the host hands the hide perimeter dialog: the camera (null when the photo came from
    /// HideShot's Temp folder instead), the projector and vision settings used to retake the
    /// photo, the image processor that finds the hide's outline, HideShot's own settings, the
    /// transform from photo pixels to table positions and the project's tools.
    /// </summary>
    public sealed class HideShotSourcesContainer
    {
        public HideShotSourcesContainer(IVisionSystemDevice device,
                                        ProjectorSettings projectorSettings,
                                        VisionSystemUtility visionSystemUtility,
                                        VisionSystemSettings visionSystemSettings,
                                        IHideShotSettings hideShotSettings,
                                        PerimeterElementsTransformProvider transformProvider,
                                        ToolMap toolMap)
        {
            Device = device;
            ProjectorSettings = projectorSettings;
            VisionSystemUtility = visionSystemUtility;
            VisionSystemSettings = visionSystemSettings;
            HideShotSettings = hideShotSettings;
            TransformProvider = transformProvider;
            ToolMap = toolMap;
        }

        public IVisionSystemDevice Device { get; }

        public ProjectorSettings ProjectorSettings { get; }

        public VisionSystemUtility VisionSystemUtility { get; }

        public VisionSystemSettings VisionSystemSettings { get; }

        public IHideShotSettings HideShotSettings { get; }

        public PerimeterElementsTransformProvider TransformProvider { get; }

        public ToolMap ToolMap { get; }
    }
}
