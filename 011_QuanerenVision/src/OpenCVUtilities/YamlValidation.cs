using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Quaneren.Core.Mathematics;
using YamlDotNet.RepresentationModel;

namespace Quaneren.Vision.OpenCVUtilities
{
   public static class YamlValidation
   {
      public static bool CalibrationFileIsValidWithLocationMarkers( string fileName )
      {
         return ValidateFile( fileName, true ) == YamlValidationResult.Success;
      }

      public static YamlValidationResult ValidateFile( string fileName, bool requiresLocationMarkers )
      {
         if ( string.IsNullOrEmpty( fileName ) )
            return YamlValidationResult.InvalidArguments;

         if ( !File.Exists( fileName ) )
            return YamlValidationResult.FileNotFound;

         StreamReader textReader;
         try
         {
            textReader = File.OpenText( fileName );
         }
         catch
         {
            return YamlValidationResult.UnableToOpenFile;
         }

         try
         {
            return ValidateYaml( textReader.ReadToEnd(), requiresLocationMarkers );
         }
         catch ( Exception )
         {
            return YamlValidationResult.ErrorReadingFile;
         }
         finally
         {
            textReader.Close();
         }
      }

      public static YamlValidationResult ValidateYaml( string yamlContent, bool requiresLocationMarkers )
      {
         if ( string.IsNullOrEmpty( yamlContent ) || yamlContent.Length < 10 )
            return YamlValidationResult.IncompleteData;

         var yamlStream = new YamlStream();

         //DO NOT EDIT THIS.  OpenCv writes the opencv specific data in "%YAML:1.0" format; which Yaml.NET can not read. 
         //This editing is necessary 
         var content = yamlContent.StartsWith( "%YAML:1.0", StringComparison.Ordinal ) ? "%YAML 1.1" + yamlContent.Substring( 9 ) : yamlContent;

         var reader = new StringReader( content );
         yamlStream.Load( reader );
         if ( yamlStream.Documents.Count < 1 )
            return YamlValidationResult.IncompleteData;

         return ValidateCalibrationData( ( (YamlMappingNode)yamlStream.Documents[0].RootNode ).Children, requiresLocationMarkers );
      }

      private static YamlValidationResult ValidateCalibrationData( IDictionary<YamlNode, YamlNode> yaml, bool requiresLocationMarkers )
      {
         if ( !yaml.TryGetValue( "deskewed_image_size", out var deskewedImageSizeNode ) )
            return YamlValidationResult.IncompleteData;

         if ( !NodeIsValidPositiveIntSequence( deskewedImageSizeNode, 2 ) )
            return YamlValidationResult.InvalidData;

         var expectedMatrices = new Dictionary<string, Tuple<int, int>>
         {
            { "camera_matrix", new Tuple<int, int>( 3, 3 ) },
            { "distortion_coefficients", new Tuple<int, int>( 5, 1 ) },
            { "deskew_matrix", new Tuple<int, int>( 3, 3 ) }
         };

         if ( requiresLocationMarkers )
            expectedMatrices["affine_transform"] = new Tuple<int, int>( 2, 3 );

         foreach ( var pair in expectedMatrices )
         {
            if ( !yaml.TryGetValue( pair.Key, out var matrixNode ) )
               return YamlValidationResult.IncompleteData;

            if ( !NodeIsValidDoubleMatrix( matrixNode, pair.Value.Item1, pair.Value.Item2 ) )
               return YamlValidationResult.InvalidData;
         }

         return YamlValidationResult.Success;
      }

      private static bool NodeIsValidPositiveIntSequence( YamlNode node, int valueCount )
      {
         if ( !( node is YamlSequenceNode seq ) )
            return false;

         if ( seq.Count() != valueCount )
            return false;

         foreach ( var num in seq )
         {
            if ( !( num is YamlScalarNode scalar ) )
               return false;

            if ( !int.TryParse( scalar.Value, out var value ) )
               return false;

            if ( value <= 0 || value == int.MaxValue )
               return false;
         }

         return true;
      }

      private static bool NodeIsValidDoubleMatrix( YamlNode parent, int rows, int cols )
      {
         return NodeHasIntegerValue( parent, "rows", rows ) &&
                NodeHasIntegerValue( parent, "cols", cols ) &&
                NodeHasValidDoubleValues( parent, "data", rows * cols );
      }

      private static bool NodeHasIntegerValue( YamlNode parent, string key, int testValue )
      {
         try
         {
            if ( !( parent[key] is YamlScalarNode scalar ) || !int.TryParse( scalar.Value, out var value ) )
               return false;

            return value == testValue;
         }
         catch
         {
            return false;
         }
      }

      private static bool NodeHasValidDoubleValues( YamlNode parent, string key, int valueCount )
      {
         try
         {
            if ( !( parent[key] is YamlSequenceNode seq ) || ( seq.Count() != valueCount ) )
               return false;

            return seq.Children.All( n => n is YamlScalarNode yamlScalarNode && yamlScalarNode.Value.TryParse( NumberFormatInfo.InvariantInfo, out var value ) && !double.IsNaN( value ) );
         }
         catch
         {
            return false;
         }
      }
   }
}
