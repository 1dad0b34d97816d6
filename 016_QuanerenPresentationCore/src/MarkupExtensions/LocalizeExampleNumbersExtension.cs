/*
 * Formats a list of example numbers as a parenthesised string, separated by the current culture's
 * group separator, so separator choices appear in the user's number format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Localize example numbers in separator dropdown. 
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LocalizeExampleNumbersExtension : MarkupExtension
    {
        /// <summary>
        /// Provides the <see cref="LocalizeExampleNumbersExtension"/>.
        /// </summary>
        public LocalizeExampleNumbersExtension()
        {
        }

        public LocalizeExampleNumbersExtension(IEnumerable<double> numbers)
        {
            Numbers = numbers;
        }

        /// <summary>
        /// Gets or sets the example numbers to localize.
        /// </summary>
        [ConstructorArgument("numbers")]
        public IEnumerable<double> Numbers { get; set; }

        /// <summary>
        /// Provide localized the translated examples
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {

            // Numbers must be set, since ToList throws on null; an empty sequence gives "()".
            List<double> numbers = Numbers.ToList();
            StringBuilder localizedNumbers = new StringBuilder();
            localizedNumbers.Append("(");

            for (int i = 0; i < numbers.Count; i++)
            {
                // "G" without a provider uses the current culture, so the decimal separator
                // follows it as well; 1.5 and 2 give "(1.5, 2)" under en-US and "(1,5. 2)" under
                // de-DE.
                localizedNumbers.Append(numbers[i].ToString("G"));
                // The separator is added only between items, never after the last one.
                if (i < numbers.Count - 1)
                {
                    localizedNumbers.Append(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator + " ");
                }
            }
            localizedNumbers.Append(")");
            return localizedNumbers.ToString();
        }
    }
}
