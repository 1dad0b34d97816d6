/*
 * Inverts visibility in both directions: Visible becomes Collapsed, or the Visibility given as
 * ConverterParameter, while Hidden and Collapsed become Visible. Convert and ConvertBack share
 * InvertVisibility and differ only in the result for a value that is not a Visibility.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
	public class InverseVisibilityConverter : MarkupExtension, IValueConverter
	{
		private static InverseVisibilityConverter _converter;

		public InverseVisibilityConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new InverseVisibilityConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is Visibility inputValue))
			{
				// Convert treats a value that is not a Visibility as hidden, so the target shows.
				return Visibility.Visible;
			}

			var visibilityParam = parameter is Visibility visibilityInput ? new Visibility?(visibilityInput) : null;

			return InvertVisibility(inputValue, visibilityParam);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is Visibility inputValue))
			{
				// ConvertBack returns Collapsed for a value that is not a Visibility.
				return Visibility.Collapsed;
			}

			var visibilityParam = parameter is Visibility visibilityInput ? new Visibility?(visibilityInput) : null;

			return InvertVisibility(inputValue, visibilityParam);
		}

		/// <summary>
		/// For example, Visible with parameter Hidden returns Hidden, which keeps the layout space,
		/// while Visible with no parameter returns Collapsed. Values outside the three defined
		/// members throw.
		/// </summary>
		private static Visibility InvertVisibility(Visibility visibility, Visibility? hiddenVisibility)
		{
			switch (visibility)
			{
				case Visibility.Visible:
					return hiddenVisibility ?? Visibility.Collapsed;
				case Visibility.Hidden:
				case Visibility.Collapsed:
					return Visibility.Visible;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
