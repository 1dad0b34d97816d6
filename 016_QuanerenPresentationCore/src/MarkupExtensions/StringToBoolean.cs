using System;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Markup extension class which translates a string to boolean value.
    /// </summary>
    [MarkupExtensionReturnType(typeof(bool))]
    public sealed class StringToBoolean : MarkupExtension
    {
        /// <summary>
        /// Creates a new instance of the <see cref="StringToBoolean">markup extension</see> class.
        /// </summary>
        /// <param name="value">Object to wrap in markup extension.</param>
        public StringToBoolean(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Returns object that is set as value of the target property for this markup extension.
        /// Since the string value comes from XAML file, the <paramref name="serviceProvider"/>
        /// argument defines the context of the XAML file.
        /// From the serviceProvider you could inspect if the string came from resources, style etc.
        /// This in combination wuth binding allows us to do very nice things indeed.
        /// Output value could be instance of the <see cref="MarkupExtension">markup extension</see>.
        /// </summary>
        /// <param name="serviceProvider">Object which can provide services for the markup extension.</param>
        /// <returns>The object value to set on the property where the extension is applied.</returns>
        /// <exception cref="NotSupportedException">Thrown if the specified value is not supported.</exception>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Letter case is ignored, so "True" and "TRUE" are accepted. A null Value throws
            // NullReferenceException.
            switch (Value.ToLower())
            {
                case "true":
                    return true;

                case "false":
                    return false;

                default:
                    throw new NotSupportedException("Not supported value for markup extension.");
            }
        }

        /// <summary>
        /// Supported property on constructor.
        /// </summary>
        [ConstructorArgument("type")]
        public string Value { get; set; }
    }
}
