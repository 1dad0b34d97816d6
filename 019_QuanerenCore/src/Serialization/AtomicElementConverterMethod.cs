/*
 * Reads a T from an XML element at a version, given a default factory and an error record.
 */
using System;
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    public delegate T AtomicElementConverterMethod<T>(XElement element, int version, Func<T> defaultValueFunction, AtomicErrorRecord record);
}
