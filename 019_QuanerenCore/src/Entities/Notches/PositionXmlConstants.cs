/*
 * Holds the XML element names for version 0001 of the position schema in the notch namespace:
 * placement, distance, distance units and side.
 */
using System;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Entities.Notches
{
  public static class PositionXmlConstants
  {
    /// <summary>
    /// Container for the Version 0001 XML schema.
    /// </summary>
    public static class V0001
    {
      /// <summary>
      /// Names carry no namespace and compare case-sensitively.
      /// </summary>
      public static readonly System.Xml.Linq.XName Placement = System.Xml.Linq.XName.Get("Placement");
      public static readonly System.Xml.Linq.XName Distance = System.Xml.Linq.XName.Get("Distance");
      public static readonly System.Xml.Linq.XName DistanceUnits = System.Xml.Linq.XName.Get("DistanceUnits");
      public static readonly System.Xml.Linq.XName Side = System.Xml.Linq.XName.Get("Side");
    }
  }
}
