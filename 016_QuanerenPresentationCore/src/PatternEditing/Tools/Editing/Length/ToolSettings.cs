/*
 * Holds the options of the length-setting editing tool: one percentage, LengthPercent, with a
 * default of 100, and six on/off flags. Each option follows the same pattern: a static default, a
 * static AtomicElement that describes how the option is named, versioned, read and built in XML,
 * and a private field with a property that starts at that default. The string that opens each
 * AtomicElement matches its backing field's name letter for letter, so renaming one without the
 * other breaks that match. Every element currently declares only version 1, with a name taken from
 * ToolSettingsXmlConstants.V0001.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
using System;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Length
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region Identification
        /// <summary>
        /// The title text comes from the resource table, so it is not fixed in code.
        /// </summary>
        public override string Title => Quaneren.Presentation.Core.Properties.Resources.SetLengthLabel;
        /// <summary>
        /// Ties these settings to the Tool type in the same namespace.
        /// </summary>
        public override Type ToolType => typeof(Tool);
        #endregion

        #region Category
        /// <summary>
        /// The category label also comes from resources.
        /// </summary>
        public override string Category => Quaneren.Presentation.Core.Properties.Resources.Editing;
        #endregion

        #region LengthPercent

        /// <summary>
        /// The same value seeds both the backing field and the XML element description below.
        /// </summary>
        public static readonly double LengthPercentDefault = 100;
        /// <summary>
        /// Describes how LengthPercent is serialised: the backing field name, the default, and one
        /// version 1 entry that gives the XML name constant, a double reader and an as-is builder.
        /// </summary>
        public static readonly AtomicElement<double> LengthPercentElement = new AtomicElement<double>(
            "_lengthPercent", LengthPercentDefault,
            new AtomicVersion<double>(
                1, ToolSettingsXmlConstants.V0001.LengthPercent, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Starts at the same default that the XML element declares, so a new instance matches that
        /// description.
        /// </summary>
        private double _lengthPercent = LengthPercentDefault;
        public double LengthPercent
        {
            get => _lengthPercent;
            // Assignments go through the base class Set helper, which receives the property as an
            // expression and the field by reference, instead of writing the field directly.
            set => Set(() => LengthPercent, ref _lengthPercent, value);
        }
        #endregion

        #region LengthPercentUpdate

        public static readonly bool LengthPercentUpdateDefault = true;
        /// <summary>
        /// Same pattern as LengthPercentElement, but the value is read as a boolean.
        /// </summary>
        public static readonly AtomicElement<bool> LengthPercentUpdateElement = new AtomicElement<bool>(
            "_lengthPercentUpdate", LengthPercentUpdateDefault,
            new AtomicVersion<bool>(
                1, ToolSettingsXmlConstants.V0001.LengthPercentUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _lengthPercentUpdate = LengthPercentUpdateDefault;
        public bool LengthPercentUpdate
        {
            get => _lengthPercentUpdate;
            set => Set(() => LengthPercentUpdate, ref _lengthPercentUpdate, value);
        }
        #endregion

        #region ExtendStart

        public static readonly bool ExtendStartDefault = true;
        public static readonly AtomicElement<bool> ExtendStartElement = new AtomicElement<bool>(
            "_extendStart", ExtendStartDefault,
            new AtomicVersion<bool>(
                1, ToolSettingsXmlConstants.V0001.ExtendStart, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _extendStart = ExtendStartDefault;
        public bool ExtendStart
        {
            get => _extendStart;
            set => Set(() => ExtendStart, ref _extendStart, value);
        }
        #endregion

        #region ExtendEnd

        /// <summary>
        /// Unlike ExtendStart, this flag starts false, so by default only the start flag is on.
        /// </summary>
        public static readonly bool ExtendEndDefault = false;
        public static readonly AtomicElement<bool> ExtendEndElement = new AtomicElement<bool>(
            "_extendEnd", ExtendEndDefault,
            new AtomicVersion<bool>(
                1, ToolSettingsXmlConstants.V0001.ExtendEnd, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _extendEnd = ExtendEndDefault;
        public bool ExtendEnd
        {
            get => _extendEnd;
            set => Set(() => ExtendEnd, ref _extendEnd, value);
        }
        #endregion

        #region ExtendUpdate

        public static readonly bool ExtendUpdateDefault = true;
        public static readonly AtomicElement<bool> ExtendUpdateElement = new AtomicElement<bool>(
            "_extendUpdate", ExtendUpdateDefault,
            new AtomicVersion<bool>(
                1, ToolSettingsXmlConstants.V0001.ExtendUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _extendUpdate = ExtendUpdateDefault;
        public bool ExtendUpdate
        {
            get => _extendUpdate;
            set => Set(() => ExtendUpdate, ref _extendUpdate, value);
        }
        #endregion

        #region StayConnected

        public static readonly bool StayConnectedDefault = true;
        public static readonly AtomicElement<bool> StayConnectedElement = new AtomicElement<bool>(
            "_stayConnected", StayConnectedDefault,
            new AtomicVersion<bool>(
                1, ToolSettingsXmlConstants.V0001.StayConnected, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _stayConnected = StayConnectedDefault;
        public bool StayConnected
        {
            get => _stayConnected;
            set => Set(() => StayConnected, ref _stayConnected, value);
        }
        #endregion

        #region StayConnectedUpdate

        public static readonly bool StayConnectedUpdateDefault = true;
        public static readonly AtomicElement<bool> StayConnectedUpdateElement = new AtomicElement<bool>(
            "_stayConnectedUpdate", StayConnectedUpdateDefault,
            new AtomicVersion<bool>(
                1, ToolSettingsXmlConstants.V0001.StayConnectedUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _stayConnectedUpdate = StayConnectedUpdateDefault;
        public bool StayConnectedUpdate
        {
            get => _stayConnectedUpdate;
            set => Set(() => StayConnectedUpdate, ref _stayConnectedUpdate, value);
        }
        #endregion
    }
}
