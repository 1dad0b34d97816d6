/*
 * XAML markup extension that pairs a value binding with a units binding in a MultiBinding. The
 * value is converted through the shared LengthUnitsConverter, with the units as the converter
 * parameter. ProvideValue builds a new MultiBinding and a new converter wrapper each time the
 * extension is applied. Each wrapper keeps the most recent units so that ConvertBack can use them.
 */
using Quaneren.Presentation.Core.Converters;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    public class LengthUnitBinding : MarkupExtension
    {
        public LengthUnitBinding()
            : base()
        {
        }

        public LengthUnitBinding(Binding binding)
        {
            Binding = binding;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var multiBinding = new MultiBinding();

            // The order matters: the converter reads the value at index 0 and the units at index
            // 1. Units must be set before this runs, and this step sets Mode to OneWay on the
            // Binding object it holds.
            multiBinding.Bindings.Add(Binding);
            Units.Mode = BindingMode.OneWay;
            multiBinding.Bindings.Add(Units);

            multiBinding.Converter = new LengthUnitsConverterWrapper();

            return multiBinding.ProvideValue(serviceProvider);
        }

        public Binding Binding { get; set; }

        public Binding Units { get; set; }

        private class LengthUnitsConverterWrapper : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            private object _lastParameter;

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values.Length != 2)
                {
                    Debugger.Break();
                    throw new ArgumentOutOfRangeException("values", $"There must be 2 values to convert.  Value count: {values.Length}");
                }

                // Stored so that ConvertBack, which receives no units, converts with the units
                // last seen. Before the first Convert call this is null.
                _lastParameter = values[1];

                return LengthUnitsConverter
                    .GetSingleton()
                    .Convert(values[0], targetType, _lastParameter, culture);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // Only one value is returned, for the first binding, so the OneWay units binding
                // receives nothing.
                return new[]
                {
                    LengthUnitsConverter
                        .GetSingleton()
                        .ConvertBack(value, targetTypes[0], _lastParameter, culture)
                };
            }

            #endregion IMultiValueConverter Members
        }
    }
}
