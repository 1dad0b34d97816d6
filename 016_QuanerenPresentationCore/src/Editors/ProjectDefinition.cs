using System;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Represents the active project definition for a pattern's source file, tools, templates and the attempt loaded
    /// </summary>
    public class ProjectDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectDefinition"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="project">The project.</param>
        /// <param name="toolCollectionSource">The tool collection source.</param>
        /// <param name="templatesDataSource">The templates data source.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public ProjectDefinition(IProjectFileSource source, PresentationProject project, IToolCollectionSource toolCollectionSource, ITemplatesDataSource templatesDataSource)
        {
            // All four sources are required. The exceptions carry no parameter name.
            FileSource = source ?? throw new ArgumentNullException();
            Project = project ?? throw new ArgumentNullException();
            ToolCollectionSource = toolCollectionSource ?? throw new ArgumentNullException();
            TemplatesDataSource = templatesDataSource ?? throw new ArgumentNullException();
            // The tool map is built from this project's tool references against the freshly loaded
            // collection. So both are replaced together whenever the tooling is reloaded.
            ToolCollection = ToolCollectionSource.GetToolCollection();
            ToolMap = new ToolMap(Project.ToolReferences, ToolCollection);
        }

        /// <summary>
        /// Gets the project.
        /// </summary>
        /// <value>The project.</value>
        public PresentationProject Project { get; }

        /// <summary>
        /// Gets the tool collection source.
        /// </summary>
        /// <value>The tool collection source.</value>
        public IToolCollectionSource ToolCollectionSource { get; }

        /// <summary>
        /// Gets the templates data source.
        /// </summary>
        /// <value>The templates data source.</value>
        public ITemplatesDataSource TemplatesDataSource { get; }

        /// <summary>
        /// Gets the tool collection for this project definition.
        /// </summary>
        /// <value>The tool collection.</value>
        public ToolCollection ToolCollection { get; private set; }

        /// <summary>
        /// Gets the tool map for this project definition.
        /// </summary>
        /// <value>The tool map.</value>
        public ToolMap ToolMap { get; set; }

        /// <summary>
        /// Gets the file source.
        /// </summary>
        /// <value>The file source.</value>
        public IProjectFileSource FileSource { get; }

        /// <summary>
        /// Refreshes the tooling.  Tools are transient so to be sure you have a fresh copy, you need to reload the tools.
        /// </summary>
        public void RefreshTooling()
        {
            // Reloads both the collection and the map so that the map never points at a stale
            // collection.
            ToolCollection = ToolCollectionSource.GetToolCollection();
            ToolMap = new ToolMap(Project.ToolReferences, ToolCollection);
        }

        /// <summary>
        /// Returns a new project definition using the members of this and replaces as needed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="project">The project.</param>
        /// <param name="toolCollectionSource">The tool collection source.</param>
        /// <param name="templatesDataSource">The templates data source.</param>
        public ProjectDefinition With(IProjectFileSource source = null, PresentationProject project = null, IToolCollectionSource toolCollectionSource = null, ITemplatesDataSource templatesDataSource = null)
        {
            // A null argument keeps the current member, so this method cannot clear one. The
            // result is a new definition that loads a fresh tool collection and builds a new
            // ToolMap. Any ToolMap assigned by hand to this instance is not carried over.
            return new ProjectDefinition(source ?? FileSource, project ?? Project, toolCollectionSource ?? ToolCollectionSource, templatesDataSource ?? TemplatesDataSource);
        }
    }
}
