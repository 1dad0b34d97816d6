/*
 * Holds the six settings of the barcode creation tool. Each setting is a private field that starts
 * from a static default and is written through the inherited Set, which receives a lambda naming
 * the property and the field by reference. For every setting, a static AtomicElement pairs the
 * field's name and default with a version-1 entry: an XML name constant, a reader that parses the
 * stored text into the field's type, and a builder that passes the value on unchanged. ToolType
 * ties these settings to BarcodeCreationTool. No setter here alters the incoming value before
 * handing it to Set.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class BarcodeCreationToolSettings : EditingToolSettings
    {
        /// <summary>
        /// Links this settings object to the tool class it configures, as a Type rather than an
        /// instance, so no tool is created here.
        /// </summary>
        public override Type ToolType { get { return typeof(BarcodeCreationTool); } }

        public string Text
        {
            get { return _text; }
            // Each setter hands Set a property expression plus the backing field by reference
            // instead of assigning the field itself. Any logic on write therefore lives in the
            // inherited Set and is the same for all six properties.
            set { Set(() => Text, ref _text, value); }
        }

        public bool PrintWithText
        {
            get { return _printWithText; }
            set { Set(() => PrintWithText, ref _printWithText, value); }
        }

        public double Height
        {
            get { return _height; }
            // Height goes to Set as given. Unlike the text tool's Height, no lower bound is
            // applied, so zero or negative values reach Set unchanged.
            set { Set(() => Height, ref _height, value); }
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

        public bool IsClearingTextOnCreation
        {
            get { return _isClearingTextOnCreation; }
            set { Set(() => IsClearingTextOnCreation, ref _isClearingTextOnCreation, value); }
        }

        /// <summary>
        /// These initializers read the static defaults declared further down. Static fields are
        /// initialised before any instance exists, so the defaults are already set here. Because
        /// these values bypass the setters, the starting state never goes through Set.
        /// </summary>
        private string _text = TextDefault;
        private bool _printWithText = PrintWithTextDefault;
        private double _height = HeightDefault;
        private double _rotation = RotationDefault;
        private bool _tangentToElement = TangentToElementDefault;
        private bool _isClearingTextOnCreation = IsClearingTextOnCreationDefault;

        #region Default Settings
        public static readonly string TextDefault = "";
        /// <summary>
        /// The first argument repeats the private field's name as a string, so renaming the field
        /// leaves it out of step. Static initializers run in textual order, and TextDefault is
        /// declared just above, so the element captures the real default. If this line moved above
        /// TextDefault, it would capture null.
        /// </summary>
        public static readonly AtomicElement<string> TextElement = new AtomicElement<string>
            ("_text", TextDefault,
            new AtomicVersion<string>(1, BarcodeCreationToolSettingsXml.Constants.V0001.Text,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool PrintWithTextDefault = false;
        public static readonly AtomicElement<bool> PrintWithTextElement = new AtomicElement<bool>
            ("_printWithText", PrintWithTextDefault,
            new AtomicVersion<bool>(1, BarcodeCreationToolSettingsXml.Constants.V0001.PrintWithText,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly double HeightDefault = 0.50;
        public static readonly AtomicElement<double> HeightElement = new AtomicElement<double>
            ("_height", HeightDefault,
            new AtomicVersion<double>(1, BarcodeCreationToolSettingsXml.Constants.V0001.Height,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly double RotationDefault = 0.0;
        public static readonly AtomicElement<double> RotationElement = new AtomicElement<double>
            ("_rotation", RotationDefault,
            new AtomicVersion<double>(1, BarcodeCreationToolSettingsXml.Constants.V0001.Rotation,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool TangentToElementDefault = true;
        public static readonly AtomicElement<bool> TangentToElementElement = new AtomicElement<bool>
            ("_tangentToElement", TangentToElementDefault,
            new AtomicVersion<bool>(1, BarcodeCreationToolSettingsXml.Constants.V0001.TangentToElement,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));

        public static readonly bool IsClearingTextOnCreationDefault = true;
        public static readonly AtomicElement<bool> IsClearingTextOnCreationElement = new AtomicElement<bool>
            ("_isClearingTextOnCreation", IsClearingTextOnCreationDefault,
            new AtomicVersion<bool>(1, BarcodeCreationToolSettingsXml.Constants.V0001.IsClearingTextOnCreation,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            ));
        #endregion
    }
}
