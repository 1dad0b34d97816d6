/*
 * Holds the settings of the text creation tool: the text, its placement, the font,
 * character-element options and clearing after creation. Each property writes its private field
 * through the inherited Set with a lambda naming the property. A few setters first adjust the
 * value: Height has a floor, and FontSize passes through MinMax. The four font-flag properties
 * have no fields of their own. They read and rewrite FontStyle through its setter. Every stored
 * setting has a static default and a version-1 AtomicElement that pairs the field name with an XML
 * constant, a reader and a builder. FontFamilyNames is computed on each read and has no field or
 * element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class TextCreationToolSettings : EditingToolSettings
    {
        /// <summary>
        /// Ties these settings to TextCreationTool by type; no tool instance is created or held
        /// here.
        /// </summary>
        public override Type ToolType { get { return typeof(TextCreationTool); } }

        public string Text
        {
            get { return _text; }
            set { Set(() => Text, ref _text, value); }
        }

        public double Height
        {
            get { return _height; }
            // Math.Max sets a floor of 1/16 = 0.0625. A value of 0.01 is stored as 0.0625, while
            // 0.3 is stored as 0.3. Math.Max returns NaN when given NaN, so NaN is not caught by
            // this floor. The field initializer skips this setter, but HeightDefault of 0.30 is
            // already above the floor.
            set { Set(() => Height, ref _height, Math.Max(value, 1.0 / 16)); }
        }

        public double Rotation
        {
            get { return _rotation; }
            set { Set(() => Rotation, ref _rotation, value); }
        }

        public bool TangentToElement
        {
            get { return _tangentToElement; }
            set { Set(() => TangentToElement, ref _tangentToElement, value); }
        }

        public bool IsUsingSystemFont
        {
            get { return _isUsingSystemFont; }
            set { Set(() => IsUsingSystemFont, ref _isUsingSystemFont, value); }
        }

        /// <summary>
        /// Each read builds a new InstalledFontCollection and takes its Families at once. The
        /// Select and OrderBy run lazily, only when the caller enumerates the result. Names are
        /// sorted with the default string comparer. This list is not stored, and no AtomicElement
        /// exists for it.
        /// </summary>
        public IEnumerable<string> FontFamilyNames
        {
            get
            {
                return new InstalledFontCollection().Families
                    .Select(f => f.Name)
                    .OrderBy(n => n);
            }
        }

        public string FontFamilyName
        {
            get { return _fontFamilyName; }
            // The name is stored as given. Nothing here checks it against FontFamilyNames, so an
            // uninstalled family name or null passes straight to Set.
            set { Set(() => FontFamilyName, ref _fontFamilyName, value); }
        }

        public float FontSize
        {
            get { return _fontSize; }
            // The value is shaped by MinMax with bounds 36 and 100000 before it reaches Set. The
            // lower bound is the same number as FontSizeDefault, so the initial field value agrees
            // with it even though the initializer bypasses this setter.
            set { Set(() => FontSize, ref _fontSize, value.MinMax(36f, 100000f)); }
        }

        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set { Set(() => FontStyle, ref _fontStyle, value); }
        }

        /// <summary>
        /// This and the next three properties store nothing themselves. The getter tests one flag
        /// of _fontStyle. The setter builds a new style and assigns it through FontStyle, so only
        /// FontStyle is passed to Set. For example, with Bold|Italic (1|2 = 3), setting false gives
        /// 3 &amp; ~1 = 2 (Italic only). Setting true on a style that already has Bold gives the
        /// same value back.
        /// </summary>
        public bool IsFontBold
        {
            get { return _fontStyle.HasFlag(FontStyle.Bold); }
            set { FontStyle = value ? _fontStyle | FontStyle.Bold : _fontStyle & ~FontStyle.Bold; }
        }

        public bool IsFontItalic
        {
            get { return _fontStyle.HasFlag(FontStyle.Italic); }
            set { FontStyle = value ? _fontStyle | FontStyle.Italic : _fontStyle & ~FontStyle.Italic; }
        }

        public bool IsFontUnderline
        {
            get { return _fontStyle.HasFlag(FontStyle.Underline); }
            set { FontStyle = value ? _fontStyle | FontStyle.Underline : _fontStyle & ~FontStyle.Underline; }
        }

        public bool IsFontStrikeout
        {
            get { return _fontStyle.HasFlag(FontStyle.Strikeout); }
            set { FontStyle = value ? _fontStyle | FontStyle.Strikeout : _fontStyle & ~FontStyle.Strikeout; }
        }

        public double FontScaleX
        {
            get { return _fontScaleX; }
            set { Set(() => FontScaleX, ref _fontScaleX, value); }
        }

        public double FontScaleY
        {
            get { return _fontScaleY; }
            set { Set(() => FontScaleY, ref _fontScaleY, value); }
        }

        public bool IsCreatingCharacterElements
        {
            get { return _isCreatingCharacterElements; }
            set { Set(() => IsCreatingCharacterElements, ref _isCreatingCharacterElements, value); }
        }
        
        public bool IsRotatingCharacterElementsByCentroid
        {
            get { return _isRotatingCharacterElementsByCentroid; }
            set { Set(() => IsRotatingCharacterElementsByCentroid, ref _isRotatingCharacterElementsByCentroid, value); }
        }

        public bool IsClearingTextOnCreation
        {
            get { return _isClearingTextOnCreation; }
            set { Set(() => IsClearingTextOnCreation, ref _isClearingTextOnCreation, value); }
        }

        /// <summary>
        /// All fields start from the static defaults below, which exist before any instance does.
        /// These values do not pass through the setters, so the Height floor and the FontSize
        /// bounds are not applied to them.
        /// </summary>
        private string _text = TextDefault;
        private double _height = HeightDefault;
        private double _rotation = RotationDefault;
        private bool _tangentToElement = TangentToElementDefault;
        private bool _isUsingSystemFont = IsUsingSystemFontDefault;
        private string _fontFamilyName = FontFamilyNameDefault;
        private float _fontSize = FontSizeDefault;
        private FontStyle _fontStyle = FontStyleDefault;
        private double _fontScaleX = FontScaleXDefault;
        private double _fontScaleY = FontScaleYDefault;

        private bool _isCreatingCharacterElements = IsCreatingCharacterElementsDefault;
        private bool _isRotatingCharacterElementsByCentroid = IsRotatingCharacterElementsByCentroidDefault;
        private bool _isClearingTextOnCreation = IsClearingTextOnCreationDefault;

        #region Default Settings
        public static readonly string TextDefault = "";
        /// <summary>
        /// Static initializers run in textual order, so each default must be declared above its
        /// element. Moving an element above its default would make it capture null, 0 or false
        /// instead. The string argument repeats the private field's name and has to match it if the
        /// field is renamed.
        /// </summary>
        public static readonly AtomicElement<string> TextElement = new AtomicElement<string>
            ("_text", TextDefault,
            new AtomicVersion<string>(1, TextCreationToolSettingsXml.Constants.V0001.Text,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly double HeightDefault = 0.30;
        public static readonly AtomicElement<double> HeightElement = new AtomicElement<double>
            ("_height", HeightDefault,
            new AtomicVersion<double>(1, TextCreationToolSettingsXml.Constants.V0001.Height,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly double RotationDefault = 0.0;
        public static readonly AtomicElement<double> RotationElement = new AtomicElement<double>
            ("_rotation", RotationDefault,
            new AtomicVersion<double>(1, TextCreationToolSettingsXml.Constants.V0001.Rotation,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool TangentToElementDefault = true;
        public static readonly AtomicElement<bool> TangentToElementElement = new AtomicElement<bool>
            ("_tangentToElement", TangentToElementDefault,
            new AtomicVersion<bool>(1, TextCreationToolSettingsXml.Constants.V0001.TangentToElement,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool IsUsingSystemFontDefault = false;
        public static readonly AtomicElement<bool> IsUsingSystemFontElement = new AtomicElement<bool>
            ("_isUsingSystemFont", IsUsingSystemFontDefault,
            new AtomicVersion<bool>(1, TextCreationToolSettingsXml.Constants.V0001.IsUsingSystemFont,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly string FontFamilyNameDefault = "Arial";
        public static readonly AtomicElement<string> FontFamilyNameElement = new AtomicElement<string>
            ("_fontFamilyName", FontFamilyNameDefault,
            new AtomicVersion<string>(1, TextCreationToolSettingsXml.Constants.V0001.FontFamilyName,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            ));

        /// <summary>
        /// This equals the lower bound used in the FontSize setter, so the default lies within the
        /// setter's range.
        /// </summary>
        public static readonly float FontSizeDefault = 36f;
        public static readonly AtomicElement<float> FontSizeElement = new AtomicElement<float>
            ("_fontSize", FontSizeDefault,
            new AtomicVersion<float>(1, TextCreationToolSettingsXml.Constants.V0001.FontSize,
                AtomicReader.ReadAsFloat,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly FontStyle FontStyleDefault = FontStyle.Regular;
        /// <summary>
        /// The reader is the generic ReadAsEnum closed over FontStyle, so stored text is parsed
        /// back into the flags enum. Combined styles such as Bold|Italic go through the same
        /// element as single flags.
        /// </summary>
        public static readonly AtomicElement<FontStyle> FontStyleElement = new AtomicElement<FontStyle>
            ("_fontStyle", FontStyleDefault,
            new AtomicVersion<FontStyle>(1, TextCreationToolSettingsXml.Constants.V0001.FontStyle,
                AtomicReader.ReadAsEnum<FontStyle>,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly double FontScaleXDefault = 1.0;
        public static readonly AtomicElement<double> FontScaleXElement = new AtomicElement<double>
            ("_fontScaleX", FontScaleXDefault,
            new AtomicVersion<double>(1, TextCreationToolSettingsXml.Constants.V0001.FontScaleX,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly double FontScaleYDefault = 1.0;
        public static readonly AtomicElement<double> FontScaleYElement = new AtomicElement<double>
            ("_fontScaleY", FontScaleYDefault,
            new AtomicVersion<double>(1, TextCreationToolSettingsXml.Constants.V0001.FontScaleY,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool IsCreatingCharacterElementsDefault = false;
        public static readonly AtomicElement<bool> IsCreatingCharacterElementsElement = new AtomicElement<bool>
            ("_isCreatingCharacterElements", IsCreatingCharacterElementsDefault,
            new AtomicVersion<bool>(1, TextCreationToolSettingsXml.Constants.V0001.IsCreatingCharacterElements,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool IsRotatingCharacterElementsByCentroidDefault = false;
        public static readonly AtomicElement<bool> IsRotatingCharacterElementsByCentroidElement = new AtomicElement<bool>
            ("_isRotatingCharacterElementsByCentroid", IsRotatingCharacterElementsByCentroidDefault,
            new AtomicVersion<bool>(1, TextCreationToolSettingsXml.Constants.V0001.IsRotatingCharacterElementsByCentroid,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool IsClearingTextOnCreationDefault = true;
        public static readonly AtomicElement<bool> IsClearingTextOnCreationElement = new AtomicElement<bool>
            ("_isClearingTextOnCreation", IsClearingTextOnCreationDefault,
            new AtomicVersion<bool>(1, TextCreationToolSettingsXml.Constants.V0001.IsClearingTextOnCreation,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));
        #endregion
    }
}
