/*
 * Serves as both the view model and the entry point for the dialog that resizes the register
 * markers on one pattern. ShowDialog collects the pattern's fiducial entities and returns a
 * not-confirmed result without opening a window when there are none. Otherwise it builds this
 * context, shows the modal window and packs the edited diameter and the layer choice into
 * ModifyRegisterMarkersResults. The constructor seeds the diameter from the first marker and
 * decides whether the layer option and the mixed-size warning are visible. Changing Diameter also
 * refreshes the two derived limit strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.CommandWpf;

using Quaneren.Core;
using Quaneren.Core.Entities;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project.Features
{
    public class ModifyRegisterMarkersDialog : ObservableObject
    {
        public static readonly object DialogValidationKey = new object();
        private double? _diameter;
        /// <summary>
        /// This starts as true, so unless the user clears it, ShowDialog reports ChangeToReference
        /// as true.
        /// </summary>
        private bool _isChangingAllToReference = true;

        public ModifyRegisterMarkersDialog(IPresentationSettingsSource settingsSource, IList<CircleEntity> entities, Layer referenceLayer)
        {
            SettingsSource = settingsSource;
            // The entity list must not be empty, because First throws otherwise; ShowDialog checks
            // this before constructing. The first marker sets the starting diameter, so a radius
            // of 2.5 gives 5.
            var entity = entities.First();
            _diameter = entity.Radius * 2;

            // The layer option is shown only when at least one marker sits on a layer other than
            // the reference layer.
            ChangeToReferenceVisibility = entities.Any(e => !(e.Layer.Equals(referenceLayer))) ? Visibility.Visible : Visibility.Collapsed;

            // Radii within 0.001 of the first marker count as equal. With a first radius of 2.5, a
            // marker of 2.5008 passes, while one of 2.502 turns on the mixed-size warning.
            var min = entity.Radius - 0.001;
            var max = entity.Radius + 0.001;
            var badSizes = entities.Where(e => e.Radius < min || e.Radius > max).Select(e => e.Radius).Distinct().ToList();
            MixedSizesWarningVisibility = badSizes.Any() ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Methods
        public static ModifyRegisterMarkersResults ShowDialog(IPresentationSettingsSource settingsSource, Pattern pattern, Layer referenceLayer)
        {
            var entities = FiducialLayer.GetFiducialEntities(pattern.Entities).ToList();

            if (entities.Count == 0)
            {
                UniformMessageBox.ShowInformation(Properties.Resources.NoRegisterMarkersOnPattern);
                // No window is shown in this case, and the caller gets a false result with a null
                // diameter.
                return new ModifyRegisterMarkersResults(false, null, false);
            }
            var context = new ModifyRegisterMarkersDialog(settingsSource, entities, referenceLayer);

            var window = new ModifyRegisterMarkersWindow {DataContext = context, Owner = Application.Current.MainWindow};
            var dialogResult = window.ShowDialog();
            // A null window result counts as cancel. The diameter and layer choice are returned
            // even on cancel, so callers must check DialogResult before using them.
            return new ModifyRegisterMarkersResults(dialogResult ?? false, context.Diameter, context.IsChangingAllToReference);
        }
        #endregion

        #region Properties
        public IPresentationSettingsSource SettingsSource { get; }

        public double? Diameter
        {
            get { return _diameter; }
            set
            {
                // Set raises the notice for Diameter only. The two extra notices keep the limit
                // strings bound in the window current, since both are computed from _diameter.
                Set(() => Diameter, ref _diameter, value);
                RaisePropertyChanged(() => MinimumDiameter);
                RaisePropertyChanged(() => MaximumDiameter);
            }
        }

        public Visibility ChangeToReferenceVisibility { get; }

        public Visibility MixedSizesWarningVisibility { get; }

        public bool IsChangingAllToReference
        {
            get { return _isChangingAllToReference; }
            set { Set(() => IsChangingAllToReference, ref _isChangingAllToReference, value); }
        }

        public string MinimumDiameter
        {
            // The minimum is 75% of the diameter shown in display units, so a diameter of 4 gives
            // 3. It is empty when there is no diameter.
            get { return _diameter != null ? LengthUnitsConverter.FromNative(_diameter.Value - (_diameter.Value * .25)) : ""; }
        }

        public string MaximumDiameter
        {
            // The maximum adds the configured tolerance percentage, so a diameter of 4 with a
            // tolerance of 50 gives 6. It is empty when there is no diameter.
            get { return _diameter != null ? LengthUnitsConverter.FromNative(_diameter.Value + (_diameter.Value * SettingsSource.PrintedGraphicsSettings.MaximumTolerancePercentage / 100)) : ""; }
        }
        #endregion
    }
}
