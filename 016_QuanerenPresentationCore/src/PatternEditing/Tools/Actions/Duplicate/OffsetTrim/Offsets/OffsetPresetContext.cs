/*
 * Backs the presets dialog. It works on copies of the caller's presets, so edits stay local until
 * the dialog result is read. It offers commands to add a preset, to remove one after confirmation,
 * and to reset the list to the defaults after confirmation. Each preset is given
 * RemovePresetCommand so its item can remove itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class OffsetPresetContext : ObservableObject
    {
        public static readonly object OffsetPresetValidationKey = new object();

        private readonly ToolSettings _settings;
        private ObservableCollection<OffsetPreset> _offsets;
        private RelayCommand _defaultOffsetPresetsCommand;
        private RelayCommand _addOffsetPresetCommand;

        public OffsetPresetContext(IEnumerable<OffsetPreset> presets, ToolSettings settings)
        {
            if (settings == null) { throw new ArgumentNullException("settings"); }
            // Each preset is copied through the copy constructor; a null presets sequence makes
            // Select throw ArgumentNullException.
            _offsets = new ObservableCollection<OffsetPreset>(presets.Select(p => new OffsetPreset(p) { RemoveCommand = RemovePresetCommand }));
            _settings = settings;
        }

        public ObservableCollection<OffsetPreset> Offsets { get { return _offsets; } }
        public IPresentationSettingsSource SettingsSource { get { return _settings.SettingsSource; } }

        private void RemovePreset(OffsetPreset preset)
        {
            if (UniformMessageBox.ShowConfirmation(string.Format(Quaneren.Presentation.Core.Properties.Resources.RemoveOffsetPresetConfirmation, preset.Name))
                == System.Windows.MessageBoxResult.Yes)
            {
                _offsets.Remove(preset);
            }
        }

        /// <summary>
        /// Keeps at least one preset: once only one is left, removal is disabled.
        /// </summary>
        private bool CanRemovePreset(OffsetPreset preset)
        {
            return _offsets.Count > 1;
        }

        /// <summary>
        /// Builds a new command on every read, each one pairing RemovePreset with CanRemovePreset.
        /// </summary>
        public RelayCommand<OffsetPreset> RemovePresetCommand { get { return new RelayCommand<OffsetPreset>(RemovePreset, CanRemovePreset); } }

        private void DefaultOffsetPresets()
        {
            if (UniformMessageBox.ShowConfirmation(Quaneren.Presentation.Core.Properties.Resources.ResetOffsetPresetsConfirmation)
                != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }
            // Replaces the collection instead of clearing it, so the property-changed call below
            // is needed for bindings to see the new list. OffsetPresetDialog reads Offsets after
            // the window closes, so it picks up this new instance.
            _offsets = new ObservableCollection<OffsetPreset>(ToolSettings.OffsetPresetsDefault.Select(p => new OffsetPreset(p) { RemoveCommand = RemovePresetCommand }));
            RaisePropertyChanged(() => Offsets);
        }

        public RelayCommand DefaultOffsetPresetsCommand { get { return _defaultOffsetPresetsCommand ?? (_defaultOffsetPresetsCommand = new RelayCommand(DefaultOffsetPresets)); } }

        private void Add()
        {
            // The name comes from the current count, e.g. with three presets the new one gets
            // suffix 3; it starts with ColorDefault and offset 1.0 and shares this context's
            // settings source.
            var preset = new OffsetPreset(Quaneren.Presentation.Core.Properties.Resources.Offset + " " + _offsets.Count, OffsetPreset.ColorDefault, 1.0) { SettingsSource = SettingsSource, RemoveCommand = RemovePresetCommand };
            _offsets.Add(preset);
        }

        public RelayCommand AddOffsetPresetCommand { get { return _addOffsetPresetCommand ?? (_addOffsetPresetCommand = new RelayCommand(Add)); } }
    }
}
