/*
 * Base for settings objects that follow a presentation settings source. Setting SettingsSource
 * moves the LengthUnitsChanged subscription from the old source to the new one and then calls the
 * OnSettingsSourceChanged hook. LengthConverter comes from the source, or falls back to
 * millimeters.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Data
{
    [Obfuscation(Exclude = true)]
    public abstract class SettingsBase : ObservableObject, IAtomicObject
    {
        private IPresentationSettingsSource _settingsSource;

        protected virtual void SettingsSource_LengthUnitsChanged(object sender, EventArgs eventArgs)
        {
            this.RaisePropertyChanged();
        }

        [AtomicResolve]
        public virtual IPresentationSettingsSource SettingsSource
        {
            get { return _settingsSource; }
            set
            {
                // The old source is unhooked first, so it no longer notifies this object after
                // being replaced.
                if (_settingsSource != null)
                {
                    _settingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
                }

                Set(() => SettingsSource, ref _settingsSource, value);
                if (_settingsSource != null)
                {
                    _settingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
                }

                OnSettingsSourceChanged();
            }
        }

        protected virtual void OnSettingsSourceChanged()
        {
        }

        #region LengthConverter

        /// <summary>
        /// With no source, each read creates a new millimeter converter.
        /// </summary>
        public LengthConverter LengthConverter => _settingsSource == null ? new LengthConverter(LengthUnits.Millimeters) : _settingsSource.LengthConverter;

        #endregion

        #region CopyFrom

        public virtual void CopyFrom<T>(T dataSource)
        {
            // A dataSource that is not a SettingsBase is passed on as null.
            AtomicReflectionUtilities.CopyFrom(dataSource as SettingsBase, this);
        }
        #endregion
    }
}
