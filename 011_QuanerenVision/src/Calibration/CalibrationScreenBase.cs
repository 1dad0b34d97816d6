/*
 * Base for every calibration wizard screen. It ties each screen to the shared
 * CalibrationDataSource, defines the numeric result codes that a calibration run reports, and
 * fixes common wizard behaviour. Cancelling removes the current device's calibration images, then
 * either closes the hosting modal dialog with a false result or steps back in the wizard. Finish
 * closes the dialog the same way, or falls back to the wizard's own finish.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Common.UI.Properties;
using Quaneren.Core.IO;
using Quaneren.Vision.Calibration.Screens;

namespace Quaneren.Vision.Calibration
{
    public abstract class CalibrationScreenBase : Screen, ICalibrationScreen
    {
        #region Error Constants

        /// <summary>
        /// Zero means success. The negative values from here down are failure codes, which
        /// CalibratingScreen maps to messages or to recovery screens.
        /// </summary>
        public const int CadShotEngineSuccess = 0;
        protected const int CadShotEngineReadError = -1;
        protected const int CadShotEngineNoCirclesError = -2;
        protected const int CadShotEngineCalculationError = -3;
        protected const int CadShotEngineWriteError = -4;
        protected const int CadShotEngineNegativeCirclesPerRowOrColumn = -5;
        protected const int CadShotEngineNoLocationMarkersFound = -6;
        public const int CadShotEngineErrorUpdatingInfo = -7;

        // self-generated error codes
        protected const int CadShotEngineError = -101;
        protected const int CadShotEngineCancelled = -102;

        #endregion

        protected CalibrationScreenBase(CalibrationDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public CalibrationDataSource DataSource { get; }

        public CalibrationScreenBase SettingsSource => this;

        public string LengthUnitsLabel => DataSource.CalibrationSettings.TableLengthUnitsLabel;

        public string LengthUnitsToolTip => DataSource.CalibrationSettings.TableLengthUnitsToolTip;

        public abstract string Prompt { get; }

        public virtual bool ShowPromptIcon => false;

        public virtual ImageSource? PromptIcon => default;

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public sealed override string Header => Resources.Calibrate;

        /// <summary>
        /// Forward navigation is offered exactly when finishing is not, so a subclass that
        /// overrides CanFinish to true hides the forward step.
        /// </summary>
        public sealed override bool CanNavigateForward => !CanFinish;

        public override bool CanFinish => false;

        public override bool CanCancel => true;

        /// <summary>
        /// The setter discards its value, so Back stays enabled whatever the wizard assigns.
        /// </summary>
        public override bool BackEnabled { get => true; set { } }

        protected override void Cancel()
        {
            // Images are removed only while a device is current, and the marker confirmation image
            // only when the settings report location markers.
            if (!KeepCalibrationImages && DataSource.CurrentDevice is { })
            {
                FileUtilities.DeleteFile(DataSource.CalibrationSettings.CalibrationImagePath);
                if (DataSource.CalibrationSettings.HasLocationMarkers)
                    FileUtilities.DeleteFile(DataSource.CalibrationSettings.MarkerConfirmationImagePath);
            }
            if (DataSource.InModalDialog)
                OnCloseRequested(false);
            else
                Back();
        }

        protected override void Finish()
        {
            if (DataSource.InModalDialog)
                OnCloseRequested(false);
            else
                base.Finish();
        }

        protected void GoToPreviousPage()
        {
            Back();
        }

        /// <summary>
        /// This is false here, so every screen deletes its temporary and captured images.
        /// </summary>
        protected bool KeepCalibrationImages => false;
    }
}
