/*
 * A bindable measurement that pairs a name with a numeric value, routing both property setters
 * through the base class's Set helper.
 */
using Quaneren.Core;

namespace Quaneren.PartLibrary.LibraryManagement
{
	public class PartMeasurementItem : ObservableObject
	{
		private string _name;

		private double _value;

		public PartMeasurementItem() { }

		public PartMeasurementItem(string name, double value)
		{
			_name = name;
			_value = value;
		}

		public string Name
		{
			get => _name;
			set => Set(() => Name, ref _name, value);
		}

		public double Value
		{
			get => _value;
			set => Set(() => Value, ref _value, value);
		}
	}
}
