/*
 * Reads and writes typed XML attributes and elements with the help of a namespace manager. Getters
 * look up a plain or prefixed name and parse the text as bool, int, double, Guid, plot type, seam
 * style, constraint or fill style. Nullable getters return null when the attribute is absent or
 * cannot be parsed, and log the second case to Errors. Overloads that take a default substitute
 * it. Writers create nodes in the owner document, and their default-taking overloads skip values
 * equal to the default, so defaults never reach the XML. The instance also carries a verbosity
 * flag, a significant-figures setting with a cached format string, and named counters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.Psxml
{
    public class PsxmlDT
    {
        // member data
        private XmlNamespaceManager _nsmgr;

        /// <summary>
        /// PsxmlDTWriter reads this to decide whether to emit "n" id attributes.
        /// </summary>
        private bool _bVerbose = false;
        /// <summary>
        /// Both lookup maps are built lazily on first use and then kept for the instance's
        /// lifetime.
        /// </summary>
        private SortedList<string, PlotType> _mapPlotType;
        private SortedList<string, SeamStyle> _mapSeamStyle;

        private int _nSigFigs = 8;

        /// <summary>
        /// Cache for ScalarFormat; null means it must be rebuilt.
        /// </summary>
        private string _strScalarFormat = null;

        private List<string> _errors = new List<string>();

        /// <summary>
        /// Named tallies kept by IncramentCounter and AddToCounter; nothing here reads them back.
        /// </summary>
        private Dictionary<string, int> _counters = new Dictionary<string, int>();

        public PsxmlDT(XmlNamespaceManager namespaces)
        {
            _nsmgr = namespaces;
        }

        public PsxmlDT(XmlNamespaceManager namespaces, bool verbose, int significantFigures) : this(namespaces)
        {
            IsVerbose = verbose;
            SignificantFigures = significantFigures;
        } // PsxmlDT(bool, int)

        public XmlNamespaceManager nsmgr
        {
            get { return _nsmgr; }
            set { _nsmgr = value; }
        } // nsmgr

        public bool IsVerbose
        {
            get { return _bVerbose; }
            set { _bVerbose = value; }
        } // IsVerbose

        public int SignificantFigures
        {
            get { return _nSigFigs; }
            set
            {
                // The cached format is dropped only when the count actually changes, and it is
                // rebuilt on the next ScalarFormat read.
                if (_nSigFigs != value)
                {
                    _strScalarFormat = null;
                    _nSigFigs = value;
                }
            }
        } // SignificantFigures


        // parse routines
        public bool? ParseBool(string str)
        {
            // Matching is case-insensitive after lowercasing, so "T", "True" and "1" all give
            // true; a null str throws, and any unknown text gives null.
            str = str.ToLower();
            if (str == "t" || str == "1" || str == "true")
                return true;
            else if (str == "f" || str == "0" || str == "false")
                return false;
            else
                return null;
        } // ParseBool()

        public static bool DoubleTryParse(string str, out double data)
        {
            // The invariant culture fixes '.' as the decimal point, so "1.5" parses on every
            // machine; with Float style, "1,5" fails instead of being read as 1.5.
            return Double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture as IFormatProvider, out data);
        } // DoubleTryParse()

        public static bool Point2dTryParse(string str, out Point2d pt)
        {
            return Point2d.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture as IFormatProvider, out pt);
        } // Point2dTryParse()

        public static bool Point3dTryParse(string str, out Point3d pt)
        {
            return Point3d.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture as IFormatProvider, out pt);
        } // Point3dTryParse()

        /// <summary>
        /// Each plot type can be reached by its lowercase name or by a digit from 0 to 5. The names
        /// match _strPT, so AddPTAttribute output reads back.
        /// </summary>
        private SortedList<string, PlotType> PlotTypeMap
        {
            get
            {
                if (_mapPlotType == null)
                {
                    _mapPlotType = new SortedList<string, PlotType>();
                    _mapPlotType.Add("plot", PlotType.Plot);
                    _mapPlotType.Add("cut",  PlotType.Cut);
                    _mapPlotType.Add("ref",  PlotType.Ref);
                    _mapPlotType.Add("cut2", PlotType.Cut2);
                    _mapPlotType.Add("dxftext", PlotType.DxfText);
                    _mapPlotType.Add("stitches", PlotType.Stitches);
                    _mapPlotType.Add("0", PlotType.Plot);
                    _mapPlotType.Add("1", PlotType.Cut);
                    _mapPlotType.Add("2", PlotType.Ref);
                    _mapPlotType.Add("3", PlotType.Cut2);
                    _mapPlotType.Add("4", PlotType.DxfText);
                    _mapPlotType.Add("5", PlotType.Stitches);
                }

                return _mapPlotType;

            } // PlotTypeMap

        } // PlotTypeMap()

        public PlotType? ParsePlotType(string str)
        {
            // Lowercased first, so "Cut" and "CUT" both map to PlotType.Cut.
            str = str.ToLower();

            PlotType pt;
            if (PlotTypeMap.TryGetValue(str, out pt))
                return pt;
            else
                return null;
        } // ParsePlotType()

        /// <summary>
        /// The digit codes do not follow the alphabetical order of the names: 0 is extend, 1 slant,
        /// 2 square, 3 mirror and 4 return.
        /// </summary>
        private SortedList<string, SeamStyle> SeamStyleMap
        {
            get
            {
                if (_mapSeamStyle == null)
                {
                    _mapSeamStyle = new SortedList<string, SeamStyle>();
                    _mapSeamStyle.Add("extend", SeamStyle.Extend);
                    _mapSeamStyle.Add("mirror", SeamStyle.Mirror);
                    _mapSeamStyle.Add("return", SeamStyle.Return);
                    _mapSeamStyle.Add("slant",  SeamStyle.Slant);
                    _mapSeamStyle.Add("square", SeamStyle.Square);
                    _mapSeamStyle.Add("0", SeamStyle.Extend);
                    _mapSeamStyle.Add("3", SeamStyle.Mirror);
                    _mapSeamStyle.Add("4", SeamStyle.Return);
                    _mapSeamStyle.Add("1", SeamStyle.Slant);
                    _mapSeamStyle.Add("2", SeamStyle.Square);
                }

                return _mapSeamStyle;

            } // SeamStyleMap

        } // SeamStyleMap

        public SeamStyle? ParseSeamStyle(string str)
        {
            str = str.ToLower();

            SeamStyle pt;
            if (SeamStyleMap.TryGetValue(str, out pt))
                return pt;
            else
                return null;
        } // ParseSeamStyle()


        // get attribute routines

        public string GetAttribute(XmlElement ele, string qname)
        {
            XmlNode node = null;
            // A name with exactly one colon, such as "psk:id", is split: the prefix is resolved
            // through _nsmgr and "id" is looked up in that namespace. Any other name, such as
            // "class", is matched whole with no namespace.
            string[] astr = qname.Split(new char[] { ':' });
            if (astr.Length == 2)
                node = ele.Attributes.GetNamedItem(astr[1], _nsmgr.LookupNamespace(astr[0]));
            else
                node = ele.Attributes.GetNamedItem(qname);

            if (node != null)
                return node.Value;
            else
                return null;
        } // GetAttribute(string)

        public string GetAttribute(XmlElement ele, string qname, string def)
        {
            // Only a missing attribute falls back to def, so an empty string is returned as is.
            string str = GetAttribute(ele, qname);
            if (str == null)
                str = def;

            return str;
        } // GetAttribute(string, string)

        public Guid GetGuidAttribute(XmlElement ele, string qname, Guid def)
        {
            Guid? guid = GetGuidAttribute(ele, qname);
            if (guid.HasValue)
                return guid.Value;
            else
                return def;
        } // GetGuidAttribute()

        /// <summary>
        /// A missing attribute gives null without logging. Text the Guid constructor rejects is
        /// logged with the element and name, and then also gives null.
        /// </summary>
        public Guid? GetGuidAttribute(XmlElement ele, string qname)
        {
            string str = GetAttribute(ele, qname);
            if (str != null)
            {
                Guid guid;

                try
                {
                    guid = new Guid(str);

                    return guid;
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }

                LogError(ele, qname, "Bad Guid parse of \"" + str + "\"");
            }

            return null;
        } // GetGuidAttribute()
            
        public bool GetBoolAttribute(XmlElement ele, string qname, bool def)
        {
            bool? data = GetBoolAttribute(ele, qname);
            if (data.HasValue)
                return data.Value;
            else
                return def;
        } // GetBoolAttribute()

        public bool? GetBoolAttribute(XmlElement ele, string qname)
        {
            string str = GetAttribute(ele, qname);
            if (str != null)
            {
                // Goes through ParseBool, so the same case-insensitive t/f/1/0/true/false set
                // applies here.
                bool? data = ParseBool(str);
                if (data.HasValue)
                    return data;
                LogError(ele, qname, "Bad bool parse of \"" + str + "\"");
            }

            return null;
        } // GetBoolAttribute()

        public int GetIntAttribute(XmlElement ele, string qname, int def)
        {
            int? data = GetIntAttribute(ele, qname);
            if (data.HasValue)
                return data.Value;
            else
                return def;
        } // GetIntAttribute()

        public int? GetIntAttribute(XmlElement ele, string qname)
        {
            string str = GetAttribute(ele, qname);
            if (str != null)
            {
                int data = 0;
                // Non-numeric or out-of-range text fails TryParse and is logged; an absent
                // attribute is not.
                if (Int32.TryParse(str, out data))
                    return data;
                LogError(ele, qname, "Bad int parse of \"" + str + "\"");
            }

            return null;
        } // GetIntAttribute()

        public double GetDoubleAttribute(XmlElement ele, string qname, double def)
        {
            double? data = GetDoubleAttribute(ele, qname);
            if (data.HasValue)
                return data.Value;
            else
                return def;
        } // GetDoubleAttribute()

        public double? GetDoubleAttribute(XmlElement ele, string qname)
        {
            string str = GetAttribute(ele, qname);
            if (str != null)
            {
                double data;
                // Uses the invariant-culture parse, matching the "g" format that
                // AddDoubleAttribute writes.
                if (DoubleTryParse(str, out data))
                    return data;
                LogError(ele, qname, "Bad double parse of \"" + str + "\"");
            }

            return null;
        } // GetDoubleAttribute()

        public PlotType GetPlotTypeAttribute(XmlElement ele, string qname, PlotType def)
        {
            PlotType? data = GetPlotTypeAttribute(ele, qname);
            if (data.HasValue)
                return data.Value;
            else
                return def;
        } // GetPlotTypeAttribute()

        public PlotType? GetPlotTypeAttribute(XmlElement ele, string qname)
        {
            string str = GetAttribute(ele, qname);
            if (str != null)
            {
                // Accepts the lowercase names and digit codes of PlotTypeMap.
                PlotType? data = ParsePlotType(str);
                if (data.HasValue)
                    return data;
                LogError(ele, qname, "Bad PlotType parse of \"" + str + "\"");
            }

            return null;
        } // GetPlotTypeAttribute()

        public SeamStyle GetSeamStyleAttribute(XmlElement ele, string qname, SeamStyle def)
        {
            SeamStyle? data = GetSeamStyleAttribute(ele, qname);
            if (data.HasValue)
                return data.Value;
            else
                return def;
        } // GetSeamStyleAttribute()

        public SeamStyle? GetSeamStyleAttribute(XmlElement ele, string qname)
        {
            string str = GetAttribute(ele, qname);
            if (str != null)
            {
                // Accepts the lowercase names and digit codes of SeamStyleMap.
                SeamStyle? data = ParseSeamStyle(str);
                if (data.HasValue)
                    return data;
                LogError(ele, qname, "Bad SeamStyle parse of \"" + str + "\"");
            }

            return null;
        } // GetSeamStyleAttribute()

        /// <summary>
        /// Integer codes 0 to 4 map to the constraints; an empty value, non-numeric text or another
        /// integer silently returns the passed fallback. Example: "2" gives Angle90 and "7" gives
        /// constraint.
        /// </summary>
        public Constraint GetConstraintAttribute(XmlElement ele, string qname, Constraint constraint)
        {
            string str = GetAttribute(ele, qname);
            if (!String.IsNullOrEmpty(str))
            {
                int options;
                if (int.TryParse(str, out options))
                {
                    switch (options)
                    {
                        case 0: return Constraint.None;
                        case 1: return Constraint.Angle45;
                        case 2: return Constraint.Angle90;
                        case 3: return Constraint.Angle180;
                        case 4: return Constraint.RotationNotAllowed;
                    }
                }
            }
            return constraint;
        } // GetConstraintAttribute()

        /// <summary>
        /// Same scheme as constraints, with codes 0 to 2; anything else returns style without
        /// logging.
        /// </summary>
        public FillStyle GetFillStyleAttribute(XmlElement ele, string qname, FillStyle style)
        {
            string str = GetAttribute(ele, qname);
            if (!String.IsNullOrEmpty(str))
            {
                int options;
                if (int.TryParse(str, out options))
                {
                    switch (options)
                    {
                        case 0: return FillStyle.None;
                        case 1: return FillStyle.Selected;
                        case 2: return FillStyle.Material;
                    }
                }
            }
            return style;
        } // GetFillStyleAttribute()

        // add attribute routines

        public void AddAttribute(XmlElement tag, string name, string value, string @default)
        {
            // String != compares values, so "abc" against a separate "abc" is skipped, and a null
            // value with a null default writes nothing.
            if (value != @default)
            {
                AddAttribute(tag, name, value);
            }
        } // AddAttribute()

        /// <summary>
        /// A prefixed name creates the attribute in the namespace mapped to its prefix; a plain
        /// name gets no namespace. Appending replaces any existing attribute with the same name.
        /// </summary>
        public void AddAttribute(XmlElement tag, string name, string value)
        {
            XmlAttribute attr;
            if (name.Contains(":"))
            {
                string[] parts = name.Split(':');
                attr = tag.OwnerDocument.CreateAttribute(name, nsmgr.LookupNamespace(parts[0]));
            } 
            else
                attr = tag.OwnerDocument.CreateAttribute(name);

            attr.Value = value;
            tag.Attributes.Append(attr);
        } // AddAttribute()

        public XmlElement AddPsxmlTag(XmlElement parent, string name)
        {
            // The element goes into the namespace mapped to "p" with an empty prefix, whereas
            // AddUITag keeps the "ui" prefix.
            XmlElement ele = parent.OwnerDocument.CreateElement("", name, nsmgr.LookupNamespace("p"));
            parent.AppendChild(ele);

            return ele;
        } // AddPsxmlTag()

        public XmlElement AddUITag(XmlElement parent, string name)
        {
            XmlElement ele = parent.OwnerDocument.CreateElement("ui", name, nsmgr.LookupNamespace("ui"));
            parent.AppendChild(ele);

            return ele;
        } // AddUITag()

        public void AddConstraintAttribute(XmlElement tag, string name, Constraint value, Constraint defaultValue)
        {
            if (value != defaultValue)
            {
                int options = (int)(value);
                AddIntAttribute(tag, name, options);
            }
        } // AddConstraintAttribute()

        /// <summary>
        /// Indexed by the PlotType integer value; the order must match the names in PlotTypeMap for
        /// written values to read back.
        /// </summary>
        private static string[] _strPT = new string[] { "plot", "cut", "ref", "cut2", "dxftext", "stitches" };
        public void AddPTAttribute(XmlElement tag, string name, PlotType value)
        {
            // Values outside 0 to 5 cannot index _strPT and are rejected with an
            // ArgumentException.
            if ((int)value < 0 || (int)value >= _strPT.Length)
                throw new System.ArgumentException("Invalid PlotType", "value");

            AddAttribute(tag, name, _strPT[(int)value]);
        } // AddPTAttribute()

        public void AddPTAttribute(XmlElement tag, string name, PlotType value, PlotType defaultValue)
        {
            if (value != defaultValue)
            {
                AddPTAttribute(tag, name, value);
            }
        } // AddPTAttribute()

        public void AddBoolAttribute(XmlElement tag, string name, bool value)
        {
            // Written as "t" or "f", both of which ParseBool reads back.
            AddAttribute(tag, name, value ? "t" : "f");
        } // AddBoolAttribute()

        public void AddBoolAttribute(XmlElement tag, string name, bool value, bool defaultValue)
        {
            if (value != defaultValue)
            {
                AddBoolAttribute(tag, name, value);
            }
        } // AddBoolAttribute()

        public void AddIntAttribute(XmlElement tag, string name, int value)
        {
            AddAttribute(tag, name, value.ToString(CultureInfo.InvariantCulture));
        } // AddIntAttribute()

        public void AddIntAttribute(XmlElement tag, string name, int value, int defaultValue)
        {
            if (value != defaultValue)
            {
                AddIntAttribute(tag, name, value);
            }
        } // AddIntAttribute()

        public void AddDoubleAttribute(XmlElement tag, string name, double value)
        {
            // The "g" format with the invariant culture keeps '.' as the decimal point, so
            // GetDoubleAttribute can parse the text back.
            AddAttribute(tag, name, value.ToString("g", CultureInfo.InvariantCulture));
        } // AddDoubleAttribute()

        public void AddDoubleAttribute(XmlElement tag, string name, double value, double defaultValue)
        {
            if (value != defaultValue)
            {
                AddDoubleAttribute(tag, name, value);
            }
        } // AddDoubleAttribute()

        /// <summary>
        /// Zero figures gives "g"; otherwise "0." is followed by one '#' per figure. Example: 3
        /// gives "0.###", and 1.23456 formatted with it becomes "1.235". The result is cached until
        /// SignificantFigures changes.
        /// </summary>
        public string ScalarFormat
        {
            get
            {
                if (_strScalarFormat == null)
                {
                    if (_nSigFigs == 0)
                        _strScalarFormat = "g";
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("0.");
                        for (int i = 0; i < _nSigFigs; ++i)
                            sb.Append("#");

                        _strScalarFormat = sb.ToString();
                    }
                }

                return _strScalarFormat;

            } // ScalarFormat

        } // ScalarFormat

        // error handling

        public List<string> Errors
        {
            // Returns the live list, which grows across parses until ClearErrors is called.
            get { return _errors; }
        } // Errors

        public void LogError(string str)
        {
            _errors.Add(str);
        } // LogError()

        public void LogError(string str, params object[] args)
        {
            _errors.Add(String.Format(str, args));
        } // LogError()

        public string ElementLogString(XmlElement ele)
        {
            // Example: an element whose local name is op gives "<op/>".
            return ele == null ? "(null)" : "<" + ele.LocalName + "/>";
        } // ElementLogString()

        public void LogError(XmlElement ele, string qname, string str)
        {
            // Example entry: "<op/> [id]: Bad Guid parse of \"xyz\"".
            _errors.Add(ElementLogString(ele) + " [" + qname + "]: " + str);
        } // LogError()

        public void LogError(XmlElement ele, string qname, string str, params object[] args)
        {
            LogError(ele, qname, String.Format(str, args));
        } // LogError()

        public void ClearErrors()
        {
            _errors.Clear();
        } // ClearErrors()


        public void IncramentCounter(string strName)
        {
            int n = 0;
            // TryGetValue leaves n at 0 for a new name, so the first call stores 1.
            _counters.TryGetValue(strName, out n); // might already be set
            _counters[strName] = n + 1;
        } // IncramentCounter()

        public void AddToCounter(string strName, int n)
        {
            int m = 0;
            _counters.TryGetValue(strName, out m); // might already be set
            // Example: adding 5 to a name that holds 2 stores 7, and adding to an unknown name
            // stores n.
            _counters[strName] = m + n;
        } // AddToCounter()
    }
}
