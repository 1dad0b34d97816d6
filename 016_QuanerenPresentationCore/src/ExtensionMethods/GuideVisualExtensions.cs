/*
 * Runs a function on a guide visual only when it is of type T. When the cast fails or the visual
 * is null, it returns default(TR), which is null or zero.
 */
using System;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class GuideVisualExtensions
    {
        public static TR As<T, TR> (this GuideVisual entity, Func<T,TR> method) where T : GuideVisual
        {
            var item = entity as T;
            if (item == null)
                return default(TR);

            return method(item);
        }
    }
}
