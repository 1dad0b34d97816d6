/*
 * Delegate that parses a string into T, given a default-value factory and an error record.
 */
using System;

namespace Quaneren.Core.Serialization
{
	public delegate T AtomicValueConverterMethod<T>(string value, Func<T> defaultValueFunction, AtomicErrorRecord record);
}
