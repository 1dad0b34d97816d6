/*
 * Holds the settings of the add/remove points tool and describes how each one is stored. Most
 * settings have a public static default, a static AtomicElement and an instance field seeded from
 * that default, exposed through a property. The static constructor builds each element from a name
 * string, a single version numbered 1 with its V0001 XML constant, a reader and a builder. Most
 * setters go through the inherited Set helper. The point tool is picked through SelectedPointTool,
 * which turns a Tool from SettingsSource.ToolCollection into the stored ToolReference and then
 * calls RaisePropertyChanged itself. The numbered AtomicVersion aliases only name each element's
 * version type, and several share one underlying type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Core.Tools;
using AtomicVersion1 = Quaneren.Core.Serialization.AtomicVersion<System.Boolean>;
using AtomicVersion2 = Quaneren.Core.Serialization.AtomicVersion<Quaneren.Core.Plotting.ToolReference>;
using AtomicVersion3 = Quaneren.Core.Serialization.AtomicVersion<System.String>;
using AtomicVersion4 = Quaneren.Core.Serialization.AtomicVersion<System.Double>;
using AtomicVersion5 = Quaneren.Core.Serialization.AtomicVersion<System.Double>;
using AtomicVersion6 = Quaneren.Core.Serialization.AtomicVersion<System.Boolean>;
using AtomicVersion7 = Quaneren.Core.Serialization.AtomicVersion<System.Double>;
using AtomicVersion8 = Quaneren.Core.Serialization.AtomicVersion<System.Boolean>;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    [Obfuscation(Exclude = true)]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1652:EnableXmlDocumentationOutput", Justification = "Reviewed.", Scope = "type")]
    public class AddRemovePointsToolSettings : EditingToolSettings
    {
        public static readonly Boolean OverrideInheritingPlottingToolDefault = false;
        public static readonly AtomicElement<Boolean> OverrideInheritingPlottingToolElement;

        /// <summary>
        /// Unlike the other elements, this one has no Default field; its default comes from the
        /// static PointToolReferenceDefault property further down.
        /// </summary>
        public static readonly AtomicElement<ToolReference> PointToolReferenceElement;

        public static readonly String PointLabelDefault = "";
        public static readonly AtomicElement<String> PointLabelElement;

        public static readonly Double PointRadiusDefault = 0.25;
        public static readonly AtomicElement<Double> PointRadiusElement;

        public static readonly Double PointRotationDefault = 0;
        public static readonly AtomicElement<Double> PointRotationElement;


        public static readonly Boolean IsCombineThinningEnabledDefault = true;
        public static readonly AtomicElement<Boolean> IsCombineThinningEnabledElement;

        /// <summary>
        /// This default lies inside the 0.01 to 1.0 range published by
        /// MinimumCombineThinningMaximumError and MaximumCombineThinningMaximumError.
        /// </summary>
        public static readonly Double CombineThinningMaximumErrorDefault = 0.1d;
        public static readonly AtomicElement<Double> CombineThinningMaximumErrorElement;


        public static readonly Boolean IsLabelVisibleDefault = true;
        public static readonly AtomicElement<Boolean> IsLabelVisibleElement;


        /// <summary>
        /// Static field initializers run in text order before this body, so every Default passed
        /// below already holds its value when its element is built. The body runs once per type,
        /// before first use.
        /// </summary>
        static AddRemovePointsToolSettings()
        {
            // The name string here equals the private instance field
            // _overrideInheritingPlottingTool declared below, and each element built after it
            // follows the same naming.
            OverrideInheritingPlottingToolElement = new AtomicElement<Boolean>("_overrideInheritingPlottingTool", OverrideInheritingPlottingToolDefault,
                new AtomicVersion1(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.OverrideInheritingPlottingTool,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );

            // The default comes from a factory, so each use gets a new drill reference rather
            // than one shared instance.
            PointToolReferenceElement = new AtomicElement<ToolReference>("_pointToolReference", () => PointToolReferenceDefault,
                new AtomicVersion2(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.PointToolReference,
                    ToolReferenceXml.ObjectBuilder.BuildObject,
                    ToolReferenceXml.ElementBuilder.BuildElement)
            );

            PointLabelElement = new AtomicElement<String>("_pointLabel", PointLabelDefault,
                    new AtomicVersion3(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.PointLabel,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs)
            );

            // Double settings pair ReadAsDouble with BuildAsIs, as the rotation and thinning error
            // elements do, while the Boolean ones use ReadAsBoolean.
            PointRadiusElement = new AtomicElement<Double>("_pointRadius", PointRadiusDefault,
                new AtomicVersion4(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.PointRadius,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
            );

            PointRotationElement = new AtomicElement<Double>("_pointRotation", PointRotationDefault,
                new AtomicVersion5(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.PointRotation,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
            );

            IsCombineThinningEnabledElement = new AtomicElement<Boolean>("_isCombineThinningEnabled", IsCombineThinningEnabledDefault,
                new AtomicVersion6(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.IsCombineThinningEnabled,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );

            CombineThinningMaximumErrorElement = new AtomicElement<Double>("_combineThinningMaximumError", CombineThinningMaximumErrorDefault,
                new AtomicVersion7(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.CombineThinningMaximumError,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
            );

            IsLabelVisibleElement = new AtomicElement<Boolean>("_isLabelVisible", IsLabelVisibleDefault,
                new AtomicVersion8(1,
                    AddRemovePointsToolSettingsXml.Constants.V0001.IsLabelVisible,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );
        }


        /// <summary>
        /// Links these settings to AddRemovePointsTool by returning its Type; each settings class
        /// in this document overrides ToolType the same way.
        /// </summary>
        public override Type ToolType
        {
            get
            {
                return typeof(AddRemovePointsTool);
            }
        }

        /// <summary>
        /// Instance field initializers run for each new object, so a fresh settings object starts
        /// with the same values its elements are given as defaults.
        /// </summary>
        private Boolean _overrideInheritingPlottingTool = AddRemovePointsToolSettings.OverrideInheritingPlottingToolDefault;

        /// <remarks>
        /// To use the inheriting plotting tool, use the no-plot process type (combined with another process type's point tools).
        /// </remarks>
        private ToolReference _pointToolReference = AddRemovePointsToolSettings.PointToolReferenceDefault;


        private String _pointLabel = AddRemovePointsToolSettings.PointLabelDefault;

        private Double _pointRadius = AddRemovePointsToolSettings.PointRadiusDefault;

        private Double _pointRotation = AddRemovePointsToolSettings.PointRotationDefault;


        private Boolean _isCombineThinningEnabled = AddRemovePointsToolSettings.IsCombineThinningEnabledDefault;

        private Double _combineThinningMaximumError = AddRemovePointsToolSettings.CombineThinningMaximumErrorDefault;


        private Boolean _isLabelVisible = AddRemovePointsToolSettings.IsLabelVisibleDefault;


        public Boolean OverrideInheritingPlottingTool
        {
            get
            {
                return this._overrideInheritingPlottingTool;
            }

            set
            {
                this.Set(() => this.OverrideInheritingPlottingTool, ref this._overrideInheritingPlottingTool, value);
            }
        }


        /// <summary>
        /// Keeps only the tools whose ProcessType is among the process types returned for
        /// PointEntity, ordered by Name. The query is deferred, so it reads ToolCollection each
        /// time it is enumerated, and the process type lookup runs once for each tool tested.
        /// Example: with point-capable tools named B and A and one tool of another process type,
        /// the result is A then B.
        /// </summary>
        public IEnumerable<Tool> AvailablePointTools
        {
            get
            {
                return SettingsSource.ToolCollection.Where(t => ProcessTypeUtilities.GetProcessTypesByEntityType<PointEntity>().Contains(t.ProcessType)).OrderBy(t => t.Name);
            }
        }

        /// <summary>
        /// Each read resolves the stored reference against SettingsSource.ToolCollection again, so
        /// the result follows the collection as it stands rather than a kept Tool object.
        /// </summary>
        public Tool SelectedPointTool
        {
            get
            {
                return SettingsSource.ToolCollection.GetTool(this._pointToolReference, null);
            }

            set
            {
                // A null choice is stored as the first drill reference. Change notice is raised
                // for the selected tool, and not for the reference.
                this.PointToolReference = value == null ? new ToolReference(ProcessType.Drill, 0) : SettingsSource.ToolCollection.GetToolReference(value);
                // This call is needed because the PointToolReference setter writes its field
                // directly rather than through Set.
                this.RaisePropertyChanged(() => this.SelectedPointTool);
            }
        }

        /// <summary>
        /// Each call builds a new drill reference with index 0.
        /// </summary>
        public static ToolReference PointToolReferenceDefault
        {
            // Serves both as the element's default factory and as the seed of each instance field,
            // so every settings object and every default request gets a separate ToolReference.
            get
            {
                return new ToolReference(ProcessType.Drill, 0);
            }
        }

        /// <remarks>
        /// To use the inheriting plotting tool, use the no-plot process type (combined with another process type's point tools).
        /// </remarks>
        public ToolReference PointToolReference
        {
            get
            {
                return this._pointToolReference;
            }

            // Being private, this setter is reached in this class only through the
            // SelectedPointTool setter, and it bypasses Set.
            private set
            {
                this._pointToolReference = value;
            }
        }

        public String PointLabel
        {
            get
            {
                return this._pointLabel;
            }

            set
            {
                this.Set(() => this.PointLabel, ref this._pointLabel, value);
            }
        }

        public Double PointRadius
        {
            get
            {
                return this._pointRadius;
            }

            set
            {
                this.Set(() => this.PointRadius, ref this._pointRadius, value);
            }
        }

        public Double PointRotation
        {
            get
            {
                return this._pointRotation;
            }

            set
            {
                this.Set(() => this.PointRotation, ref this._pointRotation, value);
            }
        }


        public Boolean IsCombineThinningEnabled
        {
            get
            {
                return this._isCombineThinningEnabled;
            }

            set
            {
                this.Set(() => this.IsCombineThinningEnabled, ref this._isCombineThinningEnabled, value);
            }
        }

        /// <summary>
        /// These static limits are read by callers; the CombineThinningMaximumError setter stores
        /// whatever value it is given.
        /// </summary>
        public static Double MinimumCombineThinningMaximumError
        {
            get
            {
                return 0.01;
            }
        }

        public static Double MaximumCombineThinningMaximumError
        {
            get
            {
                return 1.0;
            }
        }

        /// <summary>
        /// This is the step that goes with the range above: from the default 0.1, one step up is
        /// 0.2.
        /// </summary>
        public static Double CombineThinningMaximumErrorTickFrequency
        {
            get
            {
                return 0.1;
            }
        }

        public Double CombineThinningMaximumError
        {
            get
            {
                return this._combineThinningMaximumError;
            }

            set
            {
                this.Set(() => this.CombineThinningMaximumError, ref this._combineThinningMaximumError, value);
            }
        }

        public Boolean IsLabelVisible
        {
            get
            {
                return this._isLabelVisible;
            }

            set
            {
                this.Set(() => this.IsLabelVisible, ref this._isLabelVisible, value);
            }
        }
    }
}
