/*
 * Marks a class with an enum type whose number of members sets how many comma-separated columns a
 * CSV row needs to become an instance of that class.
 */
using System;
using System.Reflection;

namespace Quaneren.Conversion.Csv
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public class DataTablePropertiesAttribute : Attribute
    {
        public DataTablePropertiesAttribute(Type propertiesType)
        {
            if (propertiesType == null)
                throw new ArgumentNullException(nameof(propertiesType));

            PropertiesType = propertiesType;
        }

        public Type PropertiesType { get; private set; }

        /// <summary>
        /// Counts the enum's names, so an enum with four members gives 4; Enum.GetNames throws if
        /// PropertiesType is not an enum.
        /// </summary>
        public int PropertyCount => Enum.GetNames(PropertiesType).Length;
    }
}
