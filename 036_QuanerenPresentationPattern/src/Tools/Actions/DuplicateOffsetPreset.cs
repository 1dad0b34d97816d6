/*
 * Holds one named offset preset whose offset is stored in native length units. Static
 * AtomicElement descriptors tie each private field to its default and to a version-1 XML reader
 * and builder. ToString converts the native value to the current length units each time it is
 * called, and OnLengthUnitsChanged re-notifies Offset after a unit switch.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>
    /// The descriptors refer to the fields by nameof, so renaming _name or _offset changes the
    /// string those descriptors carry.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class DuplicateOffsetPreset : ObservableObject
    {
        /// <summary>
        /// Default preset name.
        /// </summary>
        public static readonly string NameDefault = Resources.Preset;

        /// <summary>
        /// Atomic element used for serializing preset name.
        /// </summary>
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(
            nameof(_name), NameDefault, new []
            {
                new AtomicVersion<string>(1, DuplicateOffsetPresetXml.Constants.V0001.Name,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)
            });
        
        /// <summary>
        /// Default preset offset.
        /// </summary>
        public static readonly double OffsetDefault = 0.0;

        /// <summary>
        /// Atomic element used for serializing preset offset.
        /// </summary>
        public static readonly AtomicElement<double> OffsetElement = new AtomicElement<double>(
            nameof(_offset), OffsetDefault, new []
            {
                new AtomicVersion<double>(1, DuplicateOffsetPresetXml.Constants.V0001.Offset,
                    AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
            });

        private string _name = NameDefault;

        private double _offset = OffsetDefault;

        public DuplicateOffsetPreset()
        {
        }

        /// <summary>
        /// Rejects null, empty or whitespace-only names with ArgumentException. The offset gets no
        /// range check, so zero or negative values are accepted.
        /// </summary>
        public DuplicateOffsetPreset(string name, double offset)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Offset preset name can not be an empty string.");

            _name = name;
            _offset = offset;
        }

        /// <summary>
        /// Copies name and offset but not RemoveCommand, which stays null until the caller assigns
        /// it.
        /// </summary>
        public DuplicateOffsetPreset(DuplicateOffsetPreset preset)
        {
            if (preset == null)
                throw new ArgumentNullException(nameof(preset));

            _name = preset.Name;
            _offset = preset._offset;
        }

        public string Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }

        public double Offset
        {
            get => _offset;
            set => Set(() => Offset, ref _offset, value);
        }

        /// <summary>
        /// The stored native offset is unchanged; re-raising Offset lets bindings re-read it in the
        /// new units.
        /// </summary>
        public void OnLengthUnitsChanged()
        {
            RaisePropertyChanged(() => Offset);
        }

        public RelayCommand<DuplicateOffsetPreset> RemoveCommand { get; set; }

        /// <summary>
        /// The same stored value prints differently after a unit switch, because both the converter
        /// and the format are read at call time.
        /// </summary>
        public override string ToString()
        {
            var converter = LengthUnitsConverter.CurrentConverter;
            var offset = converter.FromNative(_offset);
            return offset.ToString(LengthUnitsConverter.GetFormat());
        }
    }
}
