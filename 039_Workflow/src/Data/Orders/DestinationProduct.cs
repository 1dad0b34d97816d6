/*
 * Describes one product sent to a destination: its name, id, order number and quantity, plus the
 * names and persistent ids of its patterns. These are copied from a PackageMaterialTree or
 * restored through the static AtomicElement descriptors. The two pattern lists are persisted as
 * comma-joined strings through the private PatternNamesString and PatternIdsString properties.
 * Once a Project is assigned, Patterns resolves the stored ids against that project's patterns and
 * wraps each match in a UniformPatternImageConfiguration. ToolCollection is resolved once from the
 * application container, and ToolMap combines it with the project's tool references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Unity;
using Unity.Resolution;
using Workflow.ProductPackaging;
using Workflow.Properties;

namespace Workflow.Data.Orders
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class DestinationProduct : ObservableObject, IUniformPatternImageDataSource
    {
        /// <summary>
        /// Each descriptor pairs a member name with a default value and a version-1 XML mapping
        /// made of an element name, a reader and a builder; the first argument matches a property
        /// of this class.
        /// </summary>
        public static readonly AtomicElement<string> ProductNameElement
            = new AtomicElement<string>
            (
                "ProductName",
                "",
                new AtomicVersion<string>(1,
                    DestinationProductXmlConstants.V0001.ProductName, 
                    AtomicReader.ReadAsString, 
                    AtomicBuilder.BuildAsIs)
            );

        public static readonly AtomicElement<string> ProductIdElement
            = new AtomicElement<string>
            (
                "ProductId",
                "",
                new AtomicVersion<string>(1,
                    DestinationProductXmlConstants.V0001.ProductId,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs)
            );

        public static readonly AtomicElement<string> OrderNumberElement
            = new AtomicElement<string>
            (
                "OrderNumber",
                "",
                new AtomicVersion<string>(1,
                    DestinationProductXmlConstants.V0001.OrderNumber,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs)
            );

        /// <summary>
        /// Default 1, matching the parameterless constructor.
        /// </summary>
        public static readonly AtomicElement<int> QuantityElement
            = new AtomicElement<int>
            (
                "Quantity",
                1,
                new AtomicVersion<int>(1,
                    DestinationProductXmlConstants.V0001.Quantity,
                    AtomicReader.ReadAsInteger,
                    AtomicBuilder.BuildAsIs)
            );

        /// <summary>
        /// Names the private PatternNamesString property, so the name list is stored as one
        /// comma-joined string rather than item by item.
        /// </summary>
        public static readonly AtomicElement<string> PatternNamesElement
            = new AtomicElement<string>
            (
                "PatternNamesString",
                "",
                new AtomicVersion<string>(1,
                    DestinationProductXmlConstants.V0001.PatternNames,
                            AtomicReader.ReadAsString,
                            AtomicBuilder.BuildAsIs)
            );

        public static readonly AtomicElement<string> PatternIdsElement
            = new AtomicElement<string>
            (
                "PatternIdsString",
                "",
                new AtomicVersion<string>(1,
                    DestinationProductXmlConstants.V0001.PatternIds,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs)
            );

        private List<string> _patternNames;
        /// <summary>
        /// Initialized here rather than in a constructor, so both constructors start with an empty
        /// id list.
        /// </summary>
        private List<string> _patternIds = new List<string>();
        private Project _project;
        private ToolCollection _toolCollection;

        public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; } = new Dictionary<Pattern, List<UniformPatternImageCache>>();

        public DestinationProduct()
        {
            Quantity = 1;
            _patternNames = new List<string>();
        }

        /// <summary>
        /// Names and ids are added in pattern order, so index i of PatternNames and index i of
        /// PatternIds refer to the same pattern.
        /// </summary>
        public DestinationProduct(PackageMaterialTree materialTree)
        {
            ProductName = materialTree.ProductName;
            ProductId = materialTree.ProductId;
            OrderNumber = materialTree.OrderId;
            Quantity = materialTree.Quantity;
            _patternNames = new List<string>();

            foreach (var pattern in materialTree.Patterns)
            {
                // A blank or whitespace-only name is stored as the NoNameLabel resource text, so
                // this constructor never adds an empty name.
                _patternNames.Add(string.IsNullOrWhiteSpace(pattern.Name) ? Resources.NoNameLabel : pattern.Name);
                _patternIds.Add(pattern.PersistentId.ToString());
            }
        }

        public string ProductName { get; private set; }
        public string ProductId { get; private set; }
        public string OrderNumber { get; private set; }
        public int Quantity { get; private set; }

        public List<string> PatternNames => _patternNames;

        private string PatternNamesString
        {
            get
            {
                // Joins with commas by hand; for example, ["Lid", "Base"] gives "Lid,Base", and an
                // empty list gives "".
                var j = "";
                var first = true;

                foreach (var s in _patternNames)
                {
                    if (first)
                        j = s;
                    else
                        j += "," + s;

                    first = false;
                }

                return j;
            }
            set
            {
                // Splitting on commas replaces the whole list; an empty string yields one
                // empty-string entry, not an empty list.
                var names = value.Split(',');

                _patternNames = new List<string>();
                names.ForEach(s => _patternNames.Add(s));
            }
        }
        public List<string> PatternIds => _patternIds;

        private string PatternIdsString
        {
            get
            {
                return string.Join(",", _patternIds);
            }

            // Uses the same comma format as the getter; the list is replaced, not merged.
            set => _patternIds = new List<string>(value.Split(','));
        }

        public Project Project
        {
            get { return _project; }
            set
            {
                Set(() => Project, ref _project, value);
                // Patterns is computed from _project, so its change is announced together with
                // Project's.
                RaisePropertyChanged(() => Patterns);
            }
        }

        /// <summary>
        /// Lazy and recomputed on each enumeration, producing new configuration objects every time.
        /// </summary>
        public IEnumerable<UniformPatternImageConfiguration> Patterns
        {
            get
            {
                if (_project == null)
                {
                    yield break;
                }
                else
                {
                    // Follows the stored id order; ids with no matching pattern in the project are
                    // skipped without notice.
                    foreach (var patternId in PatternIds)
                    {
                        // Compares the string form of PersistentId, the same form the constructor
                        // stored.
                        var pattern =  _project.Patterns.FirstOrDefault(p => p.PersistentId.ToString() == patternId);

                        if (pattern != null)
                        {
                            yield return new UniformPatternImageConfiguration(this, pattern);
                        }
                    }
                }
            }
        }

        public int GeneratePatternImageWidth { get; } = 0;
        public int GeneratePatternImageHeight { get; } = 0;

        /// <summary>
        /// Resolved from the container on first access and cached for the life of this object.
        /// </summary>
        public ToolCollection ToolCollection => _toolCollection ?? (_toolCollection = Composition.ApplicationContainer.Default.Resolve<IToolCollectionSource>().GetToolCollection());
        /// <summary>
        /// Builds a new ToolMap on every access from the project's tool references; null while no
        /// project is set.
        /// </summary>
        public ToolMap ToolMap => _project == null ? null : new ToolMap(_project.ToolReferences, ToolCollection);
    }
}
