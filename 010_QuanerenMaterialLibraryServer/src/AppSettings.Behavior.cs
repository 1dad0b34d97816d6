/*
 * Loads, saves and exposes the application settings. Default is read once from the settings file
 * in the application data folder. Reload and Reset then refill that same instance from the file or
 * from a fresh object, so views already bound to it keep working. Loading goes through the XML
 * element table, collects problems in an error record and writes that record to a log file next to
 * the settings. The backup day checkboxes and AM/PM toggles are views over BackupDays and the two
 * backup times, and they re-raise notifications so the UI stays in step.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Quaneren.Common.UI.About;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.MaterialLibrary.Server.Composition;
using Quaneren.MaterialLibrary.Server.Properties;
using Quaneren.Presentation.Core;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        public const string SettingsFileName = "user.settings";

        public static string DefaultFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, SettingsFileName);

        public static string DefaultLogFileLocation => Path.Combine(ApplicationContainer.ApplicationDataPath, $"{SettingsFileName}.log");

        private static AppSettings _default;
        /// <summary>
        /// Loaded on first access and reused after that. Reload and Reset change this instance's
        /// values instead of replacing it.
        /// </summary>
        public static AppSettings Default => _default ??= Load(DefaultFileLocation);

        public static AppSettings Load(string fileName)
        {
            // A missing file returns defaults before the try block, so nothing is written to the
            // log in this case.
            if (!File.Exists(fileName))
            {
                return new AppSettings();
            }

            // Collects every problem found while reading. The finally block writes it out however
            // the method exits.
            var errors = new AtomicErrorRecord();

            try
            {
                XDocument doc;
                try
                {
                    // Malformed XML is recorded and replaced by defaults instead of being thrown
                    // to the caller.
                    doc = XDocument.Load(fileName);
                }
                catch (XmlException)
                {
                    errors.Add("Unreadable xml file.");
                    return new AppSettings();
                }

                if (doc.Root is null)
                {
                    errors.Add("Missing root element.");
                    return new AppSettings();
                }

                var versionAttribute = doc.Root.Attribute(AppSettingsXml.Constants.Version);
                if (versionAttribute is null)
                {
                    errors.Add("Missing version attribute on application settings.");
                    return new AppSettings();
                }

                // The fallback lambda supplies CurrentVersion when the attribute text can't be
                // read as an integer, and errors is passed along so the reader can record the
                // problem.
                var version = AtomicReader.ReadAsInteger(versionAttribute.Value,
                    () => AppSettings.CurrentVersion,
                    errors);

                // The root and the version go to the builder together, so each element in the
                // table can pick the mapping registered for that version.
                return AppSettingsXml.ObjectBuilder.BuildObject(doc.Root, version, errors);
            }
            finally
            {
                // Runs after every outcome, including the early returns for bad XML, a missing
                // root or a missing version, so each of those failures reaches the log file.
                errors.WriteToFile(DefaultLogFileLocation, new AboutProduct(true).Version);
            }
        }

        /// <summary>
        /// Fills this instance from settings and then raises a change notification, so bindings to
        /// Default see the new values without rebinding.
        /// </summary>
        private void CopyFrom(AppSettings settings)
        {
            AtomicReflectionUtilities.CopyFrom(settings, this);
            RaisePropertyChanged();
        }

        public void Reload()
        {
            // A missing or unreadable file resets the values to defaults, because Load returns a
            // fresh object in those cases.
            CopyFrom(Load(DefaultFileLocation));
        }

        public void Reset()
        {
            // Restores defaults in memory only. The file keeps its old contents until Save runs.
            CopyFrom(new AppSettings());
        }
    }

    public partial class AppSettings
    {
        /// <summary>
        /// Serializes the shared Default instance at CurrentVersion and overwrites fileName.
        /// </summary>
        public static void Save(string fileName)
        {
            try
            {
                var element = AppSettingsXml.ElementBuilder.BuildElement(AppSettingsXml.Constants.Root, AppSettings.Default, AppSettings.CurrentVersion);
                var doc = new XDocument(element);
                doc.Save(fileName);

            }
            catch (Exception ex)
            {
                // Any failure while building or writing is shown in a message box and swallowed,
                // so callers get no exception.
                UniformMessageBox.ShowError(ex.Message, MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// Writes to DefaultFileLocation through the static overload, which takes its values from
        /// Default.
        /// </summary>
        public void Save() => Save(DefaultFileLocation);

        public static bool Exists => File.Exists(DefaultFileLocation);

        #region Customized properties
        
        public const string DefaultLibraryFileName = "Material.library";

        public static string DefaultLibraryFolder => Quaneren.Core.Constants.QuanerenCommonDocumentsPath;

        public string LibraryLocation
        {
            get => _libraryLocation;
            set => Set(() => LibraryLocation, ref _libraryLocation, value);
        }

        public int SaveIdleDuration
        {
            get => _saveIdleDuration;
            set => Set(() => SaveIdleDuration, ref _saveIdleDuration, value);
        }

        public DateTime LastSaveTime
        {
            get => _lastSaveTime;
            set => Set(() => LastSaveTime, ref _lastSaveTime, value);
        }

        public BackupSchedule BackupSchedule
        {
            get => _backupSchedule;
            set => Set(() => BackupSchedule, ref _backupSchedule, value);
        }

        /// <summary>
        /// There are 7 possible flags that can be set in <see cref="BackupDays"/>.
        /// <para />
        /// Below we have several accessors for these flags for use in the UI.
        /// <para />
        /// They also allow us to raise <see cref="PropertyChanged"/> for associated accessor updating bindings in the UI.
        /// </summary>
        public BackupDays BackupDays
        {
            get => _backupDays;
            set => Set(() => BackupDays, ref _backupDays, value);
        }

        // Address getter/setter for days checkbox PropertyChange events.
        private void AddOrRemoveDay<T>(bool value, BackupDays flag, Expression<Func<T>> propertyExpression)
        {
            // The change is refused when no day other than flag is set. For example, with only
            // Monday set, Monday & ~Monday is 0 and the warning shows instead of clearing the last
            // day.
            if (((BackupDays & ~flag) == 0))
            {
                UniformMessageBox.ShowWarning(Resources.AtLeastOneDayEnabled, MessageBoxButton.OK, null);
                // Re-raising makes the bound checkbox read the getter again, and it still reports
                // the flag, so the checkbox flips back.
                RaisePropertyChanged(propertyExpression);
                return;
            }

            // set or remove flag
            BackupDays = value ? BackupDays | flag : BackupDays & ~flag;

            // The BackupDays setter notifies only BackupDays, so the per-day accessor for this
            // checkbox is raised here.
            RaisePropertyChanged(propertyExpression);
        }

        public bool IsBackupDaySunday
        {
            get => BackupDays.HasFlag(BackupDays.Sunday);
            set => AddOrRemoveDay(value, BackupDays.Sunday, () => IsBackupDaySunday);
        }

        public bool IsBackupDayMonday
        {
            get => BackupDays.HasFlag(BackupDays.Monday);
            set => AddOrRemoveDay(value, BackupDays.Monday, () => IsBackupDayMonday);
        }

        public bool IsBackupDayTuesday
        {
            get => BackupDays.HasFlag(BackupDays.Tuesday);
            set => AddOrRemoveDay(value, BackupDays.Tuesday, () => IsBackupDayTuesday);
        }

        public bool IsBackupDayWednesday
        {
            get => BackupDays.HasFlag(BackupDays.Wednesday);
            set => AddOrRemoveDay(value, BackupDays.Wednesday, () => IsBackupDayWednesday);
        }

        public bool IsBackupDayThursday
        {
            get => BackupDays.HasFlag(BackupDays.Thursday);
            set => AddOrRemoveDay(value, BackupDays.Thursday, () => IsBackupDayThursday);
        }

        public bool IsBackupDayFriday
        {
            get => BackupDays.HasFlag(BackupDays.Friday);
            set => AddOrRemoveDay(value, BackupDays.Friday, () => IsBackupDayFriday);
        }

        public bool IsBackupDaySaturday
        {
            get => BackupDays.HasFlag(BackupDays.Saturday);
            set => AddOrRemoveDay(value, BackupDays.Saturday, () => IsBackupDaySaturday);
        }


        public DateTime BackupStartTime
        {
            get => _backupStartTime;
            set
            {
                Set(() => BackupStartTime, ref _backupStartTime, value);
                // Both are computed from the start time, so they are raised here to refresh their
                // bindings.
                RaisePropertyChanged(() => BackupTimeString);
                RaisePropertyChanged(() => IsBackupStartTimePm);
            }
        }

        public DateTime BackupStopTime
        {
            get => _backupStopTime;
            set
            {
                // Same as for the start time: both derived properties are refreshed.
                Set(() => BackupStopTime, ref _backupStopTime, value);
                RaisePropertyChanged(() => BackupTimeString);
                RaisePropertyChanged(() => IsBackupStopTimePm);
            }
        }

        public bool IsBackupStartTimePm
        {
            // Hours 12 through 23 count as PM, so noon is PM and midnight is AM.
            get => BackupStartTime.Hour >= 12;
            set
            {
                // A twelve-hour shift keeps the date and the minutes. For example, 9:30 set to PM
                // becomes 21:30, and 21:30 set to AM becomes 9:30. The BackupStartTime setter then
                // raises this property.
                if (value && BackupStartTime.Hour < 12)
                {
                    BackupStartTime = BackupStartTime.AddHours(12);
                }
                else if (!value && BackupStartTime.Hour >= 12)
                {
                    BackupStartTime = BackupStartTime.Subtract(TimeSpan.FromHours(12));
                }
                else
                {
                    // No shift is needed, but the property is re-raised so a control that changed
                    // its own state reads the current value again.
                    RaisePropertyChanged(() => IsBackupStartTimePm);
                }
            }
        }

        public bool IsBackupStopTimePm
        {
            get => BackupStopTime.Hour >= 12;
            set
            {
                // Same rule as the start time: for example, 6:00 set to PM becomes 18:00.
                if (value && BackupStopTime.Hour < 12)
                {
                    BackupStopTime = BackupStopTime.AddHours(12);
                }
                else if (!value && BackupStopTime.Hour >= 12)
                {
                    BackupStopTime = BackupStopTime.Subtract(TimeSpan.FromHours(12));
                }
                else
                {
                    RaisePropertyChanged(() => IsBackupStopTimePm);
                }
            }
        }

        /// <summary>
        /// Only the hour, minute and AM/PM are shown, so the date part never appears. For example,
        /// 21:00 and 6:00 give "9:00 PM to 6:00 AM" in an English culture.
        /// </summary>
        public string BackupTimeString => $"{BackupStartTime:h:mm tt} to {BackupStopTime:h:mm tt}";

        public string BackupLocation
        {
            get => _backupLocation;
            set => Set(() => BackupLocation, ref _backupLocation, value);
        }

        public string BackupSortingName
        {
            get => _backupSortingName;
            set => Set(() => BackupSortingName, ref _backupSortingName, value);
        }

        public ListSortDirection BackupSortingDirection
        {
            get => _backupSortingDirection;
            set => Set(() => BackupSortingDirection, ref _backupSortingDirection, value);
        }

        public int BackupKeepValue
        {
            get => _backupKeepValue;
            // The value is passed through MinMax with MinimumBackupKeepCount and
            // MaximumBackupKeepCount, 1 and 365, before Set stores it.
            set => Set(() => BackupKeepValue, ref _backupKeepValue, value.MinMax(MinimumBackupKeepCount, MaximumBackupKeepCount));
        }

        public BackupAgeOption BackupAgeOption
        {
            get => _backupAgeOption;
            set => Set(() => BackupAgeOption, ref _backupAgeOption, value);
        }

        public BackupMaintenance BackupMaintenance
        {
            get => _backupMaintenance;
            set => Set(() => BackupMaintenance, ref _backupMaintenance, value);
        }
        #endregion
    }
}
