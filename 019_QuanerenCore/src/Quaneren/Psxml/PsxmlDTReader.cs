/*
 * Reads values of type T from XML in two forms. The single form is an element named _strName, with
 * the value in attribute "d" and an optional name in "n". The array form is an element named
 * _strArrayName, holding either whitespace-separated values in "d" or nested children. Append
 * dispatches on the element name, GetArray picks between inline text and children, and GetChildren
 * selects matching children by XPath using the "p" prefix registered in _dt.nsmgr. The lookup
 * helpers gather values and names in parallel lists, then choose by name and fall back to unnamed
 * values in order. Parse failures are logged through _dt and skipped.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.Psxml
{
    public class PsxmlDTReader<T>
    {
        protected string    _strName;
        protected string    _strArrayName;
        protected PsxmlDT   _dt;
        protected Parser<T> _parser;

        public PsxmlDTReader(string name, string arrayName, Parser<T> parser, PsxmlDT dt)
        {
            _strName = name;
            _strArrayName = arrayName;
            _dt = dt;
            _parser = parser;
        }

        /// <summary>
        /// Splits on space, newline and tab and skips empty pieces. The return value counts every
        /// non-empty token, including ones that failed to parse, so it can exceed the number of
        /// values added. For doubles, "1 x 3" adds 1 and 3, logs x, and returns 3.
        /// </summary>
        private int ParseArray(string strV, List<T> values)
        {
            int nFound = 0;
            string[] astr = strV.Split(new char[] { ' ', '\n', '\t' });
            foreach (string str in astr)
            {
                string strT = str.Trim();
                if (strT.Length == 0)
                    continue;

                ++nFound;

                T value;
                if (_parser(strT, out value))
                    values.Add(value);
                else
                    _dt.LogError("<{1}/> [<{2}/>]: bad array parse of '{0}'", strT, _strArrayName, _strName);
            }

            return nFound;
        } // ParseArray()

        public void Append(XmlElement ele, List<T> values)
        {
            Append(ele, values, null);
        } // Append()

        /// <summary>
        /// Elements matching neither name are ignored. When names is given, each single value adds
        /// one name so the two lists stay parallel, and a failed parse adds neither.
        /// </summary>
        public void Append(XmlElement ele, List<T> values, List<string> names)
        {
            if (ele.LocalName == _strName)
            {
                T value;
                string str = _dt.GetAttribute(ele, "d");
                if (_parser(str, out value))
                {
                    values.Add(value);
                    if (names != null)
                        names.Add(_dt.GetAttribute(ele, "n"));
                }
                else
                    _dt.LogError(ele, "<" + _strName + "/>", "bad parse of '{0}'", str);
            }
            else if (ele.LocalName == _strArrayName)
            {
                GetArray(ele, values, names);
            }
        } // Append()

        private void GetArray(XmlElement ele, List<T> values)
        {
            GetArray(ele, values, null);
        } // GetArray()

        private void GetArray(XmlElement ele, List<T> values, List<string> names)
        {
            XmlAttribute attr = ele.Attributes.GetNamedItem(@"d") as XmlAttribute;
            if (attr != null)
            {
                // Array values get empty names, which the lookup helpers treat as unnamed.
                int n = ParseArray(attr.Value, values);
                if (names != null)
                {
                    for (int i = 0; i < n; ++i)
                        names.Add("");
                }
            }
            else
                GetChildren(ele, values, names);
        } // GetArray()

        public void GetChildren(XmlElement eleRoot, List<T> values)
        {
            GetChildren(eleRoot, values, null);
        } // GetChildren()

        public virtual void GetChildren(XmlElement eleRoot, List<T> values, List<string> names)
        {
            string strPath = "p:" + _strName + " | p:" + _strArrayName;
            XmlNodeList nodes = eleRoot.SelectNodes(strPath, _dt.nsmgr);
            foreach(XmlElement ele in nodes)
            {
                Append(ele, values, names);
            }
        } // GetChildren()

        /// <summary>
        /// A value whose name matches wins, and otherwise the first unnamed value is used. If
        /// neither exists, it returns false and leaves value untouched. SortedList.Add throws
        /// ArgumentException if two children carry the same name.
        /// </summary>
        public bool GetNamedOrDefaultChild(XmlElement ele, ref T value, string name)
        {
            List<T> values = new List<T>();
            List<string> names = new List<string>();
            GetChildren(ele, values, names);
            List<T> unnamed = new List<T>();
            SortedList<string,T> named = new SortedList<string,T>();
            for (int i = 0; i < values.Count; ++i)
            {
                string strName = names[i];
                if (strName == null || strName.Length == 0d)
                    unnamed.Add(values[i]);
                else
                    named.Add(names[i], values[i]);
            }

            if (named.ContainsKey(name))
                value = named[name];
            else
            if (unnamed.Count > 0)
                value = unnamed[0];
            else
            {
                return false;
            }

            return true;
        } // GetNamedOrDefaultChild()

        /// <summary>
        /// Fills each slot from its name if present, otherwise from the next unused unnamed value.
        /// For example, names {"a","b","c"} with a named child "a" and one unnamed child u1 fill a
        /// and u1, leave slot c unchanged, and return false.
        /// </summary>
        public bool GetNamedOrDefaultChildren(XmlElement ele, ref T[] valuesOut, string[] namesToFind)
        {
            if (valuesOut == null || namesToFind == null || valuesOut.Length != namesToFind.Length)
                throw new ArgumentException("Must have equal number of values and names", "valuesOut");

            List<T> values = new List<T>();
            List<string> names = new List<string>();
            GetChildren(ele, values, names);

            List<T> unnamed = new List<T>();
            SortedList<string, T> named = new SortedList<string, T>();
            for (int i = 0; i < values.Count; ++i)
            {
                string strName = names[i];
                if (strName == null || strName.Length == 0d)
                    unnamed.Add(values[i]);
                else
                    named.Add(names[i], values[i]);
            }

            bool hasMore = true;
            int counter = 0;
            int max = valuesOut.Length;
            for (int i = 0; i < max; ++i)
            {
                string name = namesToFind[i];
                if (named.ContainsKey(name))
                    valuesOut[i] = named[name];
                else if (counter < unnamed.Count)
                    valuesOut[i] = unnamed[counter++];
                else
                {
                    hasMore = false;
                }
            }

            return hasMore;
        } // GetNamedOrDefaultChildren()

        public bool GetFirstChild(XmlElement ele, ref T value)
        {
            List<T> values = new List<T>();
            GetChildren(ele, values);
            if (values.Count > 0)
            {
                value = values[0];
                return true;
            }
            else
                return false;
        } // GetFirstChild()
       
    }
}
