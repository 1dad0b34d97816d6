using System.Windows.Controls;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    /// <summary>
    /// The list of devices found by the <see cref="Detection"/> screen.
    /// </summary>
    public partial class DetectionView : UserControl
    {
        public DetectionView()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                var detection = DataContext as Detection;
                DeviceList.SelectionMode = detection != null && detection.CanMultiSelect ? SelectionMode.Extended : SelectionMode.Single;
            };
        }

        /// <summary>
        /// Copies the list's selection into the screen's SelectedDevices (a ListView's SelectedItems
        /// can't be bound).
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is Detection detection))
            {
                return;
            }

            foreach (DetectedDeviceContext device in e.RemovedItems)
            {
                detection.SelectedDevices.Remove(device);
            }

            foreach (DetectedDeviceContext device in e.AddedItems)
            {
                detection.SelectedDevices.Add(device);
            }
        }
    }
}
