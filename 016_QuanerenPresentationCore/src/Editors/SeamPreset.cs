/*
 * A bindable seam preset holding a name, a width with a lower bound, a checked flag and a tool
 * picked from a tool map, plus two commands that hand the preset to callbacks given at
 * construction. A preset is built either from the map entry for a layer or from stored data, whose
 * tool reference is a process type plus an index among the map's tools of that type. GetData turns
 * the preset back into that form. The preset listens to the settings source's length-units event
 * and re-raises Width so bound displays refresh; the SettingsSource setter moves that subscription
 * to the new source.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Quaneren.Presentation.Core.Editors
{
    [Obfuscation(Exclude = true)]
    public class SeamPreset : ObservableObject
    {
        private bool _isChecked;
        private string _name;
        private double _width;
        private Tool _selectedTool;
        private IPresentationSettingsSource _settingsSource;

        #region Constructor / Fields
        /// <summary>
        /// Both public constructors run this first; it subscribes to settingsSource without a null
        /// check, so a null source throws here, unlike in the SettingsSource setter.
        /// </summary>
        private SeamPreset(string name, double width, ToolMap toolMap, IPresentationSettingsSource settingsSource,
            Action<SeamPreset> changeActivePresetAction, Action<SeamPreset> applyAction)
        {
            _name = name;
            _width = width;
            _settingsSource = settingsSource;
            // Only map values whose process type is in SupportedProcessTypes (just Mark) are kept,
            // and ToList fixes the list at construction, so assigning ToolMap later leaves it
            // unchanged.
            AvailableTools = toolMap.Where(p => SupportedProcessTypes.Contains(p.Value.ProcessType)).Select(p => p.Value).ToList().AsReadOnly();
            ToolMap = toolMap;
            ChangeActivePresetAction = changeActivePresetAction;
            ApplyAction = applyAction;

            _settingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
        }

        public SeamPreset(string name, double width, ToolMap toolMap, Layer layer, IPresentationSettingsSource settingsSource,
            Action<SeamPreset> changeActivePresetAction, Action<SeamPreset> applyAction)
            : this(name, width, toolMap, settingsSource, changeActivePresetAction, applyAction)
        {
            _selectedTool = toolMap[layer];
        }

        public SeamPreset(SeamPresetData data, ToolMap toolMap, IPresentationSettingsSource settingsSource,
            Action<SeamPreset> changeActivePresetAction, Action<SeamPreset> applyAction)
            : this(data.Name, data.Width, toolMap, settingsSource, changeActivePresetAction, applyAction)
        {
            // Tools of the stored process type in map order, then the one at the stored index; an
            // out-of-range index, e.g. 3 with two candidates, falls back to the first, and First
            // throws if the map has no tool of that type.
            var candidateTools = toolMap.Where(p => p.Value.ProcessType == data.ToolReference.ProcessType).Select(p => p.Value).ToList();
            var tool = candidateTools.ElementAtOrDefault(data.ToolReference.Index) ?? candidateTools.First();
            _selectedTool = tool;
        }
        #endregion

        #region Public Properties

        public bool IsChecked
        {
            get => _isChecked;
            set => Set(() => IsChecked, ref _isChecked, value);
        }
        public string Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }
        public double Width
        {
            get => _width;
            // Anything below 0.005, including zero and negatives, is stored as 0.005; setting -1
            // leaves Width at 0.005.
            set => Set(() => Width, ref _width, Math.Max(value, .005));
        }
        public IEnumerable<ProcessType> SupportedProcessTypes
        {
            get
            {
                yield return ProcessType.Mark;
            }
        }
        public ReadOnlyCollection<Tool> AvailableTools { get; }
        public Tool SelectedTool
        {
            get => _selectedTool;
            set
            {
                Set(() => SelectedTool, ref _selectedTool, value);
                // SelectedToolReference is computed from the selected tool, so its bindings must
                // be notified as well.
                RaisePropertyChanged(() => SelectedToolReference);
            } 
        }
        public ToolReference SelectedToolReference
        {
            // Inverse of the lookup in the data constructor: the index is the tool's position
            // among same-type tools in map order, e.g. the third Mark tool gives (Mark, 2), so the
            // round trip holds while the map order is unchanged.
            get => new ToolReference(_selectedTool.ProcessType, ToolMap.Where(p => p.Value.ProcessType == _selectedTool.ProcessType).Select(p => p.Value).IndexOf(_selectedTool));
        }
        
        public IPresentationSettingsSource SettingsSource
        {
            get => _settingsSource;
            set
            {
                // Detach from the old source first so it no longer notifies this preset; either
                // the old or the new source may be null.
                if (_settingsSource != null)
                {
                    _settingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
                }
                Set(() => SettingsSource, ref _settingsSource, value);
                if (_settingsSource != null)
                {
                    _settingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
                }
                RaisePropertyChanged(() => Width); // force notify of width changes since we're updating the display width as a conversion from the stored value
            }
        }
        public ToolMap ToolMap { get; set; }

        public Action<SeamPreset> ChangeActivePresetAction { get; }

        private void ChangeActivePreset()
        {
            ChangeActivePresetAction?.Invoke(this);
        }
        private RelayCommand _changeActivePresetCommand;
        public RelayCommand ChangeActivePresetCommand
        {
            get
            {
                // Built on first access and reused, so every binding gets the same instance.
                return _changeActivePresetCommand
                    ?? (_changeActivePresetCommand = new RelayCommand(ChangeActivePreset));
            }
        }

        public Action<SeamPreset> ApplyAction { get; }
        private void ApplySeamPreset()
        {
           // There is no null check here, unlike ChangeActivePreset, so the apply callback must be
           // supplied.
           ApplyAction.Invoke(this);
        }
        private RelayCommand _applySeamPresetCommand;
        public RelayCommand ApplySeamPresetCommand
        {
            get
            {
                return _applySeamPresetCommand
                    ?? (_applySeamPresetCommand = new RelayCommand(ApplySeamPreset));
            }
        }

        #endregion

        #region Public Methods
        public SeamPresetData GetData()
        {
            // The checked state travels with the data; SeamPresetCollection.WithData restores it
            // from IsActive.
            return new SeamPresetData(_name, _width, SelectedToolReference, _isChecked);
        }
        private void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Width); // force notify of width changes since we're updating the display width as a conversion from the stored value
        }
        #endregion
    }
}
