/*
 * Holds the workflow settings: three folder paths, output file-naming tags, a list of destinations
 * and named column configurations. These are read from and written to versioned XML. Static
 * AtomicElement fields tie each private field, through nameof, to a version-1 element name, a
 * default value and a read and build function. Load checks the root and version attribute and
 * builds the object through ConfigXmlReader. Save builds the XML through ConfigXmlBuilder at the
 * current version. Both constructors and Load replace an unusable product-id path with the default
 * products location, which is why that is the only path field that is not readonly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Microsoft.Win32;
using Workflow.Data.Product;

namespace Workflow.Data.Configuration
{
    /// <summary>
    /// Class to hold the workflow config settings (aka the targets)
    /// </summary>
    [AtomicInstance]
    public class Config
    {
        /// <summary>
        /// nameof keeps each descriptor's field name in step with its field if the field is
        /// renamed.
        /// </summary>
        public static readonly AtomicElement<string> PatternPathElement = new AtomicElement<string>(nameof(_patternPath), "",
            new AtomicVersion<string>(1, ConfigXmlConstants.V0001.PatternPath,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<string> ProductIdPathElement = new AtomicElement<string>(nameof(_productIdPath), "",
            new AtomicVersion<string>(1, ConfigXmlConstants.V0001.ProductIdPath,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<string> OrderPathElement = new AtomicElement<string>(nameof(_orderPath), "",
            new AtomicVersion<string>(1, ConfigXmlConstants.V0001.OrderPath,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<FileNaming> FileTagsElement = new AtomicElement<FileNaming>(nameof(_fileTags), new FileNaming(),
            new AtomicVersion<FileNaming>(1, ConfigXmlConstants.V0001.OutputFileNaming,
                    FileNamingXmlReader.BuildObject, FileNamingXmlBuilder.BuildElement));
        public static readonly AtomicElement<List<Destination>> DestinationsElement = new AtomicElement<List<Destination>>(nameof(_destinations), new List<Destination>(),
            new AtomicVersion<List<Destination>>(1, ConfigXmlConstants.V0001.Destinations,
                    DestinationXmlReader.BuildList, DestinationXmlBuilder.BuildList));
        public static readonly AtomicElement<List<ColumnConfiguration>> ColumnConfigurationsElement = new AtomicElement<List<ColumnConfiguration>>(nameof(_columnConfigurations), new List<ColumnConfiguration>(),
            new AtomicVersion<List<ColumnConfiguration>>(1, ConfigXmlConstants.V0001.ColumnConfigurations,
                    ColumnConfigurationXmlReader.BuildList, ColumnConfigurationXmlBuilder.BuildList));
        private readonly string _patternPath;
        private string _productIdPath;
        private readonly string _orderPath;
        /// <summary>
        /// These initialisers give the parameterless constructor empty tags and lists, while its
        /// three paths start as null.
        /// </summary>
        private readonly FileNaming _fileTags = new FileNaming();
        private readonly List<Destination> _destinations = new List<Destination>();
        private readonly List<ColumnConfiguration> _columnConfigurations = new List<ColumnConfiguration>();

        /// <summary>
        /// Pattern and order paths stay null here, and a null product path is invalid, so it is set
        /// to the default location.
        /// </summary>
        public Config()
        {
            // for persistence
            SetDefaultProductsLocation();
        }

        public Config(string patternPath, string productIdPath, string ordersPath, FileNaming fileTags,
            IEnumerable<Destination> destinations, IEnumerable<ColumnConfiguration> columns)
        {
            _patternPath = patternPath;
            _productIdPath = productIdPath;
            _orderPath = ordersPath;
            _fileTags = fileTags;
            // Destinations and columns are copied into new lists, so later changes to the caller's
            // sequences don't reach this object. A null sequence makes the List constructor throw.
            // fileTags is stored as given.
            _destinations = new List<Destination>(destinations);
            _columnConfigurations = new List<ColumnConfiguration>(columns);
            SetDefaultProductsLocation();
        }

        public string PatternPath
        {
            get { return _patternPath; }
        }

        public bool IsPatternPathValid()
        {
            return IsPathValid(_patternPath);
        }

        public string ProductIdPath
        {
            get { return _productIdPath; }
        }

        public bool IsProductPathValid()
        {
            return IsPathValid(_productIdPath);
        }

        public string OrderPath
        {
            get { return _orderPath; }
        }

        public bool IsOrderPathValid()
        {
            return IsPathValid(_orderPath);
        }

        public FileNaming FileTags
        {
            get { return _fileTags; }
        }

        /// <summary>
        /// Destinations is exposed only as IEnumerable, but ColumnConfigurations returns the live
        /// list, so callers can add or remove columns in place.
        /// </summary>
        public IEnumerable<Destination> Destinations
        {
            get { return _destinations; }
        }

        public List<ColumnConfiguration> ColumnConfigurations
        {
            get { return _columnConfigurations; }
        }

        public bool HasColumnConfigurations
        {
            get { return _columnConfigurations.Any(); }
        }

        public List<string> ColumnConfigurationList
        {
            get { return _columnConfigurations.Select(c => c.Name).ToList(); }
        }

        /// <summary>
        /// First throws InvalidOperationException when the list is empty, so check
        /// HasColumnConfigurations before reading this.
        /// </summary>
        public ColumnConfiguration DefaultColumnConfiguration
        {
            get { return _columnConfigurations.First(); }
        }

        /// <summary>
        /// Find returns the first entry whose name matches exactly and case-sensitively, or null
        /// when none does.
        /// </summary>
        public ColumnConfiguration GetColumnConfiguration(string configurationName)
        {
            return _columnConfigurations.Find(c => c.Name == configurationName);
        }

        private void SetDefaultProductsLocation()
        {
            // A path is kept only if its directory exists at this moment. An empty path, or one
            // pointing to a missing folder, is replaced.
            if (IsPathValid(_productIdPath))
            {
                return;
            }

            // OK - so its empty or invalid. we should use a more sensible location 
            // based on windows standard shared documents directory.
            _productIdPath = Composition.ApplicationContainer.DefaultProductsPath;
        }

        /// <summary>
        /// Every path is checked against the disk on each call, so the result can change between
        /// calls. At least one column configuration and one destination are also required.
        /// </summary>
        public bool HasAllRequiredData()
        {
            return IsOrderPathValid() && IsPatternPathValid() && IsProductPathValid() && HasColumnConfigurations &&
                    Destinations.Any();
        }

        /// <summary>
        /// Only existence is tested. Directory.Exists also returns false for a file path or when
        /// the folder cannot be accessed.
        /// </summary>
        public static bool IsPathValid(string path)
        {
            return !string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path);
        }

        /// <summary>
        /// Returns null when the file, its root element or its version attribute is missing, or
        /// when the reader yields no object. Malformed XML makes XDocument.Load throw, and that
        /// exception reaches the caller.
        /// </summary>
        public static Config Load(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }

            AtomicErrorRecord atomicErrorRecord = new AtomicErrorRecord();

            XDocument xDocument = XDocument.Load(fileName);
            if (xDocument.Root == null)
            {
                atomicErrorRecord.Add("Missing root element on Workflow Config File.");
                return null;
            }

            XAttribute versionAttribute = xDocument.Root.Attribute(WorkflowProductXmlConstants.Version);
            if (versionAttribute == null)
            {
                atomicErrorRecord.Add("Missing version attribute on Workflow Config File.");
                return null;
            }

            // If the version text cannot be read as an integer, the delegate supplies
            // CurrentVersion and the problem is added to the error record.
            int version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => ConfigXmlConstants.CurrentVersion, atomicErrorRecord);

            Config config = ConfigXmlReader.BuildObject(xDocument.Root, version, atomicErrorRecord);
            // The loaded product path goes through the same fallback, so a saved path to a folder
            // that no longer exists is replaced.
            config?.SetDefaultProductsLocation();

            // Errors recorded while reading are written to the error log, tagged with the product
            // version.
            atomicErrorRecord.WriteToFile(Composition.ApplicationContainer.DefaultAtomicErrorLogFileLocation, Composition.ApplicationContainer.Help.AboutProduct.Version);

            return config;
        }

        /// <summary>
        /// The file is always written at CurrentVersion. Any failure while building or saving is
        /// shown in an error message box instead of being thrown, so the caller is not told that
        /// saving failed.
        /// </summary>
        public static void Save(string fileName, Config config)
        {
            try
            {
                // Create XML file
                // Save data to Config
                XElement element = ConfigXmlBuilder.BuildElement(ConfigXmlConstants.Root, config, ConfigXmlConstants.CurrentVersion);

                // Save Config to Config File
                XDocument xDocument = new XDocument(element);

                xDocument.Save(fileName);
            }
            catch (Exception exception)
            {
                UniformMessageBox.ShowError(exception.Message);
            }
        }
    }
}
