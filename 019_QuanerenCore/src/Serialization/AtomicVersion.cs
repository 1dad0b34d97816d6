/*
 * One versioned format of an AtomicElement<T>: its element name, a writer delegate
 * (ObjectConverter) and exactly one reader delegate. The reader either parses the element's text
 * (ValueConverter) or the whole element (ElementConverter). AtomicElement<T> chooses the instance
 * whose Version matches and calls ObjectConverter to write and GetValue to read.
 */
using System;
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    public class AtomicVersion<T>
    {
        readonly int _version;
        readonly XName _name;
        readonly AtomicValueConverterMethod<T> _valueConverter;
        readonly AtomicElementConverterMethod<T> _elementConverter;
        readonly AtomicObjectConverterMethod<T> _objectConverter;
        
        /// <summary>
        /// The private constructor is shared by both public ones, which differ only in which reader
        /// delegate they store.
        /// </summary>
        AtomicVersion(int version, XName name, AtomicObjectConverterMethod<T> objectConverter)
        {
            _version = version;
            _name = name;
            _objectConverter = objectConverter;
        }

        public AtomicVersion(int version, XName name, AtomicValueConverterMethod<T> valueConverter, AtomicObjectConverterMethod<T> objectConverter) : this(version, name, objectConverter)
        {
            _valueConverter = valueConverter;
        }

        public AtomicVersion(int version, XName name, AtomicElementConverterMethod<T> elementConverter, AtomicObjectConverterMethod<T> objectConverter) : this(version, name, objectConverter)
        {
            _elementConverter = elementConverter;
        }

        public int Version => _version;

        public XName Name => _name;

        public AtomicValueConverterMethod<T> ValueConverter => _valueConverter;

        public AtomicElementConverterMethod<T> ElementConverter => _elementConverter;

        public AtomicObjectConverterMethod<T> ObjectConverter => _objectConverter;

        public T GetValue(XElement element, int version, Func<T> defaultValueFunction, AtomicErrorRecord record)
        {
            // When no ValueConverter was given, the ElementConverter gets the whole element,
            // including its children and attributes. Otherwise only element.Value, the
            // concatenated text, is passed on.
            return ValueConverter == null ? ElementConverter(element, version, defaultValueFunction, record) : ValueConverter(element.Value, defaultValueFunction, record);
        }
    }
}
