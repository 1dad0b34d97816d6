/*
 * Holds the text creation tool's settings: the text to place, its height and its rotation, plus an
 * update flag for each of these three values. Every property writes through the base class's Set
 * helper. The static constructor fixes a default for every value. It also pairs each private field
 * with an AtomicElement that carries the field's name, that default, and a version 1 reader and
 * builder keyed by an XML name from ToolSettingsXmlConstants.V0001. Instance fields start from
 * those defaults, and the XML builder and reader in this folder serialize version 1 of this class.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text
{
    /// <summary>
    /// This class provides settings for text element creating tool.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region Fields

        #region public members

        /// <summary>
        /// These static readonly fields have no initializers; the static constructor assigns all of
        /// them. The runtime runs it before any instance is created, so the instance field
        /// initializers below read the assigned defaults rather than null or zero.
        /// </summary>
        public static readonly string TextDefault;
        public static readonly AtomicElement<string> TextElement;
        public static readonly bool TextUpdateDefault;
        public static readonly AtomicElement<bool> TextUpdateElement;
        public static readonly double HeightDefault;
        public static readonly AtomicElement<double> HeightElement;
        public static readonly bool HeightUpdateDefault;
        public static readonly AtomicElement<bool> HeightUpdateElement;
        public static readonly double RotationDefault;
        public static readonly AtomicElement<double> RotationElement;
        public static readonly bool RotationUpdateDefault;
        public static readonly AtomicElement<bool> RotationUpdateElement;

        #endregion
        #region private members
        /// <summary>
        /// Each backing field starts at its matching static default, so a new instance has empty
        /// text, height 0.3 and rotation 0.0, with all three update flags true.
        /// </summary>
        private string _text = TextDefault;
        private bool _textUpdate = TextUpdateDefault;
        private double _height = HeightDefault;
        private bool _heightUpdate = HeightUpdateDefault;
        private double _rotation = RotationDefault;
        private bool _rotationUpdate = RotationUpdateDefault;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// This property provides UI Title for user controls.
        /// </summary>
        public override string Title => Quaneren.Presentation.Core.Properties.Resources.TextLabel;

        /// <summary>
        /// This property gets type of the tool.
        /// </summary>
        public override Type ToolType => typeof(Tool);

        /// <summary>
        /// This property gets category of the tool.
        /// </summary>
        public override string Category => Quaneren.Presentation.Core.Properties.Resources.CreateGroupLabel;

        #region public members

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get { return _text; }
            // Writes go through the base class's Set helper, with the property as an expression
            // and the field by ref, rather than assigning _text directly; the other five setters
            // follow the same pattern.
            set { Set(() => Text, ref _text, value); }
        }

        /// <summary>
        /// Gets or sets whether the text is updated.
        /// </summary>
        public bool TextUpdate
        {
            get { return _textUpdate; }
            set { Set(() => TextUpdate, ref _textUpdate, value); }
        }

        /// <summary>
        /// Gets or sets the text height.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set { Set(() => Height, ref _height, value); }
        }

        /// <summary>
        /// Gets or sets whether the height is updated.
        /// </summary>
        public bool HeightUpdate
        {
            get { return _heightUpdate; }
            set { Set(() => HeightUpdate, ref _heightUpdate, value); }
        }

        /// <summary>
        /// Gets or sets the text rotation.
        /// </summary>
        public double Rotation
        {
            get { return _rotation; }
            set { Set(() => Rotation, ref _rotation, value); }
        }

        /// <summary>
        /// Gets or sets whether the rotation is updated.
        /// </summary>
        public bool RotationUpdate
        {
            get { return _rotationUpdate; }
            set { Set(() => RotationUpdate, ref _rotationUpdate, value); }
        }

        #endregion

        #endregion

        #region Constructors
        static ToolSettings()
        {
            TextDefault = "";
            // nameof(_text) passes the private field's name, not the property's, so renaming the
            // field changes the name given to this element; the version 1 entry reads the value as
            // a string and builds it unchanged.
            TextElement = new AtomicElement<string>(nameof(_text), TextDefault,
                    new AtomicVersion<string>(1, ToolSettingsXmlConstants.V0001.Text,
                        AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
            TextUpdateDefault = true;
            TextUpdateElement = new AtomicElement<bool>(nameof(_textUpdate), TextUpdateDefault,
                    new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.TextUpdate,
                        AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

            // Height defaults to 0.3, with no unit stated here; its descriptor reads the value as
            // a double from the V0001 Height XML name.
            HeightDefault = 0.3;
            HeightElement = new AtomicElement<double>(nameof(_height), HeightDefault,
                    new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Height,
                        AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
            HeightUpdateDefault = true;
            HeightUpdateElement = new AtomicElement<bool>(nameof(_heightUpdate), HeightUpdateDefault,
                    new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.HeightUpdate,
                        AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

            // Rotation starts at 0.0; like the others, its only descriptor version is 1, matching
            // the single version handled by the XML builder and reader.
            RotationDefault = 0.0;
            RotationElement = new AtomicElement<double>(nameof(_rotation), RotationDefault,
                    new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Rotation,
                        AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
            RotationUpdateDefault = true;
            RotationUpdateElement = new AtomicElement<bool>(nameof(_rotationUpdate), RotationUpdateDefault,
                    new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RotationUpdate,
                        AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        }
        #endregion

        #region Methods
        #endregion
    }
}
