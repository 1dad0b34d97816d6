/*
 * Holds the XML element names for version 0001 of the notch schema: layer, style, depth, width,
 * position and execution style.
 */
using System;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Entities.Notches
{
  public static class NotchXmlConstants
  {
    /// <summary>
    /// Container for the Version 0001 XML schema.
    /// </summary>
    public static class V0001
    {
      /// <summary>
      /// Each name is built with no namespace, so it matches only unqualified elements with this
      /// exact local name.
      /// </summary>
      public static readonly System.Xml.Linq.XName Layer = System.Xml.Linq.XName.Get("Layer");
      public static readonly System.Xml.Linq.XName Style = System.Xml.Linq.XName.Get("Style");
      public static readonly System.Xml.Linq.XName Depth = System.Xml.Linq.XName.Get("Depth");
      public static readonly System.Xml.Linq.XName Width = System.Xml.Linq.XName.Get("Width");
      public static readonly System.Xml.Linq.XName Position = System.Xml.Linq.XName.Get("Position");
      public static readonly System.Xml.Linq.XName ExecutionStyle = System.Xml.Linq.XName.Get("ExecutionStyle");
    }
  }
}
