/*
 * Holds the settings shared by every piece cut from one kind of material: identifier, display
 * name, color, spacing between copies and from edges, cutting and plotting speed limits, cost,
 * unit, power levels and a hide flag. The fields change only in the constructor and in
 * OnDeserialized, and subclass With methods build a new template with one value replaced. Values
 * arrive either through the protected constructor or through the data contract serializer, which
 * skips constructors, so OnDeserialized repairs missing power settings and a NaN cost. Equality
 * compares every setting, with tolerances on the numeric ones, and GetUniqueId picks an unused
 * identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Materials
{
    /// <summary>
    /// IsReference means a template shared by several material instances is written once and read
    /// back as one shared object.
    /// </summary>
    [DataContract(Namespace="http://quaneren.com/xml/nesting", IsReference=true)]
    [KnownType("GetDerivedTypes")]
    [ObfuscationAttribute(Exclude = true)]
    public abstract class MaterialTemplate
    {
        /// <summary>
        /// The Order values fix the element order of the serialized members.
        /// </summary>
        [DataMember(Name = "MaterialID", Order = 0)]
        private readonly string _materialId;

        [DataMember(Name = "Name", Order = 1)]
        private readonly string _friendlyName;

        [DataMember(Name = "Color", Order = 2)]
        private readonly HSLColor _color;

        [DataMember(Name = "CopySpacing", Order = 3)]
        private readonly NonnegativeDouble _copySpacing;

        [DataMember(Name = "EdgeSpacing", Order = 4)]
        private readonly NonnegativeDouble _edgeSpacing;

        [DataMember(Name = "MaxCutSpeed", Order = 5)]
        private readonly PositiveDouble _maxCutSpeed;

        [DataMember(Name = "MaxPlotSpeed", Order = 6)]
        private readonly PositiveDouble _maxPlotSpeed;
        
        /// <summary>
        /// This field is not readonly because OnDeserialized may replace a NaN cost.
        /// </summary>
        [DataMember(Name = "Cost", Order = 7)]
        private double _cost;

        [DataMember(Name = "Unit", Order = 8)]
        private readonly MaterialUnit _unit;

        /// <summary>
        /// This field is not readonly because OnDeserialized fills it in when the saved data lacks
        /// it.
        /// </summary>
        [DataMember(Name = "PowerLevelSettings", Order = 9)]
        private PowerLevelSettings _powerLevelSettings;

        [DataMember(Name = "IsHideMaterial", Order = 10)]
        private bool _isHideMaterial;

        protected MaterialTemplate(string materialId,
            NonnegativeDouble copySpacing, NonnegativeDouble edgeSpacing,
            PositiveDouble maxCutSpeed, PositiveDouble maxPlotSpeed,
            string friendlyName,
            HSLColor color,
            double cost, MaterialUnit unit, PowerLevelSettings powerSettings, bool isHideMaterial)
        {
            _materialId = materialId;
            _copySpacing = copySpacing;
            _edgeSpacing = edgeSpacing;
            _maxCutSpeed = maxCutSpeed;
            _maxPlotSpeed = maxPlotSpeed;
            _friendlyName = friendlyName;
            // Stores the result of color.Clone() rather than the caller's object, and a null color
            // fails here with NullReferenceException.
            _color = color.Clone();
            _cost = cost;
            _unit = unit;
            _powerLevelSettings = powerSettings;
            _isHideMaterial = isHideMaterial;
        }

        /// <summary>
        /// Lists for the serializer every type assignable to MaterialTemplate in loaded assemblies
        /// whose name contains "Quaneren", excluding MaterialTemplate itself.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            var types = typeof(MaterialTemplate);
            return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                    .SelectMany(s => s.GetTypes())
                    .Where(p => types.IsAssignableFrom(p) && p != types);
        }

        /// <summary>
        /// RollTemplate implements this by returning a roll of the given length with no flaws.
        /// </summary>
        public abstract MaterialInstance GetDefaultInstance(double nestLength);

        public string MaterialId
        {
            get { return _materialId; }
        }

        public string FriendlyName
        {
            get { return _friendlyName; }
        }

        /// <summary>
        /// Responsible for creating a new <see cref="MaterialTemplate"/> with the specified friendly name.
        /// </summary>
        public abstract MaterialTemplate WithName(string name);

        /// <summary>
        /// Responsible for creating a new <see cref="MaterialTemplate"/> with the specified material id.
        /// </summary>
        public abstract MaterialTemplate WithMaterialId(string materialId);

        public HSLColor Color
        {
            get { return _color; }
        }

        /// <summary>
        /// Responsible for creating a new <see cref="MaterialTemplate"/> with the specified <see cref="HSLColor"/>.
        /// </summary>
        public abstract MaterialTemplate WithColor(HSLColor color);

        public NonnegativeDouble CopySpacing
        {
            get { return _copySpacing; }
        }

        public NonnegativeDouble EdgeSpacing
        {
            get { return _edgeSpacing; }
        }

        public PositiveDouble MaxCutSpeed
        {
            get { return _maxCutSpeed; }
        }

        public PositiveDouble MaxPlotSpeed
        {
            get { return _maxPlotSpeed; }
        }

        public double Cost
        {
            get { return _cost; }
        }

        public MaterialUnit Unit
        {
            get { return _unit; }
        }

        public PowerLevelSettings PowerSettings
        {
            get { return _powerLevelSettings; }
        }

        public bool IsHideMaterial
        {
            get { return _isHideMaterial; }
        }

        /// <summary>
        /// Responsible for creating a new <see cref="MaterialTemplate"/> with the specified edge spacing.
        /// </summary>
        public abstract MaterialTemplate WithEdgeSpacing(NonnegativeDouble edgeSpacing);

        /// <summary>
        /// Gets a clone of the current materialTemplate.
        /// </summary>
        /// <returns>Returns a clone of the current materialTemplate</returns>
        public abstract MaterialTemplate Clone();

        /// <summary>
        /// Runs after the serializer fills the fields. Data without power settings gets the shared
        /// PowerLevelSettings.Default (disabled, 0 to 100), and a NaN cost becomes 0.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            if (_powerLevelSettings == null)
            {
                _powerLevelSettings = Core.Nesting.Materials.PowerLevelSettings.Default;
            }

            if (double.IsNaN(_cost))
            {
                _cost = 0;
            }
        }

        /// <summary>
        /// Compares identifier, name, color, unit, hide flag and power settings exactly, spacings
        /// and speeds within 0.01 inclusive, and cost strictly within 0.005. For example, copy
        /// spacings of 1.000 and 1.008 match, while costs of 10.000 and 10.005 do not. Subclasses
        /// call this from their own Equals and add their own fields.
        /// </summary>
        protected bool EqualsCore(object obj)
        {
            var other = obj as MaterialTemplate;
            return !ReferenceEquals(other, null) &&
                    this.MaterialId == other.MaterialId &&
                    this.FriendlyName == other.FriendlyName &&
                    this.Color == other.Color &&
                    Math.Abs(this.CopySpacing - other.CopySpacing) <= 0.01 &&
                    Math.Abs(this.EdgeSpacing - other.EdgeSpacing) <= 0.01 &&
                    Math.Abs(this.MaxCutSpeed - other.MaxCutSpeed) <= 0.01 &&
                    Math.Abs(this.MaxPlotSpeed - other.MaxPlotSpeed) <= 0.01 &&
                    Math.Abs(this.Cost - other.Cost) < 0.005 &&
                    this.Unit == other.Unit &&
                    this.IsHideMaterial == other.IsHideMaterial &&
                    this.PowerSettings == other.PowerSettings;
        }

        public override bool Equals(object obj)
        {
            return EqualsCore(obj);
        }

        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyFieldInGetHashCode
            return _materialId.GetHashCode() ^
                    _friendlyName.GetHashCode() ^
                    _color.GetHashCode() ^
                    _copySpacing.GetHashCode() ^
                    _edgeSpacing.GetHashCode() ^
                    _maxCutSpeed.GetHashCode() ^
                    _maxPlotSpeed.GetHashCode() ^
                    _cost.GetHashCode() ^
                    _unit.GetHashCode() ^
                    _isHideMaterial.GetHashCode() ^
                    _powerLevelSettings.GetHashCode();
            // ReSharper restore NonReadonlyFieldInGetHashCode
        }

        /// <summary>
        /// Two nulls or the same reference are equal, and a single null is not. Otherwise the
        /// virtual Equals runs, so comparing two RollTemplates through this operator still includes
        /// their patterns.
        /// </summary>
        public static bool operator ==(MaterialTemplate obj1, MaterialTemplate obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(MaterialTemplate obj1, MaterialTemplate obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Returns startingId if no item has it, and otherwise tries startingId-1, startingId-2 and
        /// so on until one is unused. For example, with items "Felt" and "Felt-1", the loop rejects
        /// both and returns "Felt-2". Suffixes always attach to startingId, never to an earlier
        /// candidate, and each try rescans the whole collection.
        /// </summary>
        public static string GetUniqueId<T>(ICollection<T> collection, string startingId, Func<T, string> itemIdFunc)
        {
            var id = 1;
            var materialId = startingId;

            while (collection.Any(f => itemIdFunc(f) == materialId))
            {
                materialId = string.Format("{0}-{1}", startingId, id);
                id++;
            }

            return materialId;
        }

        /// <summary>
        /// Formats the identifier, a colon and a space, then the display name, for example "M1:
        /// Felt".
        /// </summary>
        public override string ToString()
        {
            return MaterialId + ": " + FriendlyName;
        }
    }
}
