/*
 * Immutable record pairing a file extension with an optimization group and an optional
 * configuration name, which stays null when omitted.
 */
namespace Quaneren.Core.IO
{
   public class FileExtensionOptimizationConfiguration
   {
      public FileExtensionOptimizationConfiguration(string fileExtension, FileExtensionOptimizationGroup group, string configurationName = null)
      {
         FileExtension = fileExtension;
         Group = group;
         ConfigurationName = configurationName;
      }

      public string FileExtension { get; }

      public FileExtensionOptimizationGroup Group { get; }

      public string ConfigurationName { get; }
   }
}
