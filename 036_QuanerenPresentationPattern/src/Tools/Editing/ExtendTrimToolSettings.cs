namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    #region Using Directives
    using Quaneren.Core.Serialization;
    using Quaneren.Presentation.Core.Tools;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using System;
    using System.Linq;
    using System.Reflection;
    #endregion Using Directives

    #region ExtendTrimSegmentTrimmingMode Enumerator
#if EXTEND_TRIM_OTHER_MODES // another version of the enum: the tool uses ExtendTrimSegmentTrimmingMode.cs
    // ==========================================================================================
    //                                      ExtendTrimSegmentTrimmingMode Enumerator
    // ==========================================================================================
    /// <summary>
    ///     The supported segment trimming modes for <see cref="ExtendTrimTool" />.
    /// </summary>
    public enum ExtendTrimSegmentTrimmingMode
    {
        /// <summary>
        ///     The selected intersection removes the portion of the segment between
        ///     the initial intersection and the selected intersection.
        /// </summary>
        BetweenIntersections,

        /// <summary>
        ///     The selected intersection removes the portion of the segment from the
        ///     beginning to the selected intersection.
        /// </summary>
        FromBeginningToIntersection,

        /// <summary>
        ///     The selected intersection removes the portion of the segment from the
        ///     selected intersection to the end.
        /// </summary>
        FromIntersectionToEnd,
    }
#endif
    #endregion ExtendTrimSegmentTrimmingMode Enumerator

    #region ExtendTrimToolSettings Class
    /// <summary>
    ///     The <see cref="ExtendTrimTool"/> settings.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ExtendTrimToolSettings : EditingToolSettings
    {
        #region Constants
        /// <summary>
        ///     The default <see cref="IsDirectionInvertingAllowed"/>.
        /// </summary>
        public static readonly bool IsDirectionInvertingAllowedDefault =
            false;

        /// <summary>
        ///     The atomic element for <see cref="IsDirectionInvertingAllowed"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsDirectionInvertingAllowedElement =
            new AtomicElement<bool>(
                nameof(_isDirectionInvertingAllowed),
                IsDirectionInvertingAllowedDefault,
                new AtomicVersion<bool>(
                    1,
                    ExtendTrimToolSettingsXml.Constants.V0001.IsDirectionInvertingAllowed,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="IsExtendingAllowed"/>.
        /// </summary>
        public static readonly bool IsExtendingAllowedDefault =
            true;

        /// <summary>
        ///     The atomic element for <see cref="IsExtendingAllowed"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsExtendingAllowedElement =
            new AtomicElement<bool>(
                nameof(_isExtendingAllowed),
                IsExtendingAllowedDefault,
                new AtomicVersion<bool>(
                    1,
                    ExtendTrimToolSettingsXml.Constants.V0001.IsExtendingAllowed,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="IsExtendingToRayAllowed"/>.
        /// </summary>
        public static readonly bool IsExtendingToRayAllowedDefault =
            false;

        /// <summary>
        ///     The atomic element for <see cref="IsExtendingToRayAllowed"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsExtendingToRayAllowedElement =
            new AtomicElement<bool>(
                nameof(_isExtendingToRayAllowed),
                IsExtendingToRayAllowedDefault,
                new AtomicVersion<bool>(
                    1,
                    ExtendTrimToolSettingsXml.Constants.V0001.IsExtendingToRayAllowed,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="IsTrimmingAllowed"/>.
        /// </summary>
        public static readonly bool IsTrimmingAllowedDefault =
            true;

        /// <summary>
        ///     The atomic element for <see cref="IsTrimmingAllowed"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsTrimmingAllowedElement =
            new AtomicElement<bool>(
                nameof(_isTrimmingAllowed),
                IsTrimmingAllowedDefault,
                new AtomicVersion<bool>(
                    1,
                    ExtendTrimToolSettingsXml.Constants.V0001.IsTrimmingAllowed,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="IsTrimmingToRayAllowed"/>.
        /// </summary>
        public static readonly bool IsTrimmingToRayAllowedDefault =
            false;

        /// <summary>
        ///     The atomic element for <see cref="IsTrimmingToRayAllowed"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsTrimmingToRayAllowedElement =
            new AtomicElement<bool>(
                nameof(_isTrimmingToRayAllowed),
                IsTrimmingToRayAllowedDefault,
                new AtomicVersion<bool>(
                    1,
                    ExtendTrimToolSettingsXml.Constants.V0001.IsTrimmingToRayAllowed,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="SegmentTrimmingMode"/>.
        /// </summary>
        public static readonly ExtendTrimSegmentTrimmingMode SegmentTrimmingModeDefault =
            ExtendTrimSegmentTrimmingMode.BetweenIntersections;

        /// <summary>
        ///     The atomic element for <see cref="SegmentTrimmingMode"/>.
        /// </summary>
        public static readonly AtomicElement<ExtendTrimSegmentTrimmingMode> SegmentTrimmingModeElement =
            new AtomicElement<ExtendTrimSegmentTrimmingMode>(
                nameof(_segmentTrimmingMode),
                SegmentTrimmingModeDefault,
                new AtomicVersion<ExtendTrimSegmentTrimmingMode>(
                    1,
                    ExtendTrimToolSettingsXml.Constants.V0001.SegmentTrimmingMode,
                    AtomicReader.ReadAsEnum<ExtendTrimSegmentTrimmingMode>,
                    AtomicBuilder.BuildAsIs));
        #endregion Constants

        #region Fields
        /// <summary>
        ///     The backing field for <see cref="IsDirectionInvertingAllowed"/>.
        /// </summary>
        private bool _isDirectionInvertingAllowed =
            IsDirectionInvertingAllowedDefault;

        /// <summary>
        ///     The backing field for <see cref="IsExtendingAllowed"/>.
        /// </summary>
        private bool _isExtendingAllowed =
            IsExtendingAllowedDefault;

        /// <summary>
        ///     The backing field for <see cref="IsExtendingToRayAllowed"/>.
        /// </summary>
        private bool _isExtendingToRayAllowed =
            IsExtendingToRayAllowedDefault;

        /// <summary>
        ///     The backing field for <see cref="IsTrimmingAllowed"/>.
        /// </summary>
        private bool _isTrimmingAllowed =
            IsTrimmingAllowedDefault;

        /// <summary>
        ///     The backing field for <see cref="IsTrimmingToRayAllowed"/>.
        /// </summary>
        private bool _isTrimmingToRayAllowed =
            IsTrimmingToRayAllowedDefault;

        /// <summary>
        ///     The backing field for <see cref="SegmentTrimmingMode"/>.
        /// </summary>
        private ExtendTrimSegmentTrimmingMode _segmentTrimmingMode =
            SegmentTrimmingModeDefault;
        #endregion Fields

        #region Properties
        /// <summary>
        /// <see cref="EditingToolSettings.ToolType"/> implementation.
        /// </summary>
        public override Type ToolType =>
            typeof(ExtendTrimTool);

        /// <summary>
        ///     Gets or sets a flag indicating whether direction inverting is allowed.
        /// </summary>
        public bool IsDirectionInvertingAllowed
        {
            // Starts as false; direction inverting is off until the user enables it.
            get => this._isDirectionInvertingAllowed;
            // Set raises a change notice so the bound panel controls update; renaming the backing
            // field also changes the name given to IsDirectionInvertingAllowedElement.
            set => this.Set(
                () => this.IsDirectionInvertingAllowed,
                ref this._isDirectionInvertingAllowed,
                value);
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether extending is allowed.
        /// </summary>
        public bool IsExtendingAllowed
        {
            // Extending is on by default, matching IsExtendingAllowedDefault.
            get => this._isExtendingAllowed;
            // Every property in this class follows the same pattern: the backing field name feeds
            // its atomic element through nameof, so the two must be renamed together.
            set => this.Set(
                () => this.IsExtendingAllowed,
                ref this._isExtendingAllowed,
                value);
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether extending to a ray is allowed.
        /// </summary>
        public bool IsExtendingToRayAllowed
        {
            // Off by default; this is read separately from IsExtendingAllowed, and nothing here
            // keeps the two consistent.
            get => this._isExtendingToRayAllowed;
            set => this.Set(
                () => this.IsExtendingToRayAllowed,
                ref this._isExtendingToRayAllowed,
                value);
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether trimming is allowed.
        /// </summary>
        public bool IsTrimmingAllowed
        {
            // Trimming is on by default, matching IsTrimmingAllowedDefault.
            get => this._isTrimmingAllowed;
            set => this.Set(
                () => this.IsTrimmingAllowed,
                ref this._isTrimmingAllowed,
                value);
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether trimming to a ray is allowed.
        /// </summary>
        public bool IsTrimmingToRayAllowed
        {
            // Off by default; this is independent of IsTrimmingAllowed within this class.
            get => this._isTrimmingToRayAllowed;
            set => this.Set(
                () => this.IsTrimmingToRayAllowed,
                ref this._isTrimmingToRayAllowed,
                value);
        }

        /// <summary>
        /// Gets or sets the <see cref="ExtendTrimSegmentTrimmingMode"/>.
        /// </summary>
        public ExtendTrimSegmentTrimmingMode SegmentTrimmingMode
        {
            // Defaults to BetweenIntersections; the saved value is read back as an enum, so
            // renaming a member of ExtendTrimSegmentTrimmingMode affects how stored settings load.
            get => this._segmentTrimmingMode;
            set => this.Set(
                () => this.SegmentTrimmingMode,
                ref this._segmentTrimmingMode,
                value);
        }
        #endregion Properties
    }
    #endregion ExtendTrimToolSettings Class
}
