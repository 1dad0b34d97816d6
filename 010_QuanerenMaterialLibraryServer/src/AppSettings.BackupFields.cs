/*
 * Backing fields for the backup settings, each initialized from its static default. The public
 * backup properties read and write them, and the serialization element table names each field by a
 * string, so renaming a field means changing that string too.
 */
using System;
using System.ComponentModel;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        private BackupSchedule _backupSchedule = BackupScheduleDefault;
        private BackupDays _backupDays = BackupDaysDefault;
        private DateTime _backupStartTime = BackupStartTimeDefault;
        private DateTime _backupStopTime = BackupStopTimeDefault;
        private string _backupLocation = BackupLocationDefault;
        private string _backupSortingName = BackupSortingNameDefault;
        private ListSortDirection _backupSortingDirection = BackupSortingDirectionDefault;
        private int _backupKeepValue = BackupKeepValueDefault;
        private BackupAgeOption _backupAgeOption = BackupAgeOptionDefault;
        private BackupMaintenance _backupMaintenance = BackupMaintenanceDefault;
    }
}
