namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    #region Using Directives
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Core.Plotting;
    using Quaneren.Core.Serialization;
    using Quaneren.Presentation.Core.Data;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Tools;

    using GalaSoft.MvvmLight;

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    #endregion Using Directives

    #region Enumerations
    #region PointAtDistanceToolDatum Enumerator
    // ==========================================================================================
    //                                      PointAtDistanceToolDatum Enumerator
    // ==========================================================================================
    /// <summary>
    ///     The supported datum positions for <see cref="PointAtDistanceTool"/>.
    /// </summary>
    public enum PointAtDistanceToolDatum
    {
        /// <summary>
        ///     A point will be put at the start and at the end of a sketch element.
        /// </summary>
        StartAndEnd,

        /// <summary>
        ///     Points will be put at a distance from the start of a sketch element.
        /// </summary>
        Start,

        /// <summary>
        ///     Points will be put at a distance from the end of a sketch element.
        /// </summary>
        End,
    }
    #endregion PointAtDistanceToolDatum Enumerator
    #endregion Enumerations

    #region PointAtDistanceToolSettings Class
    /// <summary>
    ///     The <see cref="PointAtDistanceTool"/> settings.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class PointAtDistanceToolSettings : EditingToolSettings
    {
        #region Constants
        /// <summary>
        ///     The default <see cref="Distance"/>.
        /// </summary>
        public static readonly string DistanceDefault =
            "0.000";

        /// <summary>
        ///     The atomic element for <see cref="Distance"/>.
        /// </summary>
        public static readonly AtomicElement<string> DistanceElement =
            new AtomicElement<string>(
                nameof(_distance),
                DistanceDefault,
                new AtomicVersion<string>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.Distance,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="DistanceUnits"/>.
        /// </summary>
        public static readonly DistanceUnits DistanceUnitsDefault =
            DistanceUnits.Native;

        /// <summary>
        ///     The atomic element for <see cref="DistanceUnits"/>.
        /// </summary>
        public static readonly AtomicElement<DistanceUnits> DistanceUnitsElement =
            new AtomicElement<DistanceUnits>(
                nameof(_distanceUnits),
                DistanceUnitsDefault,
                new AtomicVersion<DistanceUnits>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.DistanceUnits,
                    AtomicReader.ReadAsEnum<DistanceUnits>,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="PointAtDistanceToolDatum"/>.
        /// </summary>
        public static readonly PointAtDistanceToolDatum DatumDefault =
            PointAtDistanceToolDatum.Start;

        /// <summary>
        ///     The atomic element for <see cref="Datum"/>.
        /// </summary>
        public static readonly AtomicElement<PointAtDistanceToolDatum> DatumElement =
            new AtomicElement<PointAtDistanceToolDatum>(
                nameof(_datum),
                DatumDefault,
                new AtomicVersion<PointAtDistanceToolDatum>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.Datum,
                    AtomicReader.ReadAsEnum<PointAtDistanceToolDatum>,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="IsRepeating"/>.
        /// </summary>
        public static readonly bool IsRepeatingDefault =
            false;

        /// <summary>
        ///     The atomic element for <see cref="IsRepeating"/>.
        /// </summary>
        public static readonly AtomicElement<bool> IsRepeatingElement =
            new AtomicElement<bool>(
                nameof(_isRepeating),
                IsRepeatingDefault,
                new AtomicVersion<bool>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.IsRepeating,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="OverrideInheritingPlottingTool"/>.
        /// </summary>
        public static readonly bool OverrideInheritingPlottingToolDefault =
            false;

        /// <summary>
        ///     The atomic element for <see cref="OverrideInheritingPlottingTool"/>.
        /// </summary>
        public static readonly AtomicElement<bool> OverrideInheritingPlottingToolElement =
            new AtomicElement<bool>(
                nameof(_overrideInheritingPlottingTool),
                OverrideInheritingPlottingToolDefault,
                new AtomicVersion<bool>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.OverrideInheritingPlottingTool,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The atomic element for <see cref="PointToolReference"/>.
        /// </summary>
        public static readonly AtomicElement<ToolReference> PointToolReferenceElement =
            new AtomicElement<ToolReference>(
                nameof(_pointToolReference),
                () => PointToolReferenceDefault,
                new AtomicVersion<ToolReference>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.PointToolReference,
                    ToolReferenceXml.ObjectBuilder.BuildObject,
                    ToolReferenceXml.ElementBuilder.BuildElement));

        /// <summary>
        ///     The default <see cref="PointLabel"/>.
        /// </summary>
        public static readonly string PointLabelDefault =
            string.Empty;

        /// <summary>
        ///     The atomic element for <see cref="PointLabel"/>.
        /// </summary>
        public static readonly AtomicElement<string> PointLabelElement =
            new AtomicElement<string>(
                nameof(_pointLabel),
                PointLabelDefault,
                new AtomicVersion<string>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.PointLabel,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="PointRadius"/>.
        /// </summary>
        public static readonly double PointRadiusDefault =
            0.25;

        /// <summary>
        ///     The atomic element for <see cref="PointRadius"/>.
        /// </summary>
        public static readonly AtomicElement<double> PointRadiusElement =
            new AtomicElement<double>(
                nameof(_pointRadius),
                PointRadiusDefault,
                new AtomicVersion<double>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.PointRadius,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs));

        /// <summary>
        ///     The default <see cref="PointRotation"/>.
        /// </summary>
        public static readonly double PointRotationDefault =
            0d;

        /// <summary>
        ///     The atomic element for <see cref="PointRotation"/>.
        /// </summary>
        public static readonly AtomicElement<double> PointRotationElement =
            new AtomicElement<double>(
                nameof(_pointRotation),
                PointRotationDefault,
                new AtomicVersion<double>(
                    1,
                    PointAtDistanceToolSettingsXml.Constants.V0001.PointRotation,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs));
        #endregion Constants

        #region Fields
        /// <summary>
        ///     The backing field for <see cref="Distance"/>.
        /// </summary>
        private string _distance =
            DistanceDefault;

        /// <summary>
        ///     The backing field for <see cref="DistanceUnits"/>.
        /// </summary>
        private DistanceUnits _distanceUnits =
            DistanceUnitsDefault;

        /// <summary>
        ///     The backing field for <see cref="Datum"/>.
        /// </summary>
        private PointAtDistanceToolDatum _datum =
            DatumDefault;

        /// <summary>
        ///     The backing field for <see cref="IsRepeating"/>.
        /// </summary>
        private bool _isRepeating =
            IsRepeatingDefault;

        /// <summary>
        ///     The backing field for <see cref="OverrideInheritingPlottingTool"/>.
        /// </summary>
        private bool _overrideInheritingPlottingTool =
            OverrideInheritingPlottingToolDefault;

        /// <summary>
        ///     The backing field for <see cref="PointToolReference"/>.
        /// </summary>
        private ToolReference _pointToolReference =
            PointToolReferenceDefault;

        /// <summary>
        ///     The backing field for <see cref="PointLabel"/>.
        /// </summary>
        private string _pointLabel =
            PointLabelDefault;

        /// <summary>
        ///     The backing field for <see cref="PointRadius"/>.
        /// </summary>
        private double _pointRadius =
            PointRadiusDefault;

        /// <summary>
        ///     The backing field for <see cref="PointRotation"/>.
        /// </summary>
        private double _pointRotation =
            PointRotationDefault;
        #endregion Fields

        #region Properties
        /// <summary>
        /// <see cref="EditingToolSettings.ToolType"/> implementation.
        /// </summary>
        public override Type ToolType =>
            typeof(PointAtDistanceTool);

        /// <summary>
        ///     Gets or sets the desired distance value from the datum of the sketch
        ///     element to put a point. If <see cref="IsRepeating"/> is <c>true</c>,
        ///     the sketch element will be completely traversed so as each distance is
        ///     measured, a point is placed.
        /// </summary>
        public string Distance
        {
            // The stored text has already been re-formatted for the current DistanceUnits by the
            // setter, not kept exactly as typed.
            get => this._distance;
            set
            {
                // The incoming text is re-formatted for the current units before it is stored, so
                // the property can hold a different string than the one assigned.
                this.Set(
                    () => this.Distance,
                    ref this._distance,
                    DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(
                        value,
                        this._distanceUnits));

                // DistancePercentage is computed from the same text, so it needs its own change
                // notice whenever Distance changes.
                this.RaisePropertyChanged(() => this.DistancePercentage);
            }
        }

        /// <summary>
        ///     Gets or sets the <see cref="DistanceUnits"/>.
        /// </summary>
        public DistanceUnits DistanceUnits
        {
            // Starts as Inches, the default in which DistancePercentage ignores writes.
            get => this._distanceUnits;
            set
            {
                // The units must be stored first, because the re-format below reads
                // this._distanceUnits and has to see the new value.
                this.Set(
                    () => this.DistanceUnits,
                    ref this._distanceUnits,
                    value);

                // Re-formats the text already stored for the new units, so changing the units also
                // changes Distance and raises its notice if the text differs.
                this.Set(
                    () => this.Distance,
                    ref this._distance,
                    DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(
                        this._distance,
                        this._distanceUnits));

                // These two values depend only on the units and have no setters, so the change
                // notices for them are raised here.
                this.RaisePropertyChanged(() => this.IsPercentageRangeEnabled);
                this.RaisePropertyChanged(() => this.PercentagePopupButtonVisibility);
            }
        }

        /// <summary>
        ///     Gets or sets the distance as a percentage. The value is not applied
        ///     while <see cref="DistanceUnits"/> is <see cref="DistanceUnits.Inches"/>.
        /// </summary>
        public double DistancePercentage
        {
            // Text that does not parse as a double reads as 0 rather than throwing.
            get => this._distance.IsDouble() ? this._distance.AsDouble() : 0d;
            set
            {
                // In Inches mode the assignment is dropped without any notice, so a bound control
                // keeps showing the value it sent until something else refreshes it.
                if (this._distanceUnits == DistanceUnits.Native)
                {
                    return;
                }

                // Goes through the Distance setter so the value is re-formatted and both Distance
                // and DistancePercentage raise their notices; the current culture is used so the
                // result matches user-entered text.
                this.Distance = value.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        ///     Returns <c>true</c> if <see cref="DistanceUnits"/> is
        ///     <see cref="DistanceUnits.Percentage"/>.
        /// </summary>
        public bool IsPercentageRangeEnabled =>
            this._distanceUnits == DistanceUnits.Percentage;

        /// <summary>
        ///     Gets the <see cref="Visibility"/> of the percentage popup
        ///     button.
        /// </summary>
        public Visibility PercentagePopupButtonVisibility
        {
            // Hidden rather than Collapsed, so the button keeps its space in the layout when it is
            // not shown.
            get =>
                this._distanceUnits == DistanceUnits.Percentage ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        ///     Gets or sets a flag indicating where to begin placing points along a
        ///     sketch element.
        /// </summary>
        public PointAtDistanceToolDatum Datum
        {
            // Starts as Start, the DatumDefault.
            get => this._datum;
            set
            {
                // The datum is stored before the repeat check so IsRepeatingEnabled, raised below,
                // reflects the new value.
                this.Set(
                    () => this.Datum,
                    ref this._datum,
                    value);

                // StartAndEnd does not allow repeating, so a true flag is cleared with its own
                // change notice; switching back to another datum does not turn it on again.
                if (value == PointAtDistanceToolDatum.StartAndEnd && this._isRepeating)
                {
                    this.Set(
                        () => this.IsRepeating,
                        ref this._isRepeating,
                        false);
                }

                // IsRepeatingEnabled is derived from the datum, so its notice is raised on every
                // datum assignment.
                this.RaisePropertyChanged(() => this.IsRepeatingEnabled);
            }
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether the distance value should be
        ///     repeatedly traversed.
        /// </summary>
        public bool IsRepeating
        {
            // The setter does not check the datum; Datum only clears this flag when StartAndEnd is
            // chosen.
            get => this._isRepeating;
            set => this.Set(
                () => this.IsRepeating,
                ref this._isRepeating,
                value);
        }

        /// <summary>
        ///     Gets a flag indicating whether or not <see cref="IsRepeating"/>
        ///     can be set.
        /// </summary>
        public bool IsRepeatingEnabled => this._datum != PointAtDistanceToolDatum.StartAndEnd;

        /// <summary>
        ///     Gets or sets a flag indicating whether or not to override the inherited
        ///     plotting tool.
        /// </summary>
        public bool OverrideInheritingPlottingTool
        {
            // Off by default.
            get => this._overrideInheritingPlottingTool;
            set => this.Set(
                () => this.OverrideInheritingPlottingTool,
                ref this._overrideInheritingPlottingTool,
                value);
        }

        /// <summary>
        ///     Gets the available point <see cref="Tool"/>s.
        /// </summary>
        public IEnumerable<Tool> AvailablePointTools =>
            SettingsSource.ToolCollection
                .Where(t => ProcessTypeUtilities.GetProcessTypesByEntityType<PointEntity>().Contains(t.ProcessType))
                .OrderBy(t => t.Name);

        /// <summary>
        ///     Gets or sets the selected <see cref="Tool"/> for
        ///     <see cref="NotchPoint"/>s associated with the current instance.
        /// </summary>
        public Tool SelectedPointTool
        {
            // Resolves the stored reference against the current tool collection on each read, so
            // the result follows changes to that collection.
            get => SettingsSource.ToolCollection.GetTool(this._pointToolReference);
            set
            {
                // Goes through the private setter, which assigns the field without a notice, so
                // the change notice for SelectedPointTool is raised here by hand.
                this.PointToolReference = SettingsSource.ToolCollection.GetToolReference(value);
                this.RaisePropertyChanged(() => this.SelectedPointTool);
            }
        }

        /// <summary>
        ///     Gets the default <see cref="PointToolReference"/>.
        /// </summary>
        public static ToolReference PointToolReferenceDefault =>
            new ToolReference(
                ProcessType.Drill,
                0);

        /// <summary>
        ///     Gets or sets the <see cref="PointToolReference"/> for
        ///     <see cref="NotchPoint"/>s associated with the current instance.
        /// </summary>
        public ToolReference PointToolReference
        {
            // The default is a new ToolReference of Plane6 with 0, built fresh on each read of
            // PointToolReferenceDefault.
            get => this._pointToolReference;
            // Assigns without raising a change notice; callers that need the UI refreshed raise it
            // themselves, as SelectedPointTool does.
            private set => this._pointToolReference = value;
        }

        /// <summary>
        ///     Gets or sets the point label.
        /// </summary>
        public string PointLabel
        {
            // Defaults to an empty string.
            get => this._pointLabel;
            set => this.Set(
                () => this.PointLabel,
                ref this._pointLabel,
                value);
        }

        /// <summary>
        ///     Gets or sets the point radius.
        /// </summary>
        public double PointRadius
        {
            // Defaults to 0.25; the setter stores any value without checking its range.
            get => this._pointRadius;
            set => this.Set(
                () => this.PointRadius,
                ref this._pointRadius,
                value);
        }

        /// <summary>
        ///     Gets or sets the <see cref="NotchPoint.Rotation"/>.
        /// </summary>
        public double PointRotation
        {
            // Defaults to 0; the value is stored without being normalised.
            get => this._pointRotation;
            set => this.Set(
                () => this.PointRotation,
                ref this._pointRotation,
                value);
        }
        #endregion Properties
    }
    #endregion PointAtDistanceToolSettings Class
}
