/*
 * Builds PSXML DOM output as the counterpart of DomReader, creating elements in the namespace
 * bound to "p" or under the "ui" prefix and writing attribute values as text. The typed Add
 * methods format values with the invariant culture. Their default-taking overloads omit the
 * attribute entirely when the value equals the default. Booleans are written as "t"/"f", and
 * rotation steps use the same integer codes that DomReader.GetConstraintAttribute decodes.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Quaneren.Conversion.Psxml
{
    public class DomWriter
    {
        ExportLayers _exportLayers;
        private XmlNamespaceManager _nsmgr;

        /// <summary>
        /// ExportLayers is not a constructor argument and stays null until the property is set.
        /// </summary>
        public DomWriter(XmlNamespaceManager namespaces, bool verbose, int significantFigures)
        {
            _nsmgr = namespaces;
            IsVerbose = verbose;
            SignificantFigures = significantFigures;
        }

        public ExportLayers ExportLayers
        {
            get { return _exportLayers; }
            set
            {
                _exportLayers = value;
            }
        }

        public XmlNamespaceManager nsmgr
        {
            get { return _nsmgr; }
            set
            {
                _nsmgr = value;
            }
        }

        /// <summary>
        /// Changing the value clears the cached ScalarFormat string so it is rebuilt on next read;
        /// assigning the same value keeps the cache.
        /// </summary>
        public int SignificantFigures
        {
            get { return _nSigFigs; }
            set
            {
                if (_nSigFigs != value)
                {
                    _strScalarFormat = null;
                    _nSigFigs = value;
                }
            }
        }

        private int _nSigFigs = 8; //The default number of significant figures that the psxml files will contain

        public bool IsVerbose { get; set; }



        /// <summary>
        /// Strings are compared by value, and a null value with a null default is skipped as well.
        /// </summary>
        public void AddAttribute(XmlElement tag, String name, String value, String @default)
        {
            if (value != @default)
                AddAttribute(tag, name, value);
        }
        /// <summary>
        /// A name containing a colon becomes a qualified attribute whose namespace URI comes from
        /// the prefix before the first colon; other names get no namespace. The new attribute is
        /// created through the element's owner document.
        /// </summary>
        public void AddAttribute(XmlElement tag, String name, String value)
        {
            XmlAttribute add;
            if (name.Contains(":"))
            {
                string[] parts = name.Split(':');
                add = tag.OwnerDocument.CreateAttribute(name, nsmgr.LookupNamespace(parts[0]));
            }
            else
                add = tag.OwnerDocument.CreateAttribute(name);
            add.Value = value;
            tag.Attributes.Append(add);
        }

        public XmlElement AddPsxmlTag(XmlElement parent, String name)
        {
            // An empty prefix with the URI bound to "p" makes the element belong to that namespace
            // without writing a prefix.
            XmlElement ele = parent.OwnerDocument.CreateElement("", name, nsmgr.LookupNamespace("p"));
            parent.AppendChild(ele);
            return ele;
        }

        public XmlElement AddUITag(XmlElement parent, String name)
        {
            XmlElement ele = parent.OwnerDocument.CreateElement("ui", name, nsmgr.LookupNamespace("ui"));
            parent.AppendChild(ele);
            return ele;
        }

        /// <summary>
        /// Writes the integer code that DomReader.GetConstraintAttribute reads back.
        /// </summary>
        public void AddConstraintAttribute(XmlElement tag, String name, NonnegativeDouble rotationStep)
        {
            AddIntAttribute(tag, name, GetConstrainInt(rotationStep));
        }

        /// <summary>
        /// Matches within 1e-12 radians: pi/4 gives 1, pi/2 gives 2, pi gives 3 and a zero step
        /// gives 4. Any other step falls through to 0, which the reader turns into
        /// RotationConstraint.FreeRotationValue.
        /// </summary>
        private int GetConstrainInt(NonnegativeDouble rotationStep)
        {
            double epsilon = 1e-12;
            if (rotationStep == 0)
                return 4;
            if (Math.Abs(rotationStep - Math.PI / 4) <= epsilon)
                return 1;
            if (Math.Abs(rotationStep - Math.PI / 2) <= epsilon)
                return 2;
            if (Math.Abs(rotationStep - Math.PI / 1) <= epsilon)
                return 3;
            return 0;
        }

        /// <summary>
        /// Both the int-string form and the plain string form come from ExportLayers, which must be
        /// set first.
        /// </summary>
        public void AddPlotTypeAttribute(XmlElement tag, String name, Layer value, bool useIntString = false)
        {
            if (useIntString)
            {
                AddAttribute(tag, name, ExportLayers.GetPsxmlPlotTypeIntStringFromLayer(value));
            }
            else
            {
                AddAttribute(tag, name, ExportLayers.GetPsxmlPlotTypeStringFromLayer(value));
            }
        }

        public void AddPlotTypeAttribute(XmlElement tag, String name, Layer value, Layer defaultLayer)
        {
            AddPlotTypeAttribute(tag, name, value);
        }

        /// <summary>
        /// Writes "t" or "f", two of the spellings DomReader.ParseBool accepts.
        /// </summary>
        public void AddBoolAttribute(XmlElement tag, String name, bool value)
        {
            AddAttribute(tag, name, value ? "t" : "f");
        }
        public void AddBoolAttribute(XmlElement tag, String name, bool value, bool defaultValue)
        {
            if (value != defaultValue)
                AddBoolAttribute(tag, name, value);
        }

        public void AddIntAttribute(XmlElement tag, String name, int value)
        {
            AddAttribute(tag, name, value.ToString(CultureInfo.InvariantCulture));
        }
        public void AddIntAttribute(XmlElement tag, String name, int value, int defaultValue)
        {
            if (value != defaultValue)
                AddIntAttribute(tag, name, value);
        }

        /// <summary>
        /// Uses the general "g" format with the invariant culture, independent of
        /// SignificantFigures and ScalarFormat.
        /// </summary>
        public void AddDoubleAttribute(XmlElement tag, String name, double value)
        {
            AddAttribute(tag, name, value.ToString("g", CultureInfo.InvariantCulture));
        }
        public void AddDoubleAttribute(XmlElement tag, String name, double value, double defaultValue)
        {
            if (value != defaultValue)
                AddDoubleAttribute(tag, name, value);
        }

        private String _strScalarFormat;
        /// <summary>
        /// Cached format string: with zero figures it is "g"; otherwise it is "0." followed by one
        /// # per figure. So 3 gives "0.###", which formats 1.23456 as "1.235" and 2.5 as "2.5",
        /// since the #s limit digits after the decimal point.
        /// </summary>
        public String ScalarFormat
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
                        for (int n = 0; n < _nSigFigs; n++)
                            sb.Append("#");
                        _strScalarFormat = sb.ToString();
                    }
                }
                return _strScalarFormat;
            }
        }
    }

}
