/*
 * Holds the per-project editor settings: nested settings objects for the duplicate, array, scale,
 * box, nest, autonest, forge and digitize tools, plus flags, a fill color preset string and a
 * group list. Each setting repeats one shape: a static AtomicElement that names it and pairs a
 * version-1 XML tag with a reader and a builder, a default, a backing field, and a property whose
 * setter goes through SettingsBase.Set. Assigning SettingsSource pushes the source down into the
 * nested objects. GetChildSettings lets callers fetch a nested object by its type.
 */
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Serialization;
using Quaneren.Nesting.Settings;
using Quaneren.PatternSmith.ProjectEditing.Digitizing;
using Quaneren.PatternSmith.ProjectEditing.Nesting;
using Quaneren.PatternSmith.ProjectEditing.Patterns;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Project.Features;
using Quaneren.PatternSmith.ProjectEditing.Duplicate;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public class ProjectSettings : SettingsBase, IProjectSettingsSource, IFillColorSettings
    {
        /// <summary>
        /// The base gets the source first, then the same source is handed to seven nested objects.
        /// Reading each child through its property here turns a null backing field into a fresh
        /// default before that child receives the source.
        /// </summary>
        public override IPresentationSettingsSource SettingsSource
        { 
            get => base.SettingsSource;
            set
            {
                base.SettingsSource = value;
                PatternDuplicateDeltaSettings.SettingsSource = value;
                PatternArraySettings.SettingsSource = value;
                ScalePatternsSettings.SettingsSource = value;
                BoxPatternSettings.SettingsSource = value;
                NestSettings.SettingsSource = value;
                AutonestSettings.SettingsSource = value;
                DigitizePatternSettings.SettingsSource = value;
            }
        }

        /// <summary>
        /// Compares T with each child's runtime type in a fixed order and returns the first match.
        /// Only NestSettings is matched with "is", so a base class or interface of its type also
        /// finds it; the others need T to be exactly their runtime type. With no match the result
        /// is null, since T is constrained to class. Example:
        /// GetChildSettings&lt;ForgeSettings&gt;() passes the first six checks without a match and
        /// returns ForgeSettings at the seventh.
        /// </summary>
        public T GetChildSettings<T>() where T : class
        {
            var settingsType = typeof(T);

            if (PatternDuplicateDeltaSettings.GetType() == settingsType)
                return PatternDuplicateDeltaSettings as T;
            if (PatternArraySettings.GetType() == settingsType)
                return PatternArraySettings as T;
            if (ScalePatternsSettings.GetType() == settingsType)
                return ScalePatternsSettings as T;
            if (BoxPatternSettings.GetType() == settingsType)
                return BoxPatternSettings as T;
            if (NestSettings is T)
                return NestSettings as T;
            if (AutonestSettings.GetType() == typeof(T))
                return AutonestSettings as T;
            if (ForgeSettings.GetType() == typeof(T))
                return ForgeSettings as T;
            if (DigitizePatternSettings.GetType() == typeof(T))
                return DigitizePatternSettings as T;

            return default(T);
        }

        #region PatternDuplicateDeltaSettings

        /// <summary>
        /// The element name is derived from the property name through nameof, so renaming the
        /// property changes the stored name. Version 1 reads through
        /// PatternDuplicateDeltaSettingsXml's object builder and writes through its element
        /// builder, passing every argument through unchanged. PatternDuplicateDeltaSettingsDefault
        /// is evaluated once in this static initializer, so the element keeps one default instance
        /// of its own.
        /// </summary>
        public static readonly AtomicElement<PatternDuplicateDeltaSettings> PatternDuplicateDeltaSettingsElement = new AtomicElement<PatternDuplicateDeltaSettings>(
                $"_{nameof(PatternDuplicateDeltaSettings).ToFirstCharLower()}",
                PatternDuplicateDeltaSettingsDefault,
                new AtomicVersion<PatternDuplicateDeltaSettings>(
                    1,
                    ProjectSettingsXml.Constants.V0001.PatternDuplicateDeltaSettings,
                    (element, version, defaultValueFunction, record) => PatternDuplicateDeltaSettingsXml.ObjectBuilder.BuildObject(element, version, defaultValueFunction, record),
                    (name, data, version) => PatternDuplicateDeltaSettingsXml.ElementBuilder.BuildElement(name, data, version)
                )
            );

        /// <summary>
        /// A getter, not a field: every read builds a new object, so each ProjectSettings instance
        /// and each null fallback gets its own instance instead of sharing one.
        /// </summary>
        public static PatternDuplicateDeltaSettings PatternDuplicateDeltaSettingsDefault => new PatternDuplicateDeltaSettings();

        /// <summary>
        /// Initialized per instance from the default getter, so no two projects share this object.
        /// </summary>
        private PatternDuplicateDeltaSettings _patternDuplicateDeltaSettings = PatternDuplicateDeltaSettingsDefault;

        public PatternDuplicateDeltaSettings PatternDuplicateDeltaSettings
        {
            // A null backing field, for example after null was assigned, is replaced with a fresh
            // default on the next read, so this getter never returns null.
            get => _patternDuplicateDeltaSettings ?? (_patternDuplicateDeltaSettings = PatternDuplicateDeltaSettingsDefault);
            // Goes through SettingsBase.Set, as every setter in this class does. A null value is
            // stored, but the getter masks it.
            set => Set(() => PatternDuplicateDeltaSettings, ref _patternDuplicateDeltaSettings, value);
        }

        #endregion

        #region PatternArraySettings

        /// <summary>
        /// Same shape as the duplicate-delta element, with PatternArraySettingsXml handling both
        /// reading and writing.
        /// </summary>
        public static readonly AtomicElement<PatternArraySettings> PatternArraySettingsElement = new AtomicElement<PatternArraySettings>(
                $"_{nameof(PatternArraySettings).ToFirstCharLower()}",
                PatternArraySettingsDefault,
                new AtomicVersion<PatternArraySettings>(
                    1,
                    ProjectSettingsXml.Constants.V0001.PatternArraySettings,
                    (element, version, defaultValueFunction, record) => PatternArraySettingsXml.ObjectBuilder.BuildObject(element, version, defaultValueFunction, record),
                    (name, data, version) => PatternArraySettingsXml.ElementBuilder.BuildElement(name, data, version)
                )
            );

        public static PatternArraySettings PatternArraySettingsDefault => new PatternArraySettings();
        private PatternArraySettings _patternArraySettings = PatternArraySettingsDefault;

        public PatternArraySettings PatternArraySettings
        {
            get => _patternArraySettings ?? (_patternArraySettings = PatternArraySettingsDefault);
            set => Set(() => PatternArraySettings, ref _patternArraySettings, value);
        }

        #endregion

        #region ScalePatternsSettings

        /// <summary>
        /// Same shape again, backed by ScalePatternsSettingsXml.
        /// </summary>
        public static readonly AtomicElement<ScalePatternsSettings> ScalePatternsSettingsElement = new AtomicElement<ScalePatternsSettings>(
            $"_{nameof(ScalePatternsSettings).ToFirstCharLower()}",
            ScalePatternsSettingsDefault,
            new AtomicVersion<ScalePatternsSettings>(
                1,
                ProjectSettingsXml.Constants.V0001.ScalePatternsSettings,
                (element, version, defaultValueFunction, record) => ScalePatternsSettingsXml.ObjectBuilder.BuildObject(element, version, defaultValueFunction, record),
                (name, data, version) => ScalePatternsSettingsXml.ElementBuilder.BuildElement(name, data, version)
            )
        );

        public static ScalePatternsSettings ScalePatternsSettingsDefault => new ScalePatternsSettings();

        private ScalePatternsSettings _scalePatternsSettings = ScalePatternsSettingsDefault;

        public ScalePatternsSettings ScalePatternsSettings
        {
            get => _scalePatternsSettings ?? (_scalePatternsSettings = ScalePatternsSettingsDefault);
            set => Set(() => ScalePatternsSettings, ref _scalePatternsSettings, value);
        }

        #endregion

        #region BoxPatternSettingsSettings

        /// <summary>
        /// The stored type is CreateBoxPatternSettings, but the element name comes from the
        /// property name BoxPatternSettings, not from the type.
        /// </summary>
        public static readonly AtomicElement<CreateBoxPatternSettings> BoxPatternSettingsElement = new AtomicElement<CreateBoxPatternSettings>(
                $"_{nameof(BoxPatternSettings).ToFirstCharLower()}",
                BoxPatternSettingsDefault,
                new AtomicVersion<CreateBoxPatternSettings>(
                    1,
                    ProjectSettingsXml.Constants.V0001.BoxPatternSettings,
                    (element, version, defaultValueFunction, record) => CreateBoxPatternSettingsXml.ObjectBuilder.BuildObject(element, version, defaultValueFunction, record),
                    (name, data, version) => CreateBoxPatternSettingsXml.ElementBuilder.BuildElement(name, data, version)
                )
            );

        public static CreateBoxPatternSettings BoxPatternSettingsDefault => new CreateBoxPatternSettings();

        private CreateBoxPatternSettings _boxPatternSettings = BoxPatternSettingsDefault;

        public CreateBoxPatternSettings BoxPatternSettings
        {
            get => _boxPatternSettings ?? (_boxPatternSettings = BoxPatternSettingsDefault);
            set => Set(() => BoxPatternSettings, ref _boxPatternSettings, value);
        }

        #endregion

        #region DigitizePatternSettings
        /// <summary>
        /// Unlike the other children, this default is a single static instance, but each project
        /// starts out with its own new object.
        /// </summary>
        public static readonly DigitizePatternSettings DigitizePatternSettingsDefault = new DigitizePatternSettings();

        /// <summary>
        /// Must stay below DigitizePatternSettingsDefault. Static field initializers run in textual
        /// order, so moving this element above the default would hand it null as its default.
        /// </summary>
        public static readonly AtomicElement<DigitizePatternSettings> DigitizePatternSettingsElement =
            new AtomicElement<DigitizePatternSettings>(
                $"_{nameof(DigitizePatternSettings).ToFirstCharLower()}",
                DigitizePatternSettingsDefault,
                new AtomicVersion<DigitizePatternSettings>(
                    1,
                    ProjectSettingsXml.Constants.V0001.DigitizePatternSettings,
                    (element, version, defaultValueFunction, record) => DigitizePatternSettingsXml.ObjectBuilder.BuildObject(element, version, defaultValueFunction, record),
                    (name, data, version) => DigitizePatternSettingsXml.ElementBuilder.BuildElement(name, data, version)
                )
            );

        /// <summary>
        /// Not the static default: that single instance is also held by the element, so assigning
        /// it here would let one project's edits reach the shared object.
        /// </summary>
        private DigitizePatternSettings _digitizePatternSettings = new DigitizePatternSettings();

        public DigitizePatternSettings DigitizePatternSettings
        {
            // Unlike the other child getters, this one has no null fallback. It returns exactly
            // what was last assigned, including null.
            get => _digitizePatternSettings;
            set => Set(() => DigitizePatternSettings, ref _digitizePatternSettings, value);
        }

        #endregion

        #region AutoActivateToolWindows
        /// <summary>
        /// Declared above its element for the same initialization-order reason as the digitize
        /// default. It is a plain static value because a bool needs no fresh copy.
        /// </summary>
        public static readonly bool AutoActivateToolWindowsDefault = true;

        /// <summary>
        /// Booleans use the stock AtomicReader.ReadAsBoolean and AtomicBuilder.BuildAsIs rather
        /// than a dedicated XML class.
        /// </summary>
        public static readonly AtomicElement<bool> AutoActivateToolWindowsElement =
            new AtomicElement<bool>(
                $"_{nameof(AutoActivateToolWindows).ToFirstCharLower()}",
                AutoActivateToolWindowsDefault,
                new AtomicVersion<bool>(
                    1,
                    ProjectSettingsXml.Constants.V0001.AutoActivateToolWindows,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs
                )
            );

        private bool _autoActivateToolWindows = AutoActivateToolWindowsDefault;

        public bool AutoActivateToolWindows
        {
            get => _autoActivateToolWindows;
            set => Set(() => AutoActivateToolWindows, ref _autoActivateToolWindows, value);
        }
        #endregion

        #region NestSettings

        /// <summary>
        /// Read and written through NestSettingsXml. This is the one child that GetChildSettings
        /// matches with "is" rather than by exact runtime type.
        /// </summary>
        public static readonly AtomicElement<NestSettings> NestSettingsElement = new AtomicElement<NestSettings>(
                $"_{nameof(NestSettings).ToFirstCharLower()}",
                NestSettingsDefault,
                new AtomicVersion<NestSettings>(
                    1,
                    ProjectSettingsXml.Constants.V0001.NestSettings,
                    (element, version, defaultValueFunction, record) => NestSettingsXml.ObjectBuilder.BuildObject(element, version, defaultValueFunction, record),
                    (name, data, version) => NestSettingsXml.ElementBuilder.BuildElement(name, data, version)
                )
            );

        public static NestSettings NestSettingsDefault => new NestSettings();

        private NestSettings _nestSettings = NestSettingsDefault;

        public NestSettings NestSettings
        {
            get => _nestSettings ?? (_nestSettings = NestSettingsDefault);
            set => Set(() => NestSettings, ref _nestSettings, value);
        }

        #endregion

        #region ForgeSettings

        /// <summary>
        /// Read and written through ForgeSettingsXml. ForgeSettings is the seventh type that
        /// GetChildSettings tests.
        /// </summary>
        public static readonly AtomicElement<ForgeSettings> ForgeSettingsElement = new AtomicElement<ForgeSettings>(
                $"_{nameof(ForgeSettings).ToFirstCharLower()}",
                ForgeSettingsDefault,
                new AtomicVersion<ForgeSettings>(
                    1,
                    ProjectSettingsXml.Constants.V0001.ForgeSettings,
                    (element, version, defaultValueFunction, record) => ForgeSettingsXml.ObjectBuilder.BuildObject(element, version, defaultValueFunction, record),
                    (name, data, version) => ForgeSettingsXml.ElementBuilder.BuildElement(name, data, version)
                )
            );

        public static ForgeSettings ForgeSettingsDefault => new ForgeSettings();

        private ForgeSettings _forgeSettings = ForgeSettingsDefault;

        public ForgeSettings ForgeSettings
        {
            get => _forgeSettings ?? (_forgeSettings = ForgeSettingsDefault);
            set => Set(() => ForgeSettings, ref _forgeSettings, value);
        }

        #endregion

        #region AutonestSettings

        /// <summary>
        /// The element name here is a literal rather than built with nameof, so renaming the
        /// AutonestSettings property leaves the stored name unchanged. Its XML class exposes Reader
        /// and Builder rather than ObjectBuilder and ElementBuilder.
        /// </summary>
        public static readonly AtomicElement<AutonestSettings> AutonestSettingsElement = new AtomicElement<AutonestSettings>(
                "_autonestSettings",
                AutonestSettingsDefault,
                new AtomicVersion<AutonestSettings>(
                    1,
                    ProjectSettingsXml.Constants.V0001.AutonestSettings,
                    (element, version, defaultValueFunction, record) => AutonestSettingsXml.Reader.BuildObject(element, version, defaultValueFunction, record),
                    (name, data, version) => AutonestSettingsXml.Builder.BuildElement(name, data, version)
                )
            );

        public static AutonestSettings AutonestSettingsDefault => new AutonestSettings();

        private AutonestSettings _autonestSettings = AutonestSettingsDefault;

        public AutonestSettings AutonestSettings
        {
            get => _autonestSettings ?? (_autonestSettings = AutonestSettingsDefault);
            set => Set(() => AutonestSettings, ref _autonestSettings, value);
        }

        #endregion

        #region PatternFillColorPresets

        /// <summary>
        /// All presets live in one string, read with ReadAsString and written as is. Both the
        /// element default and the field's starting value come from PastelColors.AllColorCodes.
        /// </summary>
        public static readonly AtomicElement<string> PatternFillColorPresetsElement = new AtomicElement<string>(
                $"_{nameof(PatternFillColorPresets).ToFirstCharLower()}",
                PastelColors.AllColorCodes,
                new AtomicVersion<string>(
                    1,
                    ProjectSettingsXml.Constants.V0001.PatternFillColorPresets,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs
                )
            );

        private string _patternFillColorPresets = PastelColors.AllColorCodes;

        public string PatternFillColorPresets
        {
            get => _patternFillColorPresets;
            set => Set(() => PatternFillColorPresets, ref _patternFillColorPresets, value);
        }

        #endregion

        #region SetGradeColorAutomatically
        /// <summary>
        /// Starts true. It is declared above its element so the static initializer reads the
        /// assigned value rather than false.
        /// </summary>
        public static readonly bool SetGradeColorAutomaticallyDefault = true;

        public static readonly AtomicElement<bool> SetGradeColorAutomaticallyElement = new AtomicElement<bool>(
            $"_{nameof(SetGradeColorAutomatically).ToFirstCharLower()}",
            SetGradeColorAutomaticallyDefault,
            new AtomicVersion<bool>(
                1,
                ProjectSettingsXml.Constants.V0001.SetGradeColorAutomatically,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _setGradeColorAutomatically = SetGradeColorAutomaticallyDefault;

        public bool SetGradeColorAutomatically
        {
            get => _setGradeColorAutomatically;
            set => Set(() => SetGradeColorAutomatically, ref _setGradeColorAutomatically, value);
        }

        #endregion

        #region SetGroupColorAutomatically
        /// <summary>
        /// Same initialization-order rule as the grade-color flag: the default must be declared
        /// before the element that reads it.
        /// </summary>
        public static readonly bool SetGroupColorAutomaticallyDefault = true;

        public static readonly AtomicElement<bool> SetGroupColorAutomaticallyElement = new AtomicElement<bool>(
            $"_{nameof(SetGroupColorAutomatically).ToFirstCharLower()}",
            SetGroupColorAutomaticallyDefault,
            new AtomicVersion<bool>(
                1,
                ProjectSettingsXml.Constants.V0001.SetGroupColorAutomatically,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs
            )
        );

        private bool _setGroupColorAutomatically = SetGroupColorAutomaticallyDefault;

        public bool SetGroupColorAutomatically
        {
            get => _setGroupColorAutomatically;
            set => Set(() => SetGroupColorAutomatically, ref _setGroupColorAutomatically, value);
        }
        #endregion

        #region DefaultGroups
        /// <summary>
        /// Unlike every other element here, the default is passed as a function, so each invocation
        /// yields a new empty ObservableCollection rather than one list held by the static element.
        /// Version 1 reads and writes the whole list through GroupSettingsXml's BuildList and
        /// BuildFromList.
        /// </summary>
        public static readonly AtomicElement<ObservableCollection<GroupSettings>> DefaultGroupsElement =
            new AtomicElement<ObservableCollection<GroupSettings>>(
                $"_{nameof(DefaultGroups).ToFirstCharLower()}",
                () => DefaultGroupsDefault,
                new AtomicVersion<ObservableCollection<GroupSettings>>(
                    1,
                    ProjectSettingsXml.Constants.V0001.DefaultGroups,
                    GroupSettingsXml.ObjectBuilder.BuildList,
                    GroupSettingsXml.ElementBuilder.BuildFromList
                )
            );
        
        /// <summary>
        /// Every read returns a new empty collection, so a project starts with no default groups.
        /// </summary>
        public static ObservableCollection<GroupSettings> DefaultGroupsDefault => new ObservableCollection<GroupSettings>();

        private ObservableCollection<GroupSettings> _defaultGroups = DefaultGroupsDefault;

        /// <summary>
        /// A read-only property exposing the collection as ICollection. Callers add or remove
        /// groups in place, and the collection object is never replaced after construction, so
        /// these edits do not pass through Set.
        /// </summary>
        public System.Collections.Generic.ICollection<GroupSettings> DefaultGroups => _defaultGroups;
        #endregion
    }
}
