using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI.CallabexDiscovery;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Properties;
using Quaneren.CadShotVision.Settings;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using Quaneren.Vision;

namespace Quaneren.CadShotVision.IO
{
  // ReSharper disable once InconsistentNaming  (this is what Callabex is spelled)
  internal static class CallabexDiscoveryUtilities
  {
    private static readonly object PictureLock = new object();
    
    /// <summary>
    /// Discovered devices are checked first; an empty string means no device is known.
    /// </summary>
    public static string GetVisionSystemIpAddressAsStr()
    {
      ICallabexUdpDevice device;
      if (CallabexDiscoveryManager.HasDiscoveredDevice(ApplicationContainer.ApplicationDataPath, out device) ||
          CallabexDiscoveryManager.HasUndiscoveredDevice(ApplicationContainer.ApplicationDataPath, out device))
      {
        return device.IpAddressStr;
      }

      return string.Empty;
    }

    public static IVisionSystemDevice GetDiscoveredVisionSystem(Window ownerWindow)
    {
      return CallabexDiscoveryUiUtilities.GetDiscoveredDevice(ownerWindow, 
        CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision, ApplicationContainer.ApplicationDataPath) as IVisionSystemDevice;
    }
    
    /// <summary>
    /// Takes a normal picture with the discovered vision system into fileName, undistorted with the
    /// calibration files; false (after the messages the picture code shows) when no vision system is
    /// known or the picture fails.
    /// </summary>
    public static bool CaptureUndistortedImage(Window ownerWindow, string fileName, out IVisionSystemDevice device)
    {
      device = GetDiscoveredVisionSystem(ownerWindow);
      return device != null && CaptureUndistortedImage(ownerWindow, fileName, device, PictureType.NormalPicture);
    }

    /// <summary>
    /// One picture at a time; the projector shows its fill colour during the picture when the
    /// settings ask for it and the device has a projector.
    /// </summary>
    public static bool CaptureUndistortedImage(Window ownerWindow, string fileName, IVisionSystemDevice device, PictureType pictureType)
    {
      lock (PictureLock)
      {
        System.Windows.Media.Color? projectorColor = null;
        if (Settings.Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture && device.HasProjector())
          projectorColor = Settings.Settings.Default.ProjectorSettings.FillColor;

        return VisionSystemUtility.TryTakeUndistortedPicture(ownerWindow, device, fileName, VisionSystemConstants.CalibrationFolder,
          VisionSystemUtility.Default.CorrectDistortedImage, pictureType, projectorColor);
      }
    }

    public static IVisionSystemDevice PromptForVisionSystem(Window ownerWindow)
    {
      var visionSystemDevice = CallabexDiscoveryUiUtilities.PromptForDevice(ownerWindow,
          CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision, ApplicationContainer.ApplicationDataPath) as IVisionSystemDevice;
      if (visionSystemDevice == null)
      {
        return null;
      }

      // Calibration files are backed up only after a device was chosen, so a cancelled prompt
      // leaves them untouched.
      VisionCalibrationManager.BackupCalibrationFiles(VisionSystemConstants.CalibrationFolder);

      // check our logic to see if they are using the light and in the operating mode to determine when to use the projector
      if (Settings.Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture &&
          visionSystemDevice.HasProjector() &&
          !ProjectorManager.IsPoweredOn(visionSystemDevice.IpAddressStr))
      {
        var projectorController = CallabexProjectorsUtilities.StartupSavedProjector(ownerWindow, ApplicationContainer.ApplicationDataPath, true);
        // When the saved discovery info differs, the projector controller is saved and returned in
        // place of the prompted device; the cast gives null if it is not a vision system.
        if (CallabexDiscoveryInfo.DevicesNeedsSaving(visionSystemDevice,projectorController))
        {
          CallabexDiscoveryManager.SetAndSaveDiscoveredDevice(projectorController, ApplicationContainer.ApplicationDataPath);
          visionSystemDevice = projectorController as IVisionSystemDevice;
        }
      }

      return visionSystemDevice;
    }

    public static void StartupVisionSystem(Window ownerWindow)
    {
      VisionCalibrationManager.BackupCalibrationFiles(VisionSystemConstants.CalibrationFolder);

      // see if the port is accessible to the software
      try
      {
        CallabexDiscoveryHelpers.CreateUdpClient().Close();
      }
      catch
      {
        UniformMessageBox.ShowError(string.Format(Quaneren.Core.Properties.Resources.UnableToOpenCallabexUdpPort, 9460), MessageBoxButton.OK);
        
        return;
      }
      
      // Projector start-up runs on a background task at below-normal priority; finally restores
      // normal priority, since the pool thread is reused.
      Task.Run(
        () =>
          {
            try
            {
              Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
              
              // check our logic to see if they are using the light and in the operating mode to determine when to use the projector
              ICallabexUdpDevice visionSystemDevice;
              if (Settings.Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture &&
                  CallabexDiscoveryManager.HasUndiscoveredDevice(ApplicationContainer.ApplicationDataPath, out visionSystemDevice) &&
                  visionSystemDevice.HasProjector())
              {
                ActivateProjectorTask(ApplicationContainer.ApplicationDataPath, visionSystemDevice.IpAddressStr);
              }
            }
            finally
            {
              Thread.CurrentThread.Priority = ThreadPriority.Normal;
            }
          });
    }

    private static void ActivateProjectorTask(string appDataDir, string newProjectorIp)
    {
      // Skips an empty address or a projector already active, so repeated start-ups do not
      // activate it twice.
      if (string.IsNullOrEmpty(newProjectorIp) || ProjectorManager.IsActive(newProjectorIp))
      {
        return;
      }

      var projectorController = ProjectorController.DiscoverProjector(appDataDir, newProjectorIp);
      ProjectorManager.ActivateProjector(projectorController);
    }

    public static void ShutdownVisionSystem()
    {
      ProjectorManager.ShutDownAllProjectors();
    }
  }
}
