/*
 * Produces a list of an enum type's values, optionally cut to a window given by Index and Count.
 * When a converter is set, the list holds the converter's output for each value instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(string))]
    public class Enumerations : MarkupExtension
    {
        public Enumerations()
        {

        }

        public Enumerations(Type enumType)
        {
            EnumType = enumType;
        }

        public Enumerations(Type enumType, IValueConverter converter)
        {
            EnumType = enumType;
            Converter = converter;
        }

        public Enumerations(Type enumType, int index, int count)
        {
            EnumType = enumType;
            Index = index;
            Count = count;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Converter != null)
            {
                // Convert receives EnumType as the target type and null for both the parameter and
                // the culture.
                var values = Enum.GetValues(EnumType).Cast<object>().Select(v => Converter.Convert(v, EnumType, null, null));
                // A Count of 0 means no window and Index is ignored; Index 2 with Count 3 on a
                // ten-member enum yields the third through fifth entries.
                if (Count != 0)
                {
                    return values.Skip(Index).Take(Count).ToList();
                }
                return values.ToList();
            }
            else
            {
                // Without a converter, each name is parsed back, so the list still holds enum
                // values rather than strings.
                var names = Enum.GetNames(EnumType);
                IEnumerable<string> enumArray = Count != 0 ? names.Skip(Index).Take(Count) : names;
                return enumArray.Select(s => Enum.Parse(EnumType, s)).ToList();
            }
        }

        [ConstructorArgument("enumType")]
        public Type EnumType { get; set; }

        [ConstructorArgument("converter")]
        public IValueConverter Converter { get; set; }

        [ConstructorArgument("index")]
        public int Index { get; set; }

        [ConstructorArgument("count")]
        public int Count { get; set; }
    }
}
