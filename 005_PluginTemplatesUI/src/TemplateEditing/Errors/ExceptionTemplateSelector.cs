/*
 * Chooses the XAML data template that displays an exception, by mapping its exact runtime type to
 * a resource key. The key is then looked up from the container element. Any exception type not
 * listed falls back to the general engine-exception template.
 */
using System.Windows;
using System.Windows.Controls;
using Templates.Engine.Exceptions;

namespace Plugin.Templates.UI.TemplateEditing.Errors
{
    class ExceptionTemplateSelector : DataTemplateSelector
    {
        private static ExceptionTemplateSelector _default;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public static ExceptionTemplateSelector Default => _default ?? (_default = new ExceptionTemplateSelector());

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Resource lookup needs a FrameworkElement, so other containers get no template.
            var fe = container as FrameworkElement;
            if (fe == null)
                return null;

            var ex = item as System.Exception;

            if (ex == null)
                return null;

            var exceptionType = ex.GetType();

            string templateKey;
            // Types are compared exactly, so a subclass of, say, TemplatePathException gets the
            // general template rather than the path one.
            if (exceptionType == typeof(PositionerComputationException))
                templateKey = "PositionerComputationExceptionTemplate";
            else if (exceptionType == typeof(RecursiveDefinitionException))
                templateKey = "RecursiveDefinitionExceptionTemplate";
            else if (exceptionType == typeof(TemplatePathException))
                templateKey = "TemplatePathExceptionTemplate";
            else if (exceptionType == typeof(TemplatePointException))
                templateKey = "TemplatePointExceptionTemplate";
            else if (exceptionType == typeof(TwoPointControlException))
                templateKey = "TwoPointControlExceptionTemplate";
            else if (exceptionType == typeof(EntityComputationException))
                templateKey = "EntityComputationExceptionTemplate";
            else
                templateKey = "TemplatesEngineExceptionTemplate";

            // The search runs upward from the container through the application resources, and it
            // yields null when the key is missing or the resource is not a DataTemplate.
            return fe.TryFindResource(templateKey) as DataTemplate;
        }
    }
}
