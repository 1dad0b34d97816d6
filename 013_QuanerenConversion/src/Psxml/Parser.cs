using System;

namespace Quaneren.Conversion.Psxml {
	/// <summary>
	/// Parses a string into an object.
	/// </summary>
	public delegate Boolean Parser<T> ( String str, out T value );

}
