/*
 * Persistent settings for the selector tool. Each of the five values has a public default and a
 * serialization element that ties the private field's name to a version-1 XML name, reader and
 * builder. Setters go through Set with the matching property expression, and
 * DisableUnsearchableEntityTypes also raises its own change event. ToolType links these settings
 * to SelectorTool, which reads EntityDetectionRange for its selection assistant.
 */
using System;
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Selectors
{
    [Obfuscation(Exclude = true)]
    public class SelectorToolSettings : EditingToolSettings
    {
        public static readonly bool EnableElementExplorerDefault = true;
        /// <summary>
        /// Each element is named with nameof of its private field, so renaming
        /// _enableElementExplorer, or any field below, also changes that element's name.
        /// </summary>
        public static readonly AtomicElement<bool> EnableElementExplorerElement = new AtomicElement<bool>(
            nameof(_enableElementExplorer), 
            EnableElementExplorerDefault,
            new AtomicVersion<bool>(1, SelectorToolSettingsXml.Constants.V0001.EnableElementExplorer, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default for the range the selector tool passes to its selection assistant; the code
        /// gives no unit.
        /// </summary>
        public static readonly double EntityDetectionRangeDefault = 20.0;
        public static readonly AtomicElement<double> EntityDetectionRangeElement = new AtomicElement<double>(
            nameof(_entityDetectionRange),
            EntityDetectionRangeDefault,
            new AtomicVersion<double>(1, SelectorToolSettingsXml.Constants.V0001.EntityDetectionRange, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly bool DisableUnsearchableEntityTypesDefault = true;
        public static readonly AtomicElement<bool> DisableUnsearchableEntityTypesElement	= new AtomicElement<bool>(
            nameof(_disableUnsearchableEntityTypes),
            DisableUnsearchableEntityTypesDefault,
            new AtomicVersion<bool>(1, SelectorToolSettingsXml.Constants.V0001.DisableUnsearchableEntityTypes, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        
        public static readonly bool IsSelectingGeometryPointsEnabledDefault = true;
        public static readonly AtomicElement<bool> IsSelectingGeometryPointsEnabledElement = new AtomicElement<bool>(
            nameof(_isSelectingGeometryPointsEnabled),
            IsSelectingGeometryPointsEnabledDefault,
            new AtomicVersion<bool>(1, SelectorToolSettingsXml.Constants.V0001.IsSelectingGeometryPointsEnabled, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly bool IsSelectingNotchPointsEnabledDefault = true;
        public static readonly AtomicElement<bool> IsSelectingNotchPointsEnabledElement = new AtomicElement<bool>(
            nameof(_isSelectingNotchPointsEnabled),
            IsSelectingNotchPointsEnabledDefault,
            new AtomicVersion<bool>(1, SelectorToolSettingsXml.Constants.V0001.IsSelectingNotchPointsEnabled, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Fields start at their defaults, so a new instance matches the element defaults before
        /// any stored values are read.
        /// </summary>
        private bool _enableElementExplorer = EnableElementExplorerDefault;

        private double _entityDetectionRange = EntityDetectionRangeDefault;

        private bool _disableUnsearchableEntityTypes = DisableUnsearchableEntityTypesDefault;

        private bool _isSelectingGeometryPointsEnabled = IsSelectingGeometryPointsEnabledDefault;

        private bool _isSelectingNotchPointsEnabled = IsSelectingNotchPointsEnabledDefault;

        #region Properties

        /// <summary>
        /// Associates these settings with SelectorTool, whose
        /// GetSettings&lt;SelectorToolSettings&gt; calls read them.
        /// </summary>
        public override Type ToolType => typeof(SelectorTool);

        public bool EnableElementExplorer
        {
            get => _enableElementExplorer;
            set => Set(() => EnableElementExplorer, ref _enableElementExplorer, value);
        }

        public double EntityDetectionRange
        {
            get => _entityDetectionRange;
            set => Set(() => EntityDetectionRange, ref _entityDetectionRange, value);
        }

        /// <summary>
        /// Raised by the DisableUnsearchableEntityTypes setter.
        /// </summary>
        public event EventHandler DisableUnsearchableEntityTypesChanged;

        public bool DisableUnsearchableEntityTypes
        {
            get => _disableUnsearchableEntityTypes;
            set
            {
                // The event fires after Set on every assignment, including one that passes the
                // current value, because nothing here checks whether Set changed the field.
                Set(() => DisableUnsearchableEntityTypes, ref _disableUnsearchableEntityTypes, value);

                DisableUnsearchableEntityTypesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        public bool IsSelectingGeometryPointsEnabled
        {
            get => _isSelectingGeometryPointsEnabled;
            set => Set(() => IsSelectingGeometryPointsEnabled, ref _isSelectingGeometryPointsEnabled, value);
        }

        public bool IsSelectingNotchPointsEnabled
        {
            get => _isSelectingNotchPointsEnabled;
            set => Set(() => IsSelectingNotchPointsEnabled, ref _isSelectingNotchPointsEnabled, value);
        }

        #endregion
    }
}
