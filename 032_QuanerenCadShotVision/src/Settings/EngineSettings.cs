/*
 * Holds an editable copy of the engine's detection settings for a settings dialog. Values are
 * loaded from a shared Settings object and edited through change-notifying properties that set
 * HasChangedSetting. They are written back only when AcceptCommand runs. ResetCommand reloads the
 * stored values and discards edits. The copy constructor lets a second editor start from another
 * instance's current, possibly unsaved, values while sharing the same Settings store.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;

namespace Quaneren.CadShotVision.Settings
{
    public class EngineSettings : ObservableObject
    {
        /// <summary>
        /// Loads from the store immediately, so a new instance already reports HasChangedSetting as
        /// true before any edit.
        /// </summary>
        internal EngineSettings(Settings settings)
        {
            _settings = settings;
            RestoreSettings();
        }

        /// <summary>
        /// Copies the backing fields directly instead of using the setters, so no clamping or
        /// change notification runs. The source's HasChangedSetting value is carried over
        /// unchanged.
        /// </summary>
        internal EngineSettings(EngineSettings engineSettings)
        {
            _settings = engineSettings._settings;
            _engineSensitivity = engineSettings.EngineSensitivity;
            _calculateNotches = engineSettings.CalculateNotches;
            _notchWidth = engineSettings.NotchWidth;
            _notchDepth = engineSettings.NotchDepth;
            _shortestFeatureLength = engineSettings.ShortestFeatureLength;
            _shortestSegmentLength = engineSettings.ShortestSegmentLength;
            HasChangedSetting = engineSettings.HasChangedSetting;
        }

        private readonly Settings _settings;
        private int _engineSensitivity;
        private bool _calculateNotches;
        private double _notchWidth;
        private double _notchDepth;
        private double _shortestSegmentLength;
        private double _shortestFeatureLength;

        internal bool HasChangedSetting { get; set; }

        public int EngineSensitivity
        {
            get { return _engineSensitivity; }
            set
            {
                if (_engineSensitivity == value)
                    return;
                // Clamps the value into the store's minimum/maximum range, e.g. with a range of 1
                // to 10, assigning 15 stores 10. The equality check above compares the unclamped
                // value, so assigning 15 again while 10 is stored still gets past it and sets
                // HasChangedSetting.
                var engineSensitivity = Math.Max(Math.Min(value, _settings.MaximumEngineSensitivity),
                    _settings.MinimumEngineSensitivity);
                Set(() => EngineSensitivity, ref _engineSensitivity, engineSensitivity);
                HasChangedSetting = true;
            }
        }

        /// <summary>
        /// Scales the stored sensitivity by 5, e.g. a sensitivity of 3 gives 15.
        /// </summary>
        public int EngineSensitivityNative => _engineSensitivity*5;

        public bool CalculateNotches
        {
            get { return _calculateNotches; }
            set
            {
                if (_calculateNotches == value)
                    return;
                Set(() => CalculateNotches, ref _calculateNotches, value);
                HasChangedSetting = true;
            }
        }

        public double NotchWidth
        {
            get { return _notchWidth; }
            set
            {
                // No nonzero difference is smaller than double.Epsilon, so only an exactly equal
                // value is ignored. A NaN never compares as equal.
                if (Math.Abs(_notchWidth - value) < double.Epsilon)
                    return;
                Set(() => NotchWidth, ref _notchWidth, value);
                HasChangedSetting = true;
            }
        }

        public double NotchDepth
        {
            get { return _notchDepth; }
            set
            {
                if (Math.Abs(_notchDepth - value) < double.Epsilon)
                    return;
                Set(() => NotchDepth, ref _notchDepth, value);
                HasChangedSetting = true;
            }
        }

        public double ShortestSegmentLength
        {
            get { return _shortestSegmentLength; }
            set
            {
                if (Math.Abs(_shortestSegmentLength - value) < double.Epsilon)
                    return;
                Set(() => ShortestSegmentLength, ref _shortestSegmentLength, value);
                HasChangedSetting = true;
            }
        }

        public double ShortestFeatureLength
        {
            get { return _shortestFeatureLength; }
            set
            {
                if (Math.Abs(_shortestFeatureLength - value) < double.Epsilon)
                    return;
                Set(() => ShortestFeatureLength, ref _shortestFeatureLength, value);
                HasChangedSetting = true;
            }
        }

        private RelayCommand _resetCommand;
        /// <summary>
        /// Created on first read and reused afterwards, so bindings always see the same command
        /// instance.
        /// </summary>
        public RelayCommand ResetCommand => _resetCommand ?? (_resetCommand = new RelayCommand(RestoreSettings));

        /// <summary>
        /// Overwrites every field from the store without clamping and marks the copy as changed. An
        /// empty property name tells WPF bindings that all properties changed, which refreshes
        /// every bound field at once.
        /// </summary>
        private void RestoreSettings()
        {
            _engineSensitivity = _settings.EngineSensitivity;
            _calculateNotches = _settings.CalculateNotches;
            _notchWidth = _settings.NotchWidth;
            _notchDepth = _settings.NotchDepth;
            _shortestFeatureLength = _settings.ShortestFeatureLength;
            _shortestSegmentLength = _settings.ShortestSegmentLength;
            HasChangedSetting = true;
            RaisePropertyChanged("");
        }

        private RelayCommand _acceptCommand;

        public RelayCommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new RelayCommand(Accept));

        private void Accept()
        {
            ApplySettings();
        }

        /// <summary>
        /// A value is persisted only when its matching Update flag on Settings is true. Values
        /// whose flag is false keep their edits here but never reach the store.
        /// </summary>
        private void ApplySettings()
        {
            if (_settings.EngineSensitivityUpdate)
                _settings.EngineSensitivity = _engineSensitivity;
            if (_settings.CalculateNotchesUpdate)
                _settings.CalculateNotches = _calculateNotches;
            if (_settings.NotchWidthUpdate)
                _settings.NotchWidth = NotchWidth;
            if (_settings.NotchDepthUpdate)
                _settings.NotchDepth = NotchDepth;
            if (_settings.ShortestFeatureLengthUpdate)
                _settings.ShortestFeatureLength = ShortestFeatureLength;
            if (_settings.ShortestSegmentLengthUpdate)
                _settings.ShortestSegmentLength = ShortestSegmentLength;
        }
    }
}
