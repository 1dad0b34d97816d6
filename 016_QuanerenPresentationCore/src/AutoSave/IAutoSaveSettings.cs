using System;

namespace Quaneren.Presentation.Core.AutoSave
{
    /// <summary>
    /// Represents the settings for auto save.
    /// </summary>
    public interface IAutoSaveSettings
    {
        /// <summary>
        /// Gets or sets a value that indicates if auto save is enabled.
        /// </summary>
        bool EnableAutoSave { get; set; }

        /// <summary>
        /// Interval and folder are read-only here; the owning settings class changes them and
        /// raises the matching changed event, so listeners should re-read them then.
        /// </summary>
        double AutoSaveInterval { get; }
        string AutoSaveFolder { get; }
        int AutoSaveFilesToKeep { get; }
        /// <summary>
        /// Unlike the interval, folder and keep counts, this date can be written through the
        /// interface.
        /// </summary>
        DateTime AutoSaveLastPurgeDate { get; set; }

        /// <summary>
        /// Gets the maximum allowable time, in days,
        /// that an autosave file can be set as <see cref="AutoSaveLastPurgeDate"/>
        /// before it gets deleted.
        /// </summary>
        int AutoSaveOldestToKeep { get; }

        /// <summary>
        /// The AutoSaveInterval changed handler, triggered when the interval is changed by the owning
        /// settings class.
        /// </summary>
        event EventHandler AutoSaveIntervalChanged;

        /// <summary>
        /// The AutoSaveFolder changed handler, triggered when the folder is changed by the owning
        /// settings class.
        /// </summary>
        event EventHandler AutoSaveFolderChanged;
    }
}
