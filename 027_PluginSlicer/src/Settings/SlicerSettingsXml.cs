/*
 * Serializes SlicerSettings to XML and reads it back, choosing the conversion method by format
 * version. Builder and Reader each keep a static table from version number to a method. Their
 * public entry points hand that table, the data and the requested version to AtomicBuilder or
 * AtomicReader. Both tables hold only version 1, whose methods convert the object's properties at
 * version 1. Constants.V0001 lists the element names for that version.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Plugin.Slicer.Model;
using System.Xml.Linq;

namespace Plugin.Slicer.Settings
{
	public static class SlicerSettingsXml
	{
    public static class Builder
    {
      /// <summary>
      /// Built once when the class is first used, and shared by every BuildElement call.
      /// </summary>
      private static readonly AtomicElementBuilderDictionary<SlicerSettings> Builders =
        new AtomicElementBuilderDictionary<SlicerSettings>(GetBuilders());

      /// <summary>
      /// Keys are format versions, so a new format needs its own entry here and a matching entry in
      /// the Reader table.
      /// </summary>
      private static Dictionary<int, AtomicElementBuilderMethod<SlicerSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicElementBuilderMethod<SlicerSettings>>
        {
          {1, Build0001}
        };
      }

      /// <summary>
      /// AtomicBuilder uses the version to pick the method from the Builders table.
      /// </summary>
      public static XElement BuildElement( XName name, SlicerSettings data, int version )
      {
        return AtomicBuilder.BuildElement( Builders, name, data, version );
      }

      /// <summary>
      /// Asks AtomicBuilder for the property elements of the settings at version 1.
      /// </summary>
      private static IEnumerable<XElement> Build0001( SlicerSettings data )
      {
        return AtomicBuilder.BuildPropertyElements( data, 1 );
      }
    }

    public static class Reader
    {
      /// <summary>
      /// Built once when the class is first used, and shared by every BuildObject call.
      /// </summary>
      private static readonly AtomicObjectBuilderDictionary<SlicerSettings> Builders =
        new AtomicObjectBuilderDictionary<SlicerSettings>(GetBuilders());

      private static Dictionary<int, AtomicObjectBuilderMethod<SlicerSettings>> GetBuilders()
      {
        return new Dictionary<int, AtomicObjectBuilderMethod<SlicerSettings>>
        {
          {1, Build0001}
        };
      }

      /// <summary>
      /// Passes the element, version and error record to AtomicReader along with the Builders
      /// table, which supplies the method for that version.
      /// </summary>
      public static SlicerSettings BuildObject( XElement element,
                                        int version,
                                        Func<SlicerSettings> defaultValueFunction,
                                        AtomicErrorRecord errorRecord )
      {
        return AtomicReader.BuildObject( Builders, element, version, errorRecord );
      }

      /// <summary>
      /// Reads the version 1 layout back into a SlicerSettings, passing the same error record on.
      /// </summary>
      private static SlicerSettings Build0001( XElement element, AtomicErrorRecord errorRecord )
      {
        return AtomicReader.BuildObject<SlicerSettings>( element, 1, errorRecord );
      }
    }

    public static class Constants
    {
      public static class V0001
      {
        /// <summary>
        /// Each name is taken from a SlicerSettings property with nameof, so renaming that property
        /// also renames its element, and elements written under the old name would no longer match.
        /// </summary>
        public static readonly XName MaterialWidth = XName.Get( nameof( SlicerSettings.MaterialWidth ) );
        public static readonly XName MinimumSlice = XName.Get( nameof( SlicerSettings.MinimumSlice ) );
        public static readonly XName DefaultSlice = XName.Get( nameof( SlicerSettings.DefaultSlice ) );
        public static readonly XName SliceLineTool = XName.Get( nameof( SlicerSettings.SliceLineTool ) );

        public static readonly XName MinimumLabelHeight = XName.Get( nameof( SlicerSettings.MinimumLabelHeight ) );
        public static readonly XName LeftSeam = XName.Get( nameof( SlicerSettings.LeftSeam ) );
        public static readonly XName RightSeam = XName.Get( nameof( SlicerSettings.RightSeam ) );
        public static readonly XName LeftSeamTool = XName.Get( nameof( SlicerSettings.LeftSeamTool ) );
        public static readonly XName RightSeamTool = XName.Get( nameof( SlicerSettings.RightSeamTool ) );
        public static readonly XName LeftLabel = XName.Get( nameof( SlicerSettings.LeftLabel ) );
        public static readonly XName RightLabel = XName.Get( nameof( SlicerSettings.RightLabel ) );
        public static readonly XName LeftLabelTool = XName.Get( nameof( SlicerSettings.LeftLabelTool ) );
        public static readonly XName RightLabelTool = XName.Get( nameof( SlicerSettings.RightLabelTool ) );
        public static readonly XName AddPatternNameToLeftLabel = XName.Get( nameof( SlicerSettings.AddPatternNameToLeftLabel ) );
        public static readonly XName AddPatternNameToRightLabel = XName.Get( nameof( SlicerSettings.AddPatternNameToRightLabel ) );
        public static readonly XName LeftLabelPlacement = XName.Get( nameof( SlicerSettings.LeftLabelPlacement ) );
        public static readonly XName RightLabelPlacement = XName.Get( nameof( SlicerSettings.RightLabelPlacement ) );
        public static readonly XName PatternNameSize = XName.Get( nameof( SlicerSettings.PatternNameSize ) );
        public static readonly XName PatternNamesEnabled = XName.Get( nameof( SlicerSettings.PatternNamesEnabled ) );
        public static readonly XName LastSliceMethod = XName.Get( nameof( SlicerSettings.LastSliceMethod ) );
        public static readonly XName SliceDirection = XName.Get( nameof( SlicerSettings.SliceDirection ) );
      }
    }
  }
}
