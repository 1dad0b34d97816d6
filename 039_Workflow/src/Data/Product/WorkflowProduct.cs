/*
 * Holds one workflow product (its id, name, type, column configuration, comma-joined tags,
 * properties and materials) and moves it between memory and an XML file. The static AtomicElement
 * fields tie each private field to its version-1 XML name, reader and writer, which
 * WorkflowProductXmlReader and WorkflowProductXmlBuilder use. Load checks the file, its root and
 * its version attribute before building the object and then writes collected errors to the default
 * log, while Save always writes the current version.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System;
using Workflow.Composition;
using Workflow.Data.Product.Properties;
using Workflow.Utilities;

namespace Workflow.Data.Product
{
	[AtomicInstance]
    public class WorkflowProduct
    {
        private readonly string _productId;
        private readonly string _productName;
        private readonly ProductType _productType;
        private readonly string _columnConfigurationName;
        private readonly string _tags;
        private readonly List<WorkflowProperty> _properties;
        private readonly List<WorkflowMaterial> _materials;
        
        /// <summary>
        /// The first argument repeats the private field's name exactly, so the field and this
        /// string should be renamed together.
        /// </summary>
        public static readonly AtomicElement<string> ProductIdElement = new AtomicElement<string>("_productId", string.Empty,
            new AtomicVersion<string>(1, WorkflowProductXmlConstants.V0001.Id, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<string> ProductNameElement = new AtomicElement<string>("_productName", string.Empty,
            new AtomicVersion<string>(1, WorkflowProductXmlConstants.V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<ProductType> ProductTypeElement = new AtomicElement<ProductType>("_productType", ProductType.PatternBased,
            new AtomicVersion<ProductType>(1, WorkflowProductXmlConstants.V0001.ProductType, AtomicReader.ReadAsEnum<ProductType>, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<string> ColumnConfigurationNameElement = new AtomicElement<string>("_columnConfigurationName", string.Empty, 
            new AtomicVersion<string>(1, WorkflowProductXmlConstants.V0001.ColumnConfigurationName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<string> SearchTagsElement = new AtomicElement<string>("_tags", string.Empty,
            new AtomicVersion<string>(1, WorkflowProductXmlConstants.V0001.Tags, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        /// <summary>
        /// List fields use the property and material list readers and builders rather than the
        /// scalar atomic ones.
        /// </summary>
        public static readonly AtomicElement<List<WorkflowProperty>> PropertiesElement = new AtomicElement<List<WorkflowProperty>>("_properties", new List<WorkflowProperty>(),
            new AtomicVersion<List<WorkflowProperty>>(1, WorkflowProductXmlConstants.V0001.Properties, WorkflowPropertyXmlReader.ReadAsList, WorkflowPropertyXmlBuilder.BuildList));
        public static readonly AtomicElement<List<WorkflowMaterial>> MaterialsElement = new AtomicElement<List<WorkflowMaterial>>("_materials", new List<WorkflowMaterial>(),
            new AtomicVersion<List<WorkflowMaterial>>(1, WorkflowProductXmlConstants.V0001.Materials, WorkflowMaterialXmlReader.BuildList, WorkflowMaterialXmlBuilder.BuildList));

        /// <summary>
        /// Leaves the strings null and the type at the enum's default; only the two lists are
        /// created.
        /// </summary>
        public WorkflowProduct()
        {
            _materials = new List<WorkflowMaterial>();
            _properties = new List<WorkflowProperty>();
        }

        public WorkflowProduct(string id, ProductType productType, string productName, string columnConfigurationName, IEnumerable<WorkflowProperty> properties, IEnumerable<WorkflowMaterial> materials, IEnumerable<string> tags)
        {
            _productId = id;
            _productType = productType;
            _productName = productName;
            _columnConfigurationName = columnConfigurationName;
            // Materials and properties are copied into new lists, so later changes to the caller's
            // collections don't reach the product; a null argument makes the List constructor
            // throw.
            _materials = new List<WorkflowMaterial>(materials);
            _properties = new List<WorkflowProperty>(properties);
            // Tags are joined with commas, e.g. {"red", "wide"} becomes "red,wide"; a tag that
            // itself contains a comma cannot be told apart from two tags in the joined string.
            _tags = string.Join(",", tags);
        }

        public string ProductId
        {
            get { return _productId; }
        }

        public string ProductName
        {
            get { return _productName; }
        }

        public ProductType ProductType
        {
            get { return _productType; }
        }

        public string ColumnConfigurationName
        {
            get { return _columnConfigurationName; }
        }

        public string Tags
        {
            get { return _tags; }
        }

        /// <summary>
        /// Returns the live list, so callers that add or remove items change the product itself.
        /// </summary>
        public List<WorkflowProperty> Properties
        {
            get { return _properties; }
        }

        public List<WorkflowMaterial> Materials
        {
            get { return _materials; }
        }

        /// <summary>
        /// Returns null when the file is missing or when the root or version attribute is absent;
        /// exceptions from XDocument.Load for unreadable XML are not caught here.
        /// </summary>
        public static WorkflowProduct Load(string fileName)
        {
            WorkflowProduct product;

            if (!File.Exists(fileName))
            {
                product = null;
            }
            else
            {
                AtomicErrorRecord atomicErrorRecord = new AtomicErrorRecord();

                XDocument document = XDocument.Load(fileName);
                XElement root = document.Root;

                if (root == null)
                {
                    // Add error
                    atomicErrorRecord.Add("Missing root element on Workflow Product File.");
                    return null;
                }
                else
                {
                    XAttribute versionAttribute = root.Attribute(WorkflowProductXmlConstants.Version);
                    if (versionAttribute == null)
                    {
                        // Add error
                        atomicErrorRecord.Add("Missing version attribute on Workflow Product File.");
                        return null;
                    }
                    else
                    {
                        // CurrentVersion is supplied to ReadAsInteger as the fallback value for
                        // the version.
                        int version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => WorkflowProductXmlConstants.CurrentVersion, atomicErrorRecord);
                        product = WorkflowProductXmlReader.BuildObject(root, version, atomicErrorRecord);
                    }
                }

                // Errors collected while reading are written to the default atomic error log,
                // stamped with the application's version.
                atomicErrorRecord.WriteToFile(ApplicationContainer.DefaultAtomicErrorLogFileLocation, ApplicationContainer.Help.AboutProduct.Version);
            }

            return product;
        }

        /// <summary>
        /// Always writes the current format version; any exception is shown to the user and
        /// swallowed, and false tells the caller that the save failed.
        /// </summary>
        public static bool Save(string fileName, WorkflowProduct product)
        {
            try
            {
                XElement root = WorkflowProductXmlBuilder.BuildElement(WorkflowProductXmlConstants.Root, product, WorkflowProductXmlConstants.CurrentVersion);
                XDocument document = new XDocument(root);
                // XDocument.Save replaces any existing file at fileName.
                document.Save(fileName);
                return true;
            }
            catch (Exception ex)
            {
                UniformMessageBox.ShowError(ex.Message);
                return false;
            }
        }
    }
}
