using System;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(object))]
    public class InDebugModeExtension : MarkupExtension
    {
        public InDebugModeExtension()
        {
        }
        public InDebugModeExtension(object trueValue, object falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (!IsDebugMode)
            {
                return FalseValue;
            }

            return TrueValue;
        }

        public bool IsDebugMode
        {
#if DEBUG
            get => true;
#else
            get => false;
#endif
        }

        [ConstructorArgument("trueValue")]
        public object TrueValue { get; set; }

        [ConstructorArgument("falseValue")]
        public object FalseValue { get; set; }
    }
}
