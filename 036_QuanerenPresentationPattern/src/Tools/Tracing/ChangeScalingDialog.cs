/*
 * View model and launcher for the modal dialog that asks for a new scale distance. ShowDialog
 * opens the window over a fresh view model and returns the distance only when the dialog is
 * accepted; otherwise it returns null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Tools.Tracing;

namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
    public class ChangeScalingDialog : ObservableObject
    {
        public ChangeScalingDialog(IPresentationSettingsSource settingsSource, double scaleDistance)
        {
            SettingsSource = settingsSource ?? throw new ArgumentNullException(nameof(settingsSource));
            // The starting value is stored directly and skips the range applied in the Distance
            // setter.
            _distance = scaleDistance;
        }

        public IPresentationSettingsSource SettingsSource { get; }

        private double _distance;
        public double Distance
        {
            get => _distance;
            // Typed values are passed through MinMax with the editor's minimum and maximum scale
            // distance before being stored.
            set => Set(() => Distance, ref _distance, value.MinMax(BackgroundPhotoEditor.MinimumScaleDistance, BackgroundPhotoEditor.MaximumScaleDistance));
        }

        public static readonly object DisableNextOnInvalidTextKey = new object();

        public static double? ShowDialog(IPresentationSettingsSource settingsSource, double scaleDistance)
        {
            ChangeScalingDialog viewModel = new ChangeScalingDialog(settingsSource, scaleDistance);
            ChangeScalingWindow view = new ChangeScalingWindow { DataContext = viewModel };
            bool? dialogResult = view.ShowDialog();
            if (dialogResult ?? false)
            {
                return viewModel.Distance;
            }
            return null;
        }
    }
}
