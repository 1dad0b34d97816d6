/*
 * Represents one project file on disk by its relative path and the ids of the patterns or nests
 * taken from it, loading the real project only when Project, Patterns, Nests or NestList is read
 * and the file exists. Loading goes through a shared path-keyed cache, then links each
 * WorkflowPattern or WorkflowNest to the project's pattern or nest with the same persistent id,
 * and for nests gathers the patterns they use. WorkflowPatterns and WorkflowNests return the same
 * lists without starting a load.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Unity;
using Workflow.Composition;
using Workflow.Utilities;

namespace Workflow.Data.Product
{
	/// <summary>
	/// This class is represented by a .awu file but does not deserialize the file. It is handled specially so that
	/// we can save loading time.
	/// </summary>
	[Obfuscation(Exclude = true)]
    public class WorkflowProjectFile
    {
        /// <summary>
        /// Not readonly because LoadProject resets it from which list holds entries; there is no
        /// XML element for it, so an instance read from XML keeps the enum's default until then.
        /// </summary>
        private ProductType _productType;
        private readonly string _fileName;
        private readonly string _relativePath;
        private readonly List<WorkflowPattern> _patterns;
        private readonly List<WorkflowNest> _nests;
        /// <summary>
        /// Null until a nest-based load fills it with the distinct patterns used by the linked
        /// nests.
        /// </summary>
        private List<Pattern> _nestedPatterns;
        /// <summary>
        /// Set by LoadProject; while it stays null, each lazy getter retries the load as long as
        /// the file exists.
        /// </summary>
        private PresentationProject _project;

		public static readonly AtomicElement<string> FileNameElement = new AtomicElement<string>("_fileName", string.Empty,
			new AtomicVersion<string>(1, WorkflowProjectFileXmlConstants.V0001.FileName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		public static readonly AtomicElement<string> RelativePathElement = new AtomicElement<string>("_relativePath", string.Empty,
			new AtomicVersion<string>(1, WorkflowProjectFileXmlConstants.V0001.RelativePath, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		public static readonly AtomicElement<List<WorkflowPattern>> PatternsElement = new AtomicElement<List<WorkflowPattern>>("_patterns", new List<WorkflowPattern>(),
				new AtomicVersion<List<WorkflowPattern>>(1, WorkflowProjectFileXmlConstants.V0001.Patterns, WorkflowPatternXmlReader.BuildList, WorkflowPatternXmlBuilder.BuildList));
		public static readonly AtomicElement<List<WorkflowNest>> NestElement = new AtomicElement<List<WorkflowNest>>("_nests", new List<WorkflowNest>(),
				new AtomicVersion<List<WorkflowNest>>(1, WorkflowProjectFileXmlConstants.V0001.Nests, WorkflowNestXmlReader.BuildList, WorkflowNestXmlBuilder.BuildList));

		public WorkflowProjectFile()
		{
			_patterns = new List<WorkflowPattern>();
			_nests = new List<WorkflowNest>();
		}

		public WorkflowProjectFile(string relativePath, IEnumerable<WorkflowPattern> patterns)
		{
			_relativePath = relativePath;
			// For example "Jobs/Shirt.awu" gives the file name "Shirt".
			_fileName = Path.GetFileNameWithoutExtension(relativePath);
			_patterns = new List<WorkflowPattern>(patterns);
            _productType = ProductType.PatternBased;
            _nests = new List<WorkflowNest>();
		}

		public WorkflowProjectFile(string relativePath, IEnumerable<WorkflowNest> nests)
		{
			_relativePath = relativePath;
			_fileName = Path.GetFileNameWithoutExtension(relativePath);
			_patterns = new List<WorkflowPattern>();
            _productType = ProductType.NestBased;
            _nests = new List<WorkflowNest>(nests);
		}

        public ProductType ProductType
        {
            get { return _productType; }
        }

		public string FileName 
		{ 
			get { return _fileName; }
		}

		public string RelativePath
		{
			get { return _relativePath; }
		}

		public List<WorkflowPattern> Patterns
		{
			get 
			{
                // LoadProject sets _project before it reads Patterns or Nests, which keeps these
                // getters from starting a second load inside the first.
                if ((_project == null) && CanLoad())
                {
                    LoadProject();
                }

                return _patterns;
            }
		}

        /// <summary>
        /// Returns the same list as Patterns but never triggers a project load, so its
        /// WorkflowPattern objects may not yet have Pattern set.
        /// </summary>
        public List<WorkflowPattern> WorkflowPatterns
        {
            get { return _patterns; }
        }

		public List<WorkflowNest> Nests
		{
			get 
            { 
                if ((_project == null) && CanLoad())
                {
                    LoadProject();
                }

                return _nests;
            }
		}

        /// <summary>
        /// Like WorkflowPatterns, this skips the lazy load, so Nest may still be unset on the
        /// items.
        /// </summary>
        public List<WorkflowNest> WorkflowNests
        {
            get { return _nests; }
        }

        public List<Pattern> NestedPatterns
        {
            get { return _nestedPatterns; }
        }

        public ToolReferenceMap ToolReferenceMap
        {
            get
            {
                // Reading Project may trigger the load; a new map is built on every call, and null
                // comes back when no project could be loaded.
                if (Project != null)
                {
                    return new ToolReferenceMap(Project.ToolReferences);
                }

                return null;
            }
        }

        public PresentationProject Project
        {
            get
            {
                if ((_project == null) && CanLoad())
                {
                    LoadProject();
                }

                return _project;
            }
        }

        /// <summary>
        /// Loads the project through LoadProject on first use, so the cache lookup and pattern
        /// and nest linking take place.
        /// </summary>
        public Dictionary<Guid, string> NestList
        {
            get
            {
                Dictionary<Guid, string> result = new Dictionary<Guid, string>();

                if ((_project == null) && CanLoad())
                {
                    LoadProject();
                }
                
                if (_project != null)
                {
                    foreach(Nest nest in _project.Nests)
                    {
                        // Add throws if two nests in the project share a PersistentId.
                        result.Add(nest.PersistentId, nest.Name);
                    }
                }
                return result;
            }
        }

        private void LoadProject()
        {
            string completePatternPath = Utilities.Utilities.CreateCompletePatternPath(_relativePath);
            // The cache is keyed by the complete path, so different relative paths that resolve to
            // one file share a single loaded project.
            PresentationProject project = WorkflowProjectFileCache.GetProject(completePatternPath);

            if (project != null)
            {
                _project = project;
            }
            else
            {
                // Only on a cache miss is the tool collection resolved from the container and the
                // file loaded and then added to the cache.
                ToolCollection toolCollection = Composition.ApplicationContainer.Default.Resolve<IToolCollectionSource>().GetToolCollection();
                _project = ProjectUtilities.LoadProject(completePatternPath, toolCollection);

                WorkflowProjectFileCache.AddProject(completePatternPath, _project);
            }

            if (_project != null)
            {
                // Patterns win over nests: if both lists hold entries, only the patterns are
                // linked and the type becomes PatternBased.
                if (Patterns.Any())
                {
                    _productType = ProductType.PatternBased;
                    // Associate matching pattern with the WorkflowPattern object
                    foreach (Pattern pattern in _project.Patterns)
                    {
                        // Only the first WorkflowPattern with a given id is linked; a second entry
                        // with the same id keeps no Pattern.
                        WorkflowPattern workflowPattern = Patterns.FirstOrDefault(x => x.PatternId == pattern.PersistentId);
                        if (workflowPattern != null)
                        {
                            workflowPattern.Pattern = pattern;
                            // SourceFile records the relative path, not the complete path used for
                            // loading.
                            workflowPattern.SourceFile = _relativePath;
                        }
                    }
                }

                else if (Nests.Any())
                {
                    _productType = ProductType.NestBased;
                    Dictionary<Guid, Pattern> guidToPattern = new Dictionary<Guid, Pattern>();
                    // Associate matching nest with the WorkflowNest object
                    foreach (WorkflowNest wfNest in Nests)
                    {
                        // A WorkflowNest whose id has no match in the project keeps no Nest and
                        // adds no patterns.
                        Nest nest = _project.Nests.FirstOrDefault(n => n.PersistentId == wfNest.NestId);

                        // Next, fill the wfNest's nested patterns with the actual patterns
                        if (nest != null)
                        {
                            wfNest.Nest = nest;

                            foreach (var copy in nest.Copies)
                            {
                                Pattern prj_pattern = _project.Patterns.FirstOrDefault(p => p.PersistentId == copy.Source.PersistentId);

                                // The dictionary removes duplicates: nest A with copies of P1, P1
                                // and P2 plus nest B with a copy of P2 yield just P1 and P2.
                                if (prj_pattern != null && !guidToPattern.ContainsKey(prj_pattern.PersistentId))
                                {
                                    guidToPattern.Add(prj_pattern.PersistentId, prj_pattern);
                                }
                            }
                        }
                    }
                    _nestedPatterns = new List<Pattern>(guidToPattern.Values);
                }
            }
        }

        private bool CanLoad()
        {
            // The complete path is rebuilt and checked on every call, so a file created later can
            // still be loaded on a later access.
            return File.Exists(Utilities.Utilities.CreateCompletePatternPath(_relativePath));
        }
	}
}
