using System;

namespace Quaneren.Conversion.Psxml {
	/// <summary>
	/// Converts <paramref name="value"/> into a string.
	/// </summary>
	public delegate String Formatter<T> ( T value );

}
