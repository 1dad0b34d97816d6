/*
 * Gives a material's files and combined pattern properties a way back to the material. They read
 * its properties and every pattern property of one type, and list the patterns or nests it takes
 * from a file. They can remove one kind of pattern property from all its patterns, and they report
 * changes so that the combined property is added, refreshed or dropped.
 */
using System;
using System.Collections.Generic;
using Workflow.ProductCreate.Properties;

namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// A material of the edited product, as its files and combined pattern properties see it.
    /// </summary>
    public interface IProductMaterial : IPropertyParent
    {
        IProduct GetParent();

        IEnumerable<Property> GetProperties();

        IEnumerable<T> GetPatternProperties<T>() where T : Property;

        List<PatternInfo> GetPatternList(string filePath);

        List<NestInfo> GetNestList(string filePath);

        void RemoveRotationalPatternProperty();

        void RemoveInitialPatternRotationProperty();

        void RemoveTextReplacementProperty(MaterialPatternsTextReplacement property);

        void OnRotationalPatternPropertyChanged(PropertyChangedType changedType);

        void OnInitialPatternRotationPropertyChanged(PropertyChangedType changedType);

        void OnTextReplacementPropertyChanged(PropertyChangedType changedType, Guid groupId);
    }
}
