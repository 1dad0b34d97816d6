namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    #region Using Directives
    using Quaneren.Core;
    using Quaneren.Core.Serialization;
    using Quaneren.Presentation.Core.Tools;

    using System;
    using System.Reflection;
    #endregion Using Directives

    /// <summary>
    ///     The settings for <see cref="MirrorTool"/>.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class MirrorToolSettings : EditingToolSettings
    {
        #region Constants
        /// <summary>
        ///     The default <see cref="IsChangingMirrorElementToReference"/>.
        /// </summary>
        public static readonly bool IsChangingMirrorElementToReferenceDefault =
            true;

        /// <summary>
        ///     The atomic element for <see cref="IsChangingMirrorElementToReference"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsChangingMirrorElementToReferenceElement =
            new AtomicElement<bool>(
                nameof(_isChangingMirrorElementToReference),
                IsChangingMirrorElementToReferenceDefault,
                new AtomicVersion<bool>(
                    1,
                    MirrorToolSettingsXml.Constants.V0001.IsChangingMirrorElementToReference,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="IsReversingContinuousElements"/>.
        /// </summary>
        public static readonly bool IsReversingContinuousElementsDefault =
            false;

        /// <summary>
        ///     The atomic element for <see cref="IsReversingContinuousElements"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsReversingContinuousElementsElement =
            new AtomicElement<bool>(
                nameof(_isReversingContinuousElements),
                IsReversingContinuousElementsDefault,
                new AtomicVersion<bool>(
                    1,
                    MirrorToolSettingsXml.Constants.V0001.IsReversingContinuousElements,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));
        #endregion Constants

        #region Fields
        /// <summary>
        ///     The backing field for <see cref="IsChangingMirrorElementToReference"/>.
        /// </summary>
        private bool _isChangingMirrorElementToReference =
            IsChangingMirrorElementToReferenceDefault;

        /// <summary>
        ///     The backing field for <see cref="IsReversingContinuousElements"/>.
        /// </summary>
        private bool _isReversingContinuousElements =
            IsReversingContinuousElementsDefault;
        #endregion Fields

        #region Properties
        /// <summary>
        /// <see cref="EditingToolSettings.ToolType"/> implementation.
        /// </summary>
        public override Type ToolType =>
            typeof(MirrorTool);

        /// <summary>
        ///     Gets or sets a flag indicating whether to change the mirror element to a
        ///     reference during mirroring.
        /// </summary>
        public bool IsChangingMirrorElementToReference
        {
            // Reads the backing field straight away; the value starts as
            // IsChangingMirrorElementToReferenceDefault and changes only through the setter below.
            get => this._isChangingMirrorElementToReference;
            // Set stores the value and raises a change notice for the user interface; the field
            // name must keep matching the nameof used by
            // IsChangingMirrorElementToReferenceElement, or saving and loading lose track of it.
            set => this.Set(
                () => this.IsChangingMirrorElementToReference,
                ref this._isChangingMirrorElementToReference,
                value);
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether continuous elements should be
        ///     reversed as well.
        /// </summary>
        public bool IsReversingContinuousElements
        {
            // Starts as IsReversingContinuousElementsDefault, which is false, so continuous
            // elements are left as they are unless the user turns this on.
            get => this._isReversingContinuousElements;
            // The field name is tied to IsReversingContinuousElementsElement through nameof, so
            // renaming the field renames the saved key the element uses.
            set => this.Set(
                () => this.IsReversingContinuousElements,
                ref this._isReversingContinuousElements,
                value);
        }
        #endregion Properties
    }
}
