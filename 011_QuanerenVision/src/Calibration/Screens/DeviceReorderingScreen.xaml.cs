/*
 * Lets the user put several vision devices into their physical order before calibration. On
 * construction it reads each device's stored index and the stacking flag behind a progress dialog.
 * It then sorts the devices by that index and takes a preview picture of each into a temporary
 * file. Forward stores the chosen order in the data source, renumbers the devices and removes the
 * temporary pictures. The stacking flag selects the layout and the drag axis of the reordering
 * view.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.DragDropFramework;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class DeviceReorderingScreen : CalibrationScreenBase
    {
        public DeviceReorderingScreen(CalibrationDataSource dataSource)
            : base(dataSource)
        {
            var window = ProgressDialog.Create(WizardWindow, Resources.LoadingCalibrationSettings);
            window.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = window.ProgressDialog.CancellationToken.Token;
            var task = Task.Factory.StartNew(() =>
            {
                foreach (var device in DataSource.Devices)
                    device.Index = device.Device.QueryIntFromDevice("index", 0, cancelToken);
                if (DataSource.Devices.Any())
                    _devicesStackedVertically = DataSource.Devices[0].Device.QueryBoolFromDevice("is-stacked-vertically", false, cancelToken);
            }, cancelToken);
            window.ShowDialog(task);
            // Ordering by the queried index restores the earlier arrangement. For example, devices
            // A, B and C with indices 2, 0 and 1 are listed as B, C, A.
            Devices = new ObservableCollection<CalibratingDevice>(DataSource.Devices.OrderBy(d => d.Index));

            foreach (var device in Devices)
            {
                var imagePath = GetTemporaryDeviceImagePath(device);
                // A device whose picture fails gets no preview image but stays in the list.
                if (VisionSystemUtility.TryTakePicture(WizardWindow, device.Device, imagePath, PictureType.NormalPicture))
                    device.DeviceReorderingImageSource = ImageExtensions.LoadAsImage(imagePath).Image;
            }
        }

        private object? _view;

        public override object View => _view ??= new DeviceReorderingView
        {
            DataContext = this
        };

        public override string Prompt => Resources.CalibrationReorderDevices;

        public override bool NavigateForwardEnabled => true;

        public override bool CanNavigateBack => true;

        protected override void Back()
        {
            NavigateToScreenOfType(typeof(MultiDeviceSelectionScreen));
        }

        protected override void Forward()
        {
            // SetDevices resets the data source's cursor, so calibration starts at the first
            // device in the new order.
            DataSource.SetDevices(Devices);
            DataSource.DevicesStackedVertically = _devicesStackedVertically;
            for (var i = 0; i < DataSource.Devices.Count; i++)
            {
                // Indices are renumbered 0..n-1 from the final order, which removes any gaps or
                // duplicates in the queried values.
                DataSource.Devices[i].Index = i;
                if (!KeepCalibrationImages)
                    FileUtilities.DeleteFile(GetTemporaryDeviceImagePath(DataSource.Devices[i]));
            }
            NavigateToScreen(new MatPositioningScreen(DataSource));
        }

        public ObservableCollection<CalibratingDevice> Devices { get; }

        private bool _devicesStackedVertically;

        public bool DevicesStackedVertically
        {
            get => _devicesStackedVertically;
            set
            {
                // The three layout properties derive from this flag, so each one is raised when
                // the flag changes.
                Set(() => DevicesStackedVertically, ref _devicesStackedVertically, value);
                RaisePropertyChanged(() => DeviceReorderingDirection);
                RaisePropertyChanged(() => DeviceReorderingOrientation);
                RaisePropertyChanged(() => DeviceReorderingDragAxis);
            }
        }

        // ReSharper disable UnusedMember.Global
        public ReorderingDirection DeviceReorderingDirection => DevicesStackedVertically ? ReorderingDirection.Vertical : ReorderingDirection.Horizontal;

        public Orientation DeviceReorderingOrientation => DevicesStackedVertically ? Orientation.Vertical : Orientation.Horizontal;

        public DragAxis DeviceReorderingDragAxis => DevicesStackedVertically ? DragAxis.AllowY : DragAxis.AllowX;
        // ReSharper restore UnusedMember.Global

        private string GetTemporaryDeviceImagePath(CalibratingDevice device)
        {
            // One temporary file per device IP address, placed in the calibration folder so that
            // Forward can find and delete it.
            return Path.Combine(DataSource.CalibrationSettings.CalibrationFileFolder, $"temp-{device.Device.IpAddressStr}.jpg");
        }
    }
}
