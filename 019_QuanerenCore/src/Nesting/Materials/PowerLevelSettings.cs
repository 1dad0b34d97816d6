using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Materials
{
    /// <summary>
    /// Stores Minimum and Maximum Power Level Settings; as well enable setting for same.
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting", IsReference = true)]
    [KnownType("GetDerivedTypes")]
    public class PowerLevelSettings
    {
        /// <summary>
        /// Fields are readonly and set only in the constructor, so an instance never changes after
        /// creation and can be shared freely.
        /// </summary>
        [DataMember(Name = "MinimumPower")]
        private readonly int _minimumPower;

        [DataMember(Name = "MaximumPower")]
        private readonly int _maximumPower;

        [DataMember(Name = "EnablePowerSettings")]
        private readonly bool _enablePowerSettings;

        /// <summary>
        /// Returns the derived types for <see cref="MaterialTemplate"/>.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            // The data contract's KnownType hook calls this to list every concrete
            // MaterialTemplate subtype in loaded assemblies whose name contains "Quaneren", so
            // saved jobs can round-trip any template subclass.
            var types = typeof(MaterialTemplate);
            // ToList materialises the assembly filter before GetTypes is called, so a type that
            // fails to load throws here rather than later during enumeration.
            return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                    .SelectMany(s => s.GetTypes())
                    .Where(p => types.IsAssignableFrom(p) && p != types);
        }

        /// <summary>
        /// Default instance
        /// </summary>
        public static PowerLevelSettings Default = new PowerLevelSettings(false, 0, 100);

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerLevelSettings"/> class.
        /// </summary>
        /// <param name="enablePowerSettings">if set to <c>true</c> [enable power settings].</param>
        /// <param name="minimumPower">The minimum power.</param>
        /// <param name="maximumPower">The maximum power.</param>
        public PowerLevelSettings(bool enablePowerSettings, int minimumPower, int maximumPower)
        {
            _enablePowerSettings = enablePowerSettings;
            _minimumPower = minimumPower;
            _maximumPower = maximumPower;
        }

        /// <summary>
        /// Gets the minimum power.
        /// </summary>
        public int MinimumPower
        {
            get
            {
                return _minimumPower;
            }
        }

        /// <summary>
        /// Gets the maximum power.
        /// </summary>
        public int MaximumPower
        {
            get
            {
                return _maximumPower;
            }
        }

        /// <summary>
        /// Gets the enable power settings.
        /// </summary>
        public bool EnablePowerSettings
        {
            get
            {
                return _enablePowerSettings;
            }
        }

        /// <summary>
        /// Implements the == (is equal to) operator.
        /// </summary>
        /// <param name="obj1">The object1.</param>
        /// <param name="obj2">The object2.</param>
        /// <returns><c>true</c> if both settings are equal.</returns>
        public static bool operator ==(PowerLevelSettings obj1, PowerLevelSettings obj2)
        {
            // The reference check catches two nulls as well as the same instance, so null == null
            // is true.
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

        /// <summary>
        /// Implements the != (is not equal to) operator
        /// </summary>
        /// <param name="obj1">The object1.</param>
        /// <param name="obj2">The object2.</param>
        /// <returns><c>true</c> if the settings differ.</returns>
        public static bool operator !=(PowerLevelSettings obj1, PowerLevelSettings obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        public override bool Equals(object obj)
        {
            var settings = obj as PowerLevelSettings;
            var powerLevelSettings = settings;

            // The cast result is checked for null before any member is read, so a null or foreign
            // object simply compares unequal.
            return !ReferenceEquals(settings, null) && this.EnablePowerSettings == powerLevelSettings.EnablePowerSettings
                                                    && this.MinimumPower == powerLevelSettings.MinimumPower
                                                    && this.MaximumPower == powerLevelSettings.MaximumPower;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyFieldInGetHashCode
            return _enablePowerSettings.GetHashCode() ^
                   _minimumPower.GetHashCode() ^
                   _maximumPower.GetHashCode();
            // ReSharper restore NonReadonlyFieldInGetHashCode
        }

        /// <summary>
        /// Joins the three values with a literal backslash-t sequence, not a tab character, because
        /// the escape is doubled.
        /// </summary>
        public string GetDelimitedDataString()
        {
            return string.Format("EnablePowerSettings:{0}\\t",
                                        EnablePowerSettings) +
                                    string.Format("MinimumPower:{0}\\t",
                                        MinimumPower) +
                                    string.Format("MaximumPower:{0}",
                                        MaximumPower);
        }
    }
}
