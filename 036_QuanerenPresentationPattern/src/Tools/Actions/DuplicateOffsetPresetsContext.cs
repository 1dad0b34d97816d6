/*
 * Backs the offset-preset editing dialog. The constructor copies each incoming preset, so edits
 * never touch the caller's objects, and gives every copy the shared remove command. Remove,
 * reset-to-defaults and add are exposed as lazily created commands. Remove and reset first ask for
 * confirmation in a message box owned by the window the proxy returns. Removal is disabled while
 * only one preset is left.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [Obfuscation(Exclude = true)]
    public class DuplicateOffsetPresetsContext : ObservableObject
    {
        private RelayCommand<DuplicateOffsetPreset> _removePresetCommand;
        private RelayCommand _defaultOffsetPresetsCommand;
        private RelayCommand _addOffsetPresetCommand;

        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

        public DuplicateOffsetPresetsContext(IEnumerable<DuplicateOffsetPreset> presets,
            IPresentationSettingsSource settingsSource)
        {
            // A null presets sequence throws from Select before settingsSource is checked. The
            // ObservableCollection constructor enumerates at once, so the copies are made here
            // rather than later.
            Presets = new ObservableCollection<DuplicateOffsetPreset>(presets.Select(p =>
                new DuplicateOffsetPreset(p) { RemoveCommand = RemovePresetCommand }));

            SettingsSource = settingsSource ?? throw new ArgumentNullException(nameof(settingsSource));
        }

        public ObservableCollection<DuplicateOffsetPreset> Presets { get; private set; }

        public IPresentationSettingsSource SettingsSource { get; }

        private void RemovePreset(DuplicateOffsetPreset preset)
        {
            if (UniformMessageBox.ShowConfirmation(RequestWindowReferenceProxy.GetWindowReference(), string.Format(
                    Properties.Resources
                        .RemovePresetWithNameConfirmation, preset.Name)) == System.Windows.MessageBoxResult.Yes)
                Presets.Remove(preset);
        }

        /// <summary>
        /// Keeps at least one preset: with a single entry the command cannot execute, whichever
        /// preset is passed.
        /// </summary>
        private bool CanRemovePreset(DuplicateOffsetPreset preset)
        {
            return Presets.Count > 1;
        }

        public RelayCommand<DuplicateOffsetPreset> RemovePresetCommand
        {
            get
            {
                return _removePresetCommand ?? (_removePresetCommand = new RelayCommand<DuplicateOffsetPreset>(
                           RemovePreset, CanRemovePreset));
            }
        }

        private void DefaultOffsetPresets()
        {
            if (UniformMessageBox.ShowConfirmation(RequestWindowReferenceProxy.GetWindowReference(),
                    Properties.Resources.ResetAllPresetsConfirmation) != System.Windows.MessageBoxResult.Yes) return;

            // The collection is replaced rather than cleared, so the Presets notification below is
            // what makes bindings switch to the new list.
            Presets = new ObservableCollection<DuplicateOffsetPreset>(DuplicateOffsetToolSettings.OffsetPresetsDefault
                .Select(p => new DuplicateOffsetPreset(p) { RemoveCommand = RemovePresetCommand }));

            RaisePropertyChanged(() => Presets);
        }

        public RelayCommand DefaultOffsetPresetsCommand
        {
            get
            {
                return _defaultOffsetPresetsCommand ?? (_defaultOffsetPresetsCommand =
                           new RelayCommand(DefaultOffsetPresets));
            }
        }

        private void Add()
        {
            // The number is the current count plus one; with three presets the new name is the
            // Preset resource followed by 4. After a removal this can repeat an existing name. The
            // offset 1 is in native units.
            var preset = new DuplicateOffsetPreset($"{Core.Properties.Resources.Preset} {Presets.Count + 1}", 1) {RemoveCommand = RemovePresetCommand};
            Presets.Add(preset);
        }

        public RelayCommand AddOffsetPresetCommand => _addOffsetPresetCommand ?? (_addOffsetPresetCommand = new RelayCommand(Add));
    }
}
