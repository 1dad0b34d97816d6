/*
 * Error screen whose prompt is CalibrationErrorNoLocationMarkersFound; it shows the image at
 * MissingMarkersImagePath. Both Forward and Back lead to MatPositioningScreen, so the user can fix
 * the mat and take a new picture.
 */
using Quaneren.Common.UI.Progress;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Common.UI;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class MissingMarkersScreen : CalibrationScreenBase
    {
        private object _view;
        public MissingMarkersScreen(CalibrationDataSource dataSource) : base(dataSource)
        {
        }

        public override object View
        {
            get
            {
                return _view ?? (_view = new ImageOnlyView { DataContext = this });
            }
        }

        public override string Prompt
        {
            get { return Common.UI.Properties.Resources.CalibrationErrorNoLocationMarkersFound; }
        }

        public override bool NavigateForwardEnabled
        {
            get
            {
                return true;
            }
        }

        public override bool CanNavigateBack { get { return true; } }

        protected override void Forward()
        {
            NavigateToScreenOfType(typeof(MatPositioningScreen));
        }

        protected override void Back()
        {
            // Back does exactly what Forward does.
            Forward();
        }

        public ImageSource ImageSource
        {
            get
            {
                // Reloaded on each read without the image cache, so a file rewritten at the same
                // path shows its new content.
                return DataSource.CalibrationSettings.MissingMarkersImagePath
                    .LoadAsImage(BitmapCreateOptions.IgnoreImageCache).Image;
            }
        }
    }
}
