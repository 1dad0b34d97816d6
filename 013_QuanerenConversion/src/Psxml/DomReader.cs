/*
 * Reads typed values out of PSXML DOM elements on the import side, turning attribute strings into
 * guids, booleans, numbers, enums, layers, seam and notch settings and rotation constraints. Most
 * typed getters come in two forms. A nullable form fetches the raw string through GetAttribute,
 * parses it, and records a message in the shared error list when the attribute exists but cannot
 * be parsed. A public form substitutes the caller's default for both missing and unparsable
 * values. Text codes are resolved through small lowercase maps built on first use, and error
 * messages accumulate across calls until ClearErrors.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;
using Notches = Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Quaneren.Conversion.Psxml
{
    public class DomReader
    {
        /// <summary>
        /// Resolves plot-type and notch plot-type strings to layers in the two plot-type getters.
        /// </summary>
        private readonly ImportLayers _importLayers;
        /// <summary>
        /// Maps the prefix of a qualified name such as "ui:name" to its namespace URI during
        /// attribute lookup.
        /// </summary>
        private XmlNamespaceManager _nsmgr;

        /// <summary>
        /// Each lookup table stays null until its map property is first read, then is kept for the
        /// reader's lifetime.
        /// </summary>
        private SortedList<String, SeamStyle> _mapSeamStyle;
        private SortedList<String, Notches.Style> _mapNotchStyle;
        private SortedList<String, Notches.Placement> _mapNotchPlacement;
        private SortedList<String, AnchorEntityType> _anchorEntityTypes;
        /// <summary>
        /// Must be set before IsPs7 is called, since that method reads Major and Minor from it
        /// directly.
        /// </summary>
        public Version Version { get; set; }
        /// <summary>
        /// Shared by every LogError overload; the typed getters append here instead of throwing.
        /// </summary>
        private List<String> _errors = new List<String>();
        /// <summary>
        /// Running totals keyed by name; a name not yet seen counts as zero.
        /// </summary>
        private Dictionary<String, int> _counters = new Dictionary<string, int>();

        public DomReader(XmlNamespaceManager namespaces, ImportLayers importLayers, bool verbose = true)
        {
            _nsmgr = namespaces;
            _importLayers = importLayers;
            IsVerbose = verbose;
        }

        public XmlNamespaceManager nsmgr
        {
            get { return _nsmgr; }
            set
            {
                _nsmgr = value;
            }
        }

        public bool IsVerbose { get; set; }

        /// <summary>
        /// Splits the name at ':'. With exactly one colon, the prefix is resolved through the
        /// namespace manager and the attribute is found by local name and namespace URI; otherwise
        /// the whole string is used as an unqualified name. A missing attribute returns null and
        /// logs nothing, so callers can tell absence from a bad value.
        /// </summary>
        public String GetAttribute(XmlElement ele, String qname)
        {
            XmlNode att;
            string[] parts = qname.Split(':');
            if (parts.Length == 2)
                att = ele.Attributes.GetNamedItem(parts[1], _nsmgr.LookupNamespace(parts[0]));
            else
                att = ele.Attributes.GetNamedItem(qname);
            if (att == null)
                return null;
            return att.Value;
        }

        /// <summary>
        /// An attribute that is present but empty returns the empty string, not the default.
        /// </summary>
        public String GetAttribute(XmlElement ele, String qname, String def)
        {
            return GetAttribute(ele, qname) ?? def;
        }

        /// <summary>
        /// Falls back to the default both when the attribute is absent and when it fails to parse;
        /// only the parse failure is logged.
        /// </summary>
        public Guid GetGuidAttribute(XmlElement ele, String qname, Guid def)
        {
            Guid? attribute = GetGuidAttribute(ele, qname);
            if (attribute != null)
                return attribute.Value;
            return def;
        }

        /// <summary>
        /// Format and overflow failures from the Guid constructor are caught, so one bad value adds
        /// an error entry instead of stopping the read.
        /// </summary>
        private Guid? GetGuidAttribute(XmlElement ele, String qname)
        {
            String att = GetAttribute(ele, qname);
            if (att != null)
            {
                try
                {
                    return new Guid(att);
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
                LogError(ele, qname, "Bad Guid parse of \"" + att + "\"");
            }
            return null;
        }

        public bool GetBoolAttribute(XmlElement ele, String qname, bool def = false)
        {
            bool? attribute = GetBoolAttribute(ele, qname);
            if (attribute != null)
                return attribute.Value;
            return def;
        }
        /// <summary>
        /// Accepts the spellings listed in ParseBool, in any letter case.
        /// </summary>
        private bool? GetBoolAttribute(XmlElement ele, String qname)
        {
            String att = GetAttribute(ele, qname);
            if (att != null)
            {
                bool? b = ParseBool(att);
                if (b != null)
                    return b;
                LogError(ele, qname, "Bad bool parse of \"" + att + "\"");
            }
            return null;
        }

        public int GetIntAttribute(XmlElement ele, String qname, int def)
        {
            int? attribute = GetIntAttribute(ele, qname);
            if (attribute != null)
                return attribute.Value;
            return def;
        }
        /// <summary>
        /// Public nullable form, so callers can detect a missing or bad value instead of supplying
        /// a default. Integer style with the invariant culture lets "42" and " -7 " through, while
        /// "4.0" and "1,000" are logged as errors.
        /// </summary>
        public int? GetIntAttribute(XmlElement ele, String qname)
        {
            string att = GetAttribute(ele, qname);
            if (att != null)
            {
                int i;
                if (Int32.TryParse(att, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                LogError(ele, qname, "Bad int parse of \"" + att + "\"");
            }
            return null;
        }

        public double GetDoubleAttribute(XmlElement ele, String qname, double def)
        {
            double? attribute = GetDoubleAttribute(ele, qname);
            if (attribute != null)
                return attribute.Value;
            return def;
        }
        /// <summary>
        /// Delegates to DoubleTryParse, so the same invariant number format applies here as in any
        /// other caller of that helper.
        /// </summary>
        private double? GetDoubleAttribute(XmlElement ele, String qname)
        {
            String att = GetAttribute(ele, qname);
            if (att != null)
            {
                double d;
                if (DoubleTryParse(att, out d))
                    return d;
                LogError(ele, qname, "Bad double parse of \"" + att + "\"");
            }
            return null;
        }

        public Notches.Style GetNotchStyleAttribute(XmlElement ele, string qname, Notches.Style def)
        {
            Notches.Style? ns = GetNotchStyleAttribute(ele, qname);
            if (ns != null)
                return ns.Value;
            return def;
        }
        private Notches.Style? GetNotchStyleAttribute(XmlElement ele, string qname)
        {
            string att = GetAttribute(ele, qname);
            if (att != null)
            {
                var v = ParseNotchStyle(att);
                if (v != null)
                    return v;
                LogError(ele, qname, "Bad notch style parse of \"" + att + "\"");
            }
            return null;
        }

        public Notches.Placement GetNotchPlacementAttribute(XmlElement ele, string qname, Notches.Placement def)
        {
            Notches.Placement? np = GetNotchPlacementAttribute(ele, qname);
            if (np != null)
                return np.Value;
            return def;
        }
        private Notches.Placement? GetNotchPlacementAttribute(XmlElement ele, string qname)
        {
            string att = GetAttribute(ele, qname);
            if (att != null)
            {
                var v = ParseNotchPlacement(att);
                if (v != null)
                    return v;
                LogError(ele, qname, "Bad notch placement parse of \"" + att + "\"");
            }
            return null;
        }
        public AnchorEntityType GetAnchorEntityType(XmlElement ele, string qname, AnchorEntityType def = default(AnchorEntityType))
        {
            var np = GetAnchorEntityType(ele, qname);
            if (np != null)
                return np.Value;
            return def;
        }
        /// <summary>
        /// Only the digit keys of AnchorEntity are recognised.
        /// </summary>
        private AnchorEntityType? GetAnchorEntityType(XmlElement ele, string qname)
        {
            var att = GetAttribute(ele, qname);
            if (att != null)
            {
                var v = AnchorEntityTypes(att);
                if (v != null)
                    return v;
                LogError(ele, qname, "Bad notch placement parse of \"" + att + "\"");
            }
            return null;
        }

        /// <summary>
        /// Layer is a reference type, so null rather than HasValue marks a failed lookup.
        /// </summary>
        public Layer GetPlotTypeAttribute(XmlElement ele, String qname, Layer def)
        {
            Layer pt = GetPlotTypeAttribute(ele, qname);
            if (pt != null)
                return pt;
            return def;
        }

        /// <summary>
        /// Resolution is delegated to the import layer table; a null result there counts as an
        /// unknown plot-type string and is logged.
        /// </summary>
        private Layer GetPlotTypeAttribute(XmlElement ele, String qname)
        {
            string att = GetAttribute(ele, qname);
            if (att != null)
            {
                var v = _importLayers.GetLayerFromPsxmlString(att);
                if (v != null)
                    return v;
                LogError(ele, qname, "Bad PlotType parse of \"" + att + "\"");
            }
            return null;
        }

        public Layer GetNotchPlotTypeAttribute(XmlElement ele, string attributeName, Layer defaultLayer)
        {
            return GetNotchPlotTypeAttribute(ele, attributeName) ?? defaultLayer;
        }

        /// <summary>
        /// Same pattern as the plot-type lookup, but through the notch-specific layer table.
        /// </summary>
        private Layer GetNotchPlotTypeAttribute(XmlElement ele, string attributeName)
        {
            string att = GetAttribute(ele, attributeName);
            if (att != null)
            {
                var v = _importLayers.GetNotchLayerFromPsxmlString(att);
                if (v != null)
                    return v;
                LogError(ele, attributeName, "Bad NotchPlotType parse of \"" + att + "\"");
            }
            return null;
        }

        public SeamStyle GetSeamStyleAttribute(XmlElement ele, String qname, SeamStyle def)
        {
            SeamStyle? ss = GetSeamStyleAttribute(ele, qname);
            if (ss != null)
                return ss.Value;
            return def;
        }
        private SeamStyle? GetSeamStyleAttribute(XmlElement ele, String qname)
        {
            string att = GetAttribute(ele, qname);
            if (att != null)
            {
                var v = ParseSeamStyle(att);
                if (v != null)
                    return v;
                LogError(ele, qname, "Bad SeamStyle parse of \"" + att + "\"");
            }
            return null;
        }

        /// <summary>
        /// Decodes a rotation-step code: 1, 2 and 3 give steps of pi/4, pi/2 and pi radians, 4
        /// gives a zero step, and 0 gives RotationConstraint.FreeRotationValue. An absent, empty,
        /// non-integer or out-of-range value returns the caller's constraint unchanged and, unlike
        /// the other getters, logs nothing. DomWriter.GetConstrainInt maps steps back to these
        /// codes.
        /// </summary>
        public NonnegativeDouble GetConstraintAttribute(XmlElement ele, String qname, NonnegativeDouble constraint)
        {
            string att = GetAttribute(ele, qname);
            if (!string.IsNullOrEmpty(att))
            {
                int step;
                if (Int32.TryParse(att, NumberStyles.Integer, CultureInfo.InvariantCulture, out step))
                {
                    switch (step)
                    {
                    case 0:
                        return new NonnegativeDouble(RotationConstraint.FreeRotationValue, 1e-05);
                    case 1:
                        return new NonnegativeDouble(Math.PI * 0.25, 1e-05);
                    case 2:
                        return new NonnegativeDouble(Math.PI * 0.5, 1e-05);
                    case 3:
                        return new NonnegativeDouble(Math.PI, 1e-05);
                    case 4:
                        return new NonnegativeDouble(0, 1e-05);
                    }
                }
            }
            return constraint;
        }

        public T GetEnumFromAttribute<T>(XmlElement ele, string attributeName, T defaultValue)
        {
            // The check runs before any attribute access, so a non-enum type argument throws even
            // when the attribute is missing.
            if (!typeof(T).IsEnum)
                throw new ArgumentException("GetEnumFromAttribute can only called on an Enum type.");

            var enumValue = defaultValue;
            var attribString = GetAttribute(ele, attributeName);
            if (!String.IsNullOrEmpty(attribString))
            {
                try
                {
                    // Enum.Parse accepts member names (case-sensitively with this overload) and
                    // numeric strings. IsDefined then rejects numbers with no named member, so
                    // "99" for a three-member enum keeps the default. Any exception is swallowed
                    // and nothing is logged.
                    var result = (T)Enum.Parse(typeof(T), attribString);
                    if (Enum.IsDefined(typeof(T), result))
                        enumValue = result;
                }
                catch
                {
                }
            }
            return enumValue;
        }

        /// <summary>
        /// Lowercases first, so "T", "True" and "TRUE" all give true; anything outside the six
        /// listed spellings yields null.
        /// </summary>
        private bool? ParseBool(String str)
        {
            str = str.ToLower();
            if (str == "t" || str == "1" || str == "true")
                return true;
            if (str == "f" || str == "0" || str == "false")
                return false;
            return null;
        }

        /// <summary>
        /// Static and independent of reader state; with the invariant number format, a period is
        /// the decimal separator whatever the current culture.
        /// </summary>
        public static bool DoubleTryParse(String str, out double data)
        {
            return str.TryParse(NumberFormatInfo.InvariantInfo, out data);
        }

        /// <summary>
        /// Both point parsers use float style with the invariant culture; the expected text layout
        /// belongs to Point2d and Point3d.
        /// </summary>
        public static bool Point2DTryParse(string str, out Point2d pt)
        {
            return Point2d.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out pt);
        }
        public static bool Point3DTryParse(string str, out Point3d pt)
        {
            return Point3d.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out pt);
        }

        /// <summary>
        /// Each style has both a word key and a digit key, so "slant" and "1" both give Slant. Keys
        /// are lowercase because ParseSeamStyle lowercases its input before the lookup.
        /// </summary>
        private SortedList<String, SeamStyle> SeamStyleMap
        {
            get
            {
                if (_mapSeamStyle == null)
                {
                    _mapSeamStyle = new SortedList<string, SeamStyle>();
                    _mapSeamStyle.Add("extend", SeamStyle.Extend);
                    _mapSeamStyle.Add("mirror", SeamStyle.Mirror);
                    _mapSeamStyle.Add("return", SeamStyle.Return);
                    _mapSeamStyle.Add("slant", SeamStyle.Slant);
                    _mapSeamStyle.Add("square", SeamStyle.Square);
                    _mapSeamStyle.Add("0", SeamStyle.Extend);
                    _mapSeamStyle.Add("3", SeamStyle.Mirror);
                    _mapSeamStyle.Add("4", SeamStyle.Return);
                    _mapSeamStyle.Add("1", SeamStyle.Slant);
                    _mapSeamStyle.Add("2", SeamStyle.Square);
                }
                return _mapSeamStyle;
            }
        }
        private SeamStyle? ParseSeamStyle(String str)
        {
            SeamStyle ss;
            if (SeamStyleMap.TryGetValue(str.ToLower(), out ss))
                return ss;
            return null;
        }


        /// <summary>
        /// Single-letter codes; after lowercasing, "V" and "v" both map to Style.V.
        /// </summary>
        private SortedList<String, Notches.Style> NotchStyleMap
        {
            get { return _mapNotchStyle ?? (_mapNotchStyle = new SortedList<String, Notches.Style>
            {
                {"v", Notches.Style.V},
                {"s", Notches.Style.Slit},
                {"t", Notches.Style.T},
                {"c", Notches.Style.Castle}
            }); }
        }
        private Notches.Style? ParseNotchStyle(String str)
        {
            Notches.Style ns;
            if (NotchStyleMap.TryGetValue(str.ToLower(), out ns))
                return ns;
            return null;
        }

        /// <summary>
        /// The digits 0–2 and the words start, mid and end name the same three placements.
        /// </summary>
        private SortedList<String, Notches.Placement> NotchPlacementMap
        {
            get { return _mapNotchPlacement ?? (_mapNotchPlacement = new SortedList<String, Notches.Placement>
            {
                {"0", Notches.Placement.Start},
                {"1", Notches.Placement.Middle},
                {"2", Notches.Placement.End},
                {"start", Notches.Placement.Start},
                {"mid", Notches.Placement.Middle},
                {"end", Notches.Placement.End}
            }); }
        }

        /// <summary>
        /// Returns null for unknown text without logging; the attribute getter adds the error
        /// entry.
        /// </summary>
        public Notches.Placement? ParseNotchPlacement(String str)
        {
            Notches.Placement np;
            if (NotchPlacementMap.TryGetValue(str.ToLower(), out np))
                return np;
            return null;
        }

        /// <summary>
        /// Built on first read; only digit codes are recognised, so a word such as "circle" is
        /// rejected.
        /// </summary>
        public SortedList<String, AnchorEntityType> AnchorEntity
        {
            get
            {
                return _anchorEntityTypes ?? (_anchorEntityTypes = new SortedList<String, AnchorEntityType>
            {
                {"0", AnchorEntityType.Point},
                {"1", AnchorEntityType.Circle},
                {"2", AnchorEntityType.Line}
            });
            }
        }

        public AnchorEntityType? AnchorEntityTypes(String str)
        {
            AnchorEntityType aet;
            if (AnchorEntity.TryGetValue(str.ToLower(), out aet))
                return aet;
            return null;
        }

        /// <summary>
        /// An absent or unparsable noPerim counts as false, and a bad value is still logged.
        /// </summary>
        public bool GetExcludeFromPerimeter(XmlElement eChild)
        {
            return GetBoolAttribute(eChild, "noPerim", false);
        }


        public List<String> Errors { get { return _errors; } }
        public void LogError(String str)
        {
            _errors.Add(str);
        }
        /// <summary>
        /// Formats with the invariant culture, so numbers in messages look the same on every
        /// machine.
        /// </summary>
        public void LogError(String str, params object[] args)
        {
            _errors.Add(String.Format(CultureInfo.InvariantCulture, str, args));
        }
        /// <summary>
        /// Shows only the local name, so the prefix and namespace are not part of the message.
        /// </summary>
        public String ElementLogString(XmlElement ele)
        {
            if (ele != null)
                return "<" + ele.LocalName + "/>";
            return "(null)";
        }
        /// <summary>
        /// Produces entries such as "&lt;elem/&gt; [attr]: Bad int parse of "x"", with "(null)" in
        /// place of the tag when no element is given.
        /// </summary>
        public void LogError(XmlElement ele, String qname, String str)
        {
            _errors.Add(ElementLogString(ele) + " [" + qname + "]: " + str);
        }
        public void LogError(XmlElement ele, String qname, String str, params object[] args)
        {
            LogError(ele, qname, String.Format(CultureInfo.InvariantCulture, str, args));
        }
        public void ClearErrors()
        {
            _errors.Clear();
        }
        /// <summary>
        /// TryGetValue leaves n at zero for an unseen name, so the first call stores 1 and a third
        /// call stores 3.
        /// </summary>
        public void IncramentCounter(String strName)
        {
            int n;
            _counters.TryGetValue(strName, out n);
            _counters[strName] = n + 1;
        }
        /// <summary>
        /// Starts from zero the same way as IncramentCounter: adding 5 to an unseen name stores 5,
        /// and a negative n lowers the total.
        /// </summary>
        public void AddToCounter(String strName, int n)
        {
            int i;
            _counters.TryGetValue(strName, out i);
            _counters[strName] = i + n;
        }

        /// <summary>
        /// True only for version 1.0 exactly; 1.1 and 2.0 both return false.
        /// </summary>
        public bool IsPs7()
        {
            return Version.Major == 1 && Version.Minor == 0;
        }
    }
}
