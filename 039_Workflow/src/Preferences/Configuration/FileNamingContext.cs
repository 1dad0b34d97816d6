/*
 * Backs the file-naming editor. Each tag of an immutable FileNaming is wrapped in a
 * FileTagWrapper, and one date format is kept here rather than on the tags. The previewed FileName
 * is rebuilt, and FileTagsChanged raised, when a tag is toggled, when the order changes, or when
 * the date format changes while the date tag is on. Wrappers call back through IFileTagParent so
 * the last enabled tag cannot be switched off. UpdateFileNamingContents replaces all tags,
 * unhooking the old handlers first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Workflow.Data.Configuration;
using Workflow.Preferences.Configuration.Interfaces;
using Workflow.Utilities;

namespace Workflow.Preferences.Configuration
{
    [Obfuscation(Exclude = true)]
    public class FileNamingContext : ObservableObject, IFileTagParent
    {
        private bool _formatSelectionEnabled;
        private DateFormat _selectedDateFormat;

        public FileNamingContext(FileNaming fileNaming)
        {
            // A new GUID gives each context its own group name, which its collection and all its
            // wrappers share.
            GroupName = Guid.NewGuid().ToString();
            FileTagItems = new ReorderableCollection<FileTagWrapper>(GroupName);

            foreach (FileTag fileTag in fileNaming.FileTags)
            {
                FileTagWrapper fileTagWrapper = new FileTagWrapper(this, GroupName, fileTag);
                fileTagWrapper.EnabledChanged += FileTagWrapper_EnabledChanged;

                // If several date tags exist, the last one's format and enabled state are the ones
                // kept.
                if (fileTagWrapper.IsDateTag && fileTag is DateTag dateTag)
                {
                    _selectedDateFormat = dateTag.Format;
                    FormatSelectionEnabled = dateTag.Enabled;
                }

                FileTagItems.Add(fileTagWrapper);
            }

            FileTagItems.OrderChanged += _fileTagItems_OrderChanged;
        }

        /// <summary>
        /// Recomputed on every read through GetImmutable, so it reflects the current order, enabled
        /// states and date format.
        /// </summary>
        public string FileName => Utilities.Utilities.GetDefaultName(GetImmutable());

        public bool FormatSelectionEnabled
        {
            get => _formatSelectionEnabled;
            set => Set(() => FormatSelectionEnabled, ref _formatSelectionEnabled, value);
        }

        public DateFormat SelectedDateFormat
        {
            get => _selectedDateFormat;
            set
            {
                if (_selectedDateFormat == value)
                {
                    return;
                }

                _selectedDateFormat = value;

                // A format change only alters the name when the date tag is enabled, so
                // FileTagsChanged fires only then; the property notification below is raised
                // either way.
                if (IsDateEnabled())
                {
                    OnFileTagsChanged();
                }

                RaisePropertyChanged(() => SelectedDateFormat);
            }
        }

        private bool IsDateEnabled()
        {
            // Only the first date tag is consulted; with no date tag the result is false.
            FileTagWrapper dateTagWrapper = FileTagItems.FirstOrDefault(t => t.IsDateTag);

            return dateTagWrapper != null && dateTagWrapper.Enabled;
        }

        public string GroupName { get; }

        public ReorderableCollection<FileTagWrapper> FileTagItems { get; }

        public void UpdateFileNamingContents(FileNaming fileNaming)
        {
            // The old handlers are detached before Clear so the discarded wrappers no longer call
            // into this context.
            FileTagItems.OrderChanged -= _fileTagItems_OrderChanged;

            foreach (FileTagWrapper fileTag in FileTagItems)
            {
                fileTag.EnabledChanged -= FileTagWrapper_EnabledChanged;
            }

            FileTagItems.Clear();

            foreach (FileTag fileTag in fileNaming.FileTags)
            {
                FileTagWrapper fileTagWrapper = new FileTagWrapper(this, GroupName, fileTag);
                fileTagWrapper.EnabledChanged += FileTagWrapper_EnabledChanged;

                if (fileTagWrapper.IsDateTag && fileTag is DateTag dateTag)
                {
                    // Writing the field skips the setter, so no FileTagsChanged fires during the
                    // rebuild; SelectedDateFormat and FileName are announced once at the end.
                    _selectedDateFormat = dateTag.Format;
                    FormatSelectionEnabled = dateTag.Enabled;
                }

                FileTagItems.Add(fileTagWrapper);
            }

            FileTagItems.OrderChanged += _fileTagItems_OrderChanged;

            RaisePropertyChanged(() => SelectedDateFormat);
            RaisePropertyChanged(() => FileName);
        }

        private void FileTagWrapper_EnabledChanged(object sender, EventArgs e)
        {
            // Toggling the date tag also turns the format picker on or off.
            if ((sender is FileTagWrapper fileTagWrapper) && fileTagWrapper.IsDateTag)
            {
                FormatSelectionEnabled = fileTagWrapper.Enabled;
            }

            // Every enabled wrapper re-announces CanDisable, because toggling one tag changes how
            // many others remain enabled.
            foreach (FileTagWrapper fileTag in FileTagItems)
            {
                fileTag.RaiseCanDisablePropertyChanged();
            }

            OnFileTagsChanged();
        }

        private void _fileTagItems_OrderChanged(object sender, EventArgs e)
        {
            OnFileTagsChanged();
        }

        public FileNaming GetImmutable()
        {
            System.Collections.Generic.List<FileTag> fileTags = new System.Collections.Generic.List<FileTag>();

            foreach (FileTagWrapper fileTagWrapper in FileTagItems)
            {
                FileTag fileTag = fileTagWrapper.GetImmutable();
                // The context's stored format replaces the format on the wrapper's tag, since the
                // format is edited here and not on the wrapper.
                if (fileTagWrapper.IsDateTag && fileTag is DateTag dateTag)
                {
                    fileTag = dateTag.WithDateFormat(_selectedDateFormat);
                }

                fileTags.Add(fileTag);
            }

            return new FileNaming(fileTags);
        }

        public EventHandler FileTagsChanged;

        private void OnFileTagsChanged()
        {
            RaisePropertyChanged(() => FileName);
            FileTagsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Counts the enabled tags other than the given one, and allows disabling only if at least
        /// one stays on. Example: with A on, B off and C on, asking for A counts C, gives 1 and
        /// returns true. If C were off, the count is 0, so A, the last enabled tag, cannot be
        /// disabled.
        /// </summary>
        public bool CanDisableNameTag(FileTagWrapper fileTag)
        {
            int enabled = 0;
            foreach (FileTagWrapper fileTagWrapper in FileTagItems)
            {
                if (fileTagWrapper == fileTag)
                {
                    continue;
                }

                if (fileTagWrapper.Enabled)
                {
                    enabled++;
                }
            }

            return enabled > 0;
        }
    }

    public class ReorderableCollection<T> : ObservableCollection<T>, IReorderableCollection
    {
        public ReorderableCollection(string groupName)
        {
            GroupName = groupName;
        }

        /// <summary>
        /// Whoever reorders the items must call this; adding or moving items alone raises no
        /// OrderChanged.
        /// </summary>
        public void NotifyOrderChange()
        {
            OrderChanged?.Invoke(this, EventArgs.Empty);
        }

        public string GroupName { get; }
        public event EventHandler OrderChanged;
    }

    [Obfuscation(Exclude = true)]
    public class FileTagWrapper : ObservableObject
    {
        private readonly FileTag _fileTag;
        private readonly IFileTagParent _parent;
        private bool _enabled;

        public FileTagWrapper(IFileTagParent parent, string groupName, FileTag fileTag)
        {
            _parent = parent;
            GroupName = groupName;
            _fileTag = fileTag;
            _enabled = fileTag.Enabled;
        }

        public string GroupName { get; }

        public string Name => _fileTag.Name;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (value == _enabled)
                {
                    return;
                }

                // Switching a tag off is silently refused when it is the last enabled one;
                // switching on is always allowed.
                if (value == false)
                {
                    if (CanDisable == false)
                    {
                        return;
                    }
                }

                // The property notification goes out before EnabledChanged, so the parent already
                // sees the new value when it recounts.
                Set(() => Enabled, ref _enabled, value);
                OnEnabledChanged();
            }
        }

        public void RaiseCanDisablePropertyChanged()
        {
            // Only enabled wrappers re-announce CanDisable, since the check matters only when
            // turning a tag off.
            if (Enabled == false)
            {
                return;
            }

            RaisePropertyChanged(() => CanDisable);
        }

        public bool CanDisable => _parent.CanDisableNameTag(this);

        public bool IsDateTag => _fileTag is DateTag;

        public event EventHandler EnabledChanged;

        private void OnEnabledChanged()
        {
            EnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the enabled flag is taken from the wrapper; the rest of the tag is left as it was.
        /// </summary>
        public FileTag GetImmutable() => _fileTag.WithEnabled(Enabled);
    }
}
