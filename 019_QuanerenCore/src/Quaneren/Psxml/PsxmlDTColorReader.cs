/*
 * Typed readers over PsxmlDTReader<T>, each binding a single-element name, an array-element name
 * and a text parser for strings, CallabexColor, doubles, Point2d or Point3d. The two vector
 * readers override GetChildren. When called on a vector element itself, they also collect scalar
 * "s"/"sa" children and group those scalars into points.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.Psxml
{
    public class PsxmlDTStringReader : PsxmlDTReader<string>
    {
        /// <summary>
        /// Accepts any input unchanged, including an empty string, and always returns true.
        /// </summary>
        private static Parser<string> EmptyOkStringParser = delegate(string str, out string value) { value = str; return true; };

        public PsxmlDTStringReader(PsxmlDT dt) :
            base("st", "sta", EmptyOkStringParser, dt)
        {
        }
    }

    public class PsxmlDTColorReader : PsxmlDTReader<CallabexColor>
    {
        public PsxmlDTColorReader(PsxmlDT dt) :
            base("c", "ca", new Parser<CallabexColor>(CallabexColor.TryParse), dt)
        {
        }
    }

    public class PsxmlDTScalarReader : PsxmlDTReader<double>
    {
        public PsxmlDTScalarReader(PsxmlDT dt) :
            base("s", "sa", new Parser<double>(PsxmlDT.DoubleTryParse), dt)
        {
        }
    }

    public class PsxmlDTVectorReader : PsxmlDTReader<Point2d>
    {
        public PsxmlDTVectorReader(PsxmlDT dt) :
            base("v", "va", new Parser<Point2d>(PsxmlDT.Point2dTryParse), dt)
        {
        }

        /// <summary>
        /// When eleRoot is itself a "v" or "va" element, scalar children are read too and paired in
        /// order. For example, scalars 1,2,3,4,5 give (1,2) and (3,4), and the trailing 5 is
        /// dropped. Each point takes the name of its first scalar. On any other element, only
        /// vector children are selected, and each one goes through Append.
        /// </summary>
        public override void GetChildren(XmlElement eleRoot, List<Point2d> values, List<string> names)
        {
            PsxmlDTScalarReader sr = null;
            bool isRoot = (eleRoot.LocalName == _strName || eleRoot.LocalName == _strArrayName);
            string strPath;
            if (isRoot)
            {
                strPath = String.Format("p:{0} | p:{1} | p:s | p:sa", _strName, _strArrayName);
                sr = new PsxmlDTScalarReader(_dt);
            }
            else
                strPath = "p:" + _strName + " | p:" + _strArrayName;

            XmlNodeList nodes = eleRoot.SelectNodes(strPath, _dt.nsmgr);
            foreach (XmlElement ele in nodes)
            {
                if (ele.LocalName == "s" || ele.LocalName == "sa")
                {
                    List<double> scalars = new List<double>();
                    List<string> scalarNames = names != null ? new List<string>() : null;
                    // sr is created only for a root element, and only then does the XPath select
                    // scalars.
                    if (sr != null)
                        sr.Append(ele, scalars, scalarNames);

                    // The bound Count-1 makes sure a full pair remains before reading i+1.
                    for (int i = 0; i < scalars.Count - 1; i += 2)
                    {
                        values.Add(new Point2d(scalars[i], scalars[i + 1]));
                        if (names != null)
                            names.Add(scalarNames[i]);
                    }
                }
                else
                    Append(ele, values, names);
            }
        }
    }

    public class PsxmlDTVector3dReader : PsxmlDTReader<Point3d>
    {
        public PsxmlDTVector3dReader(PsxmlDT dt) :
            base("v3", "v3a", new Parser<Point3d>(PsxmlDT.Point3dTryParse), dt)
        {
        }

        /// <summary>
        /// Works like the 2D reader but groups scalars in threes. Six scalars give two points, and
        /// a remainder of one or two is dropped. Each point is named after the first of its three
        /// scalars.
        /// </summary>
        public override void GetChildren(XmlElement eleRoot, List<Point3d> values, List<string> names)
        {
            PsxmlDTScalarReader sr = null;
            bool isRoot = (eleRoot.LocalName == _strName || eleRoot.LocalName == _strArrayName);
            string strPath;
            if (isRoot)
            {
                strPath = String.Format("p:{0} | p:{1} | p:s | p:sa", _strName, _strArrayName);
                sr = new PsxmlDTScalarReader(_dt);
            }
            else
                strPath = "p:" + _strName + " | p:" + _strArrayName;

            XmlNodeList nodes = eleRoot.SelectNodes(strPath, _dt.nsmgr);
            foreach (XmlElement ele in nodes)
            {
                if (ele.LocalName == "s" || ele.LocalName == "sa")
                {
                    List<double> scalars = new List<double>();
                    List<string> scalarNames = names != null ? new List<string>() : null;
                    if (sr != null)
                        sr.Append(ele, scalars, scalarNames);

                    for (int i = 0; i < scalars.Count - 2; i += 3)
                    {
                        values.Add(new Point3d( scalars[i], scalars[i + 1], scalars[i + 2] ));
                        if (names != null)
                            names.Add(scalarNames[i]);
                    }
                }
                else
                    Append(ele, values, names);
            }
        }
    }
}
