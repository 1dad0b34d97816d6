/*
 * Finds the material instances in a collection that use a given template, comparing templates with
 * ==. The result is filtered lazily each time it is enumerated.
 */
using Quaneren.Core.Nesting.Materials;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class MaterialCollectionExtensions
    {
        #region Public

        public static IEnumerable<MaterialInstance> GetInstances(this MaterialCollection collection, MaterialTemplate template)
        {
            return collection.Instances.Where(i => i.Template == template);
        }

        #endregion Public
    }
}
