/*
 * XAML markup extension that yields one of two values chosen by IsDevelopmentMode. Because that
 * flag is fixed at false, ProvideValue returns FalseValue. The two-argument constructor lets XAML
 * pass both values positionally.
 */
using System;
using System.Windows.Markup;

namespace Quaneren.PatternSmith.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof (object))]
    public class InDevelopmentModeExtension : MarkupExtension
    {
        public InDevelopmentModeExtension()
        {
        }

        public InDevelopmentModeExtension(object trueValue, object falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (!IsDevelopmentMode)
            {
                return FalseValue;
            }
            return TrueValue;
        }

        static public bool IsDevelopmentMode => false;
        [ConstructorArgument("trueValue")] public object TrueValue { get; set; }
        [ConstructorArgument("falseValue")] public object FalseValue { get; set; }
    }
}
