using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.ThemeEditor.Swatches
{
    /// <summary>
    /// Collection of color swatch presets.
    /// </summary>
    public class ColorSwatchPresetCollection : ObservableCollection<ColorSwatchPreset> { }

    /// <summary>    
    /// Preset for color swatch.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ColorSwatchPreset : Preset
    {
        /// <summary>    
        /// Initialization with name, and color.
        /// </summary>
        public ColorSwatchPreset(string name, Color color)
            : base(name)
        {
            Color = color;
        }

        public Color Color { get; }
        /// <summary>
        /// Creates a new brush on every read rather than caching one.
        /// </summary>
        public Brush Brush => new SolidColorBrush(Color);
        /// <summary>
        /// Uses the same hex form that CopyHexCode puts on the clipboard, so the shown text matches
        /// what is copied.
        /// </summary>
        public string Details => Color.GetHexCode();

        private void CopyHexCode()
        {
            // Sets the clipboard as Unicode text.
            ClipboardEx.SetText(Color.GetHexCode(), TextDataFormat.UnicodeText);
        }

        public RelayCommand CopyHexCodeCommand
        {
            get { return _copyHexCodeCommand ?? (_copyHexCodeCommand = new RelayCommand(CopyHexCode)); }
        }

        private RelayCommand _copyHexCodeCommand;
    }


    /// <summary>
    /// Dictionary from color theme to color swatch preset collection.
    /// </summary>
    public class ColorSwatchPresetDictionary : Dictionary<UniformTheme, ColorSwatchPresetCollection> { }
}
