using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Imaging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Clipboard
{
    /// <summary>
    /// Entity wrapper around a bunch of one or more <see cref="Core.Layer"/>s
    /// to support cloning of <see cref="Entity"/>s between layers.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.example/xml")]
    [KnownType(nameof(GetDerivedTypes))]
    public abstract class ClipboardContainer
    {
        #region Data Members

        /// <summary>
        /// Serialized from the private field. The data contract serializer fills it on read without
        /// running any constructor, so nothing a constructor does applies to pasted data.
        /// </summary>
        [DataMember(Name = "ToolReferenceMap")]
        private readonly ReadOnlyDictionary<Layer, ToolReference> _toolReferenceMap;

        #endregion Data Members

        #region Serialization Needs

        /// <summary>
        /// Supplies the known types for deserialization: every type that derives from
        /// ClipboardContainer in loaded assemblies whose name contains "Quaneren". An assembly not
        /// loaded at that moment is not searched, so a container type defined there cannot be read
        /// back. The assembly list is copied with ToList before its types are enumerated.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            var type = typeof(ClipboardContainer);
            return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                            .SelectMany(s => s.GetTypes()).Where(p => type.IsAssignableFrom(p) && p != type);
        }

        #endregion Serialization Needs

        #region Constructors

        /// <summary>
        /// Instantiates an instance of <see cref="ClipboardContainer"/>.
        /// </summary>
        /// <param name="toolReferenceMap">The tool reference map.</param>
        protected ClipboardContainer(ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap)
        {
            // Stored as given. Null is not rejected here.
            _toolReferenceMap = toolReferenceMap;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the tool references associated with this clipboard.
        /// </summary>
        public ReadOnlyDictionary<Layer, ToolReference> ToolReferenceMap => _toolReferenceMap;

        #endregion Properties
    }

    /// <summary>
    /// Entity wrapper around a bunch of one or more <see cref="Core.Layer"/>s
    /// to support cloning of <see cref="Entity"/>s between layers.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.example/xml")]
    public class ClipboardEntityContainer : ClipboardContainer
    {
        #region Data Members

        /// <summary>
        /// Read back by the serializer directly into this readonly field, under the member name
        /// "Entities".
        /// </summary>
        [DataMember(Name = "Entities")]
        private readonly EntityCollection _entities;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Instantiates an instance of <see cref="ClipboardEntityContainer"/>.
        /// </summary>
        /// <param name="toolReferenceMap">The tool reference map.</param>
        /// <param name="entities">The contained entities.</param>
        public ClipboardEntityContainer(ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap, EntityCollection entities) : base(toolReferenceMap)
        {
            _entities = entities;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the contained entities.
        /// </summary>
        public EntityCollection Entities => _entities;

        #endregion Properties
    }

    /// <summary>
    /// A <see cref="ClipboardCopyContainer"/> holds <see cref="Copy"/>s together with their pattern groups.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.example/xml/nesting")]
    public class ClipboardCopyContainer : ClipboardContainer
    {
        #region Data Members

        /// <summary>
        /// This type uses the nesting XML namespace, unlike the other containers. The writing and
        /// the reading side must agree on namespace and member names, or the data fails to
        /// deserialize.
        /// </summary>
        [DataMember(Name = "Copies")]
        private readonly ReadOnlyCollection<Copy> _copies;

        [DataMember(Name = "PatternGroups")]
        private ReadOnlyCollection<Group> _patternGroups;
        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="ClipboardCopyContainer"/>.
        /// </summary>
        /// <param name="toolReferenceMap">The tool reference map.</param>
        /// <param name="copies">The copies in this container.</param>
        /// <param name="patternGroups">The pattern groups.</param>
        public ClipboardCopyContainer(ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap, ReadOnlyCollection<Copy> copies, ReadOnlyCollection<Group> patternGroups) : base(toolReferenceMap)
        {
            _copies = copies;
            _patternGroups = patternGroups;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the contained <see cref="Copy"/>s.
        /// </summary>
        public ReadOnlyCollection<Copy> Copies => _copies;
        public ReadOnlyCollection<Group> PatternGroups => _patternGroups;

        #endregion Properties
    }

    /// <summary>
    /// A <see cref="ClipboardPatternContainer"/> holds <see cref="Pattern"/>s together with their pattern groups.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.example/xml")]
    public class ClipboardPatternContainer : ClipboardContainer
    {
        #region Data Members

        [DataMember(Name = "ProjectFileName")]
        private readonly string _projectFileName;

        [DataMember(Name = "Patterns")]
        private readonly ReadOnlyCollection<Pattern> _patterns;

        [DataMember(Name = "FilePaths")]
        private readonly Dictionary<Guid, BackgroundPhotoFilePaths> _backgroundPhotoFilePaths;

        [DataMember(Name = "PatternGroups")]
        private ReadOnlyCollection<Group> _patternGroups;
        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="ClipboardPatternContainer"/>.
        /// </summary>
        /// <param name="toolReferenceMap">The tool reference map.</param>
        /// <param name="patterns">The pattern <see cref="Entity"/>s in this container.</param>
        /// <param name="patternGroups">Groups of patterns.</param>
        /// <param name="projectFileName">The project file name.</param>
        public ClipboardPatternContainer(ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap, ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> patternGroups, string projectFileName)
            : base(toolReferenceMap)
        {
            _projectFileName = projectFileName;
            _patternGroups = patternGroups;
            _patterns = patterns;
            // Only patterns with a valid background photo are recorded, keyed by PersistentId, so
            // the pasting side can find the photo files. Two such patterns with the same
            // PersistentId make ToDictionary throw, and a null patterns list throws at this point.
            _backgroundPhotoFilePaths = patterns.Where(p => p.HasValidBackgroundPhoto).ToDictionary(p => p.PersistentId, p => new BackgroundPhotoFilePaths(p.BackgroundPhoto.FileName, p.BackgroundPhoto.ProjectFilePath));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the contained project's file name.
        /// </summary>
        public string ProjectFileName => _projectFileName;

        /// <summary>
        /// Gets the contained <see cref="Pattern"/>s.
        /// </summary>
        public ReadOnlyCollection<Pattern> Patterns => _patterns;

        /// <summary>
        /// Tries to get the <see cref="BackgroundPhotoFilePaths"/> associated with the supplied
        /// <paramref name="patternId"/>.
        /// </summary>
        /// <param name="patternId">The id of the pattern.</param>
        /// <param name="paths">The background photo file paths.</param>
        /// <returns>A value indicating whether the background photo file paths were found.</returns>
        public bool TryGetBackgroundPhotoFilePaths(Guid patternId, out BackgroundPhotoFilePaths paths)
        {
            // Returns false for any pattern that had no valid background photo when the container
            // was built.
            return _backgroundPhotoFilePaths.TryGetValue(patternId, out paths);
        }


        /// <summary>
        /// Gets the pattern groups of this container
        /// </summary>
        public ReadOnlyCollection<Group> PatternGroups => _patternGroups;

        #endregion Properties
    }
}
