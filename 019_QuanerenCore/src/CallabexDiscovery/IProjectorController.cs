/*
 * Adds projector control to a discovered UDP device: power and display state, solid color, splash
 * or black output, and image upload. CreateProjectorImageInfo takes the table length and width and
 * a maximum tool X offset, and IsImageInfoConfigured and ProjectorImageInfo expose image settings.
 * UploadImage takes the pixel bounds minRemainingXPx and maxCompletedXPx along with the path,
 * while UploadSingleImage takes only the path. Power and display state both use the
 * ProjectorStateType enum nested in ProjectorController.
 */
using System;
using System.Threading;
using System.Windows.Media;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Machines;

namespace Quaneren.Core.CallabexDiscovery
{
    public interface IProjectorController : ICallabexUdpDevice
    {
        string SerialNumber { get; }

        bool IsImageInfoConfigured { get; }

        ProjectorImageInfo ProjectorImageInfo { get; }

        Uri UploadImageUri { get; }

        bool IsCommandSupported(uint callabexCommand, CancellationToken? cancellationToken = null);

        ProjectorController.ProjectorStateType QueryPowerState(CancellationToken? cancellationToken = null);

        bool SetPowerState(ProjectorController.ProjectorStateType projectorState, CancellationToken? cancellationToken = null);

        bool SetDisplayState(ProjectorController.ProjectorStateType projectorState, CancellationToken? cancellationToken = null);

        bool SetProjectorImageToColor(Color color, CancellationToken? cancellationToken = null);

        bool SetProjectorImageToSplash(CancellationToken? cancellationToken = null);

        bool SetProjectorImageToBlack(CancellationToken? cancellationToken = null);

        bool CreateProjectorImageInfo(float tableLength, float tableWidth, float maxToolOffsetX, CancellationToken? cancellationToken = null);

        bool UploadImage(string imagePath, int minRemainingXPx, int maxCompletedXPx, CancellationToken? cancellationToken = null);
        bool UploadSingleImage(string imagePath, CancellationToken? cancellationToken = null);

        void ResetPlottingPosition();
    }
}
