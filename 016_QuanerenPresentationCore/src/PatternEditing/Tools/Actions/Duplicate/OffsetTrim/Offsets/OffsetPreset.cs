/*
 * Holds one named offset preset (a name, an HSL color and a numeric offset) as observable
 * settings, and persists those three values through version-1 atomic XML elements. Each property
 * setter goes through Set, so bound views are notified when a value changes. The color is edited
 * through a picker that is built on first use. Its accept and cancel commands hide the picker
 * through IsShowingColorPicker, and accept also writes the chosen color back into Color.
 * RemoveCommand is not created here; OffsetPresetContext assigns it so that each item can ask to
 * be removed from its list.
 */
using System;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.PatternEditing.Tools.Imaging;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class OffsetPreset : ToolSettingsBase
    {
        private bool _isShowingColorPicker;
        private ImageMarkerColorPicker _colorPicker;
        private string _name = NameDefault;
        private HSLColor _color = ColorDefault;
        private double _offset = OffsetDefault;

        public OffsetPreset() { }

        /// <summary>
        /// Rejects a null, empty or whitespace-only name with ArgumentException; color and offset
        /// are taken as given, and offset has no range check.
        /// </summary>
        public OffsetPreset(string name, HSLColor color, double offset)
        {
            if (string.IsNullOrWhiteSpace(name)) { throw new ArgumentException("Offset preset name is empty."); }
            _name = name;
            _color = color;
            _offset = offset;
        }

        /// <summary>
        /// Copies only name, color and offset; RemoveCommand, the picker and its visibility flag
        /// start fresh, so callers such as OffsetPresetContext set RemoveCommand themselves. A null
        /// preset throws on the first member access.
        /// </summary>
        public OffsetPreset(OffsetPreset preset)
        {
            _name = preset.Name;
            _color = preset.Color;
            _offset = preset._offset;
        }

        public override string Title { get { return "N/A"; } }

        public override Type ToolType { get { return null; } }
        public override string Category { get { return "N/A"; } }

        public static readonly string NameDefault = "Preset";

        /// <summary>
        /// Version 1 reads the name as a string and writes it back unchanged; the first argument
        /// names the backing field and the second is NameDefault.
        /// </summary>
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>
        (
            "_name",
            NameDefault,
            new[]
            {
                new AtomicVersion<string>
                (
                    1,
                    OffsetPresetXmlConstants.V0001.Name,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs
                )
            }
        );

        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }


        public static HSLColor ColorDefault = HSLColor.Red;

        public static readonly AtomicElement<HSLColor> ColorElement = new AtomicElement<HSLColor>
        (
               "_color",
               ColorDefault,
               new[]
                {
                    new AtomicVersion<HSLColor>
                    (
                        1,
                        OffsetPresetXmlConstants.V0001.Color,
                        HSLColorXmlReader.BuildObject,
                        HSLColorXmlBuilder.BuildElement
                    )
                }
        );

        public HSLColor Color
        {
            get { return _color; }
            set { Set(() => Color, ref _color, value); }
        }


        public static readonly double OffsetDefault = 0.0;

        public static readonly AtomicElement<double> OffsetElement = new AtomicElement<double>
        (
               "_offset",
               OffsetDefault,
               new[]
                {
                    new AtomicVersion<double>
                    (
                        1,
                        OffsetPresetXmlConstants.V0001.Offset,
                        AtomicReader.ReadAsDouble,
                        AtomicBuilder.BuildAsIs
                    )
                }
        );

        public double Offset
        {
            get { return _offset; }
            set { Set(() => Offset, ref _offset, value); }
        }


        public bool IsShowingColorPicker
        {
            get { return _isShowingColorPicker; }
            set { Set(() => IsShowingColorPicker, ref _isShowingColorPicker, value); }
        }

        /// <summary>
        /// Hides the picker before copying its selection into Color, so the change notification
        /// comes through the Color setter.
        /// </summary>
        private void AcceptColor()
        {
            IsShowingColorPicker = false;
            Color = ColorPicker.Selected;
        }

        private void CancelColor()
        {
            IsShowingColorPicker = false;
        }

        /// <summary>
        /// Tells listeners that Offset changed without altering its value.
        /// </summary>
        public void RaiseOffsetChanged()
        {
            RaisePropertyChanged(() => Offset);
        }

        /// <summary>
        /// Built on first access from whatever Color holds at that moment, then reused; the HSL
        /// color is explicitly converted to a WPF color, and the picker's accept and cancel
        /// commands call AcceptColor and CancelColor.
        /// </summary>
        public ImageMarkerColorPicker ColorPicker { get { return _colorPicker ?? (_colorPicker = new ImageMarkerColorPicker((System.Windows.Media.Color)Color, new RelayCommand(AcceptColor), new RelayCommand(CancelColor))); } }

        public RelayCommand<OffsetPreset> RemoveCommand { get; set; }
    }
}
