using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    /// <summary>
    /// One group of the material library tree. A group holds material templates and subgroups; the
    /// root of a library has no parent. Paths name groups below the root, joined by '\'.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "MaterialGroup", Namespace = NestingXMLNamespaces.MATERIAL_LIBRARY, IsReference = true)]
    public class MaterialGroup
    {
        private const char PathSeparator = '\\';

        [DataMember(Name = "Name", Order = 10)]
        private string _name;

        [DataMember(Name = "HideGroup", Order = 20)]
        private bool _hideGroup;

        [DataMember(Name = "Parent", Order = 30)]
        private MaterialGroup _parent;

        /// <summary>
        /// Deserialization skips the constructors and may leave the collections null, so the getters
        /// create empty ones on demand.
        /// </summary>
        [DataMember(Name = "Groups", Order = 40)]
        private List<MaterialGroup> _groups;

        [DataMember(Name = "Materials", Order = 50)]
        private List<MaterialTemplate> _materials;

        public MaterialGroup(string name, MaterialGroup parent, bool hideGroup)
        {
            _name = name;
            _parent = parent;
            _hideGroup = hideGroup;
        }

        public MaterialGroup(string name, params MaterialTemplate[] materials)
            : this(name, null, false)
        {
            _materials = new List<MaterialTemplate>(materials);
        }

        public MaterialGroup(string name, params MaterialGroup[] groups)
            : this(name, null, false)
        {
            foreach (var group in groups)
            {
                group._parent = this;
                Groups.Add(group);
            }
        }

        #region Properties

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// A hidden group is left out of the lists shown to the user.
        /// </summary>
        public bool HideGroup
        {
            get => _hideGroup;
            set => _hideGroup = value;
        }

        public MaterialGroup Parent => _parent;

        public MaterialGroup Root => _parent == null ? this : _parent.Root;

        public List<MaterialGroup> Groups => _groups ?? (_groups = new List<MaterialGroup>());

        public List<MaterialTemplate> Materials => _materials ?? (_materials = new List<MaterialTemplate>());

        /// <summary>
        /// Runs from the top level down to this group and leaves out the root. For root &gt; A &gt; B,
        /// B.Path yields A, B.
        /// </summary>
        public IEnumerable<MaterialGroup> Path
        {
            get
            {
                if (_parent == null)
                    yield break;

                foreach (var group in _parent.Path)
                    yield return group;

                yield return this;
            }
        }

        /// <summary>
        /// Counts all descendant groups. This group itself is not counted.
        /// </summary>
        public int TotalGroupCount => Groups.Count + Groups.Sum(g => g.TotalGroupCount);

        /// <summary>
        /// Counts the materials of this group and of every descendant group.
        /// </summary>
        public int TotalMaterialCount => GetAllMaterials().Count();

        /// <summary>
        /// The ids of every material in this group's subtree, worked out on each read.
        /// </summary>
        public HashSet<string> UniqueIds => new HashSet<string>(GetAllMaterials().Select(t => t.MaterialId));

        #endregion

        #region Queries

        /// <summary>
        /// This group's own materials come first, then each subgroup's, depth-first in collection
        /// order.
        /// </summary>
        public IEnumerable<MaterialTemplate> GetAllMaterials()
        {
            foreach (var material in Materials)
                yield return material;

            foreach (var material in Groups.SelectMany(g => g.GetAllMaterials()))
                yield return material;
        }

        public IEnumerable<MaterialGroupMember> GetAllGroupMembers()
        {
            foreach (var material in Materials)
                yield return new MaterialGroupMember(this, material);

            foreach (var member in Groups.SelectMany(g => g.GetAllGroupMembers()))
                yield return member;
        }

        /// <summary>
        /// Every group below this one, parents before their children; this group is not included.
        /// </summary>
        public IEnumerable<MaterialGroup> GetAllGroups()
        {
            foreach (var group in Groups)
            {
                yield return group;

                foreach (var subgroup in group.GetAllGroups())
                    yield return subgroup;
            }
        }

        /// <summary>
        /// Searches the whole subtree; null when no material has the id.
        /// </summary>
        public MaterialTemplate GetMaterial(string materialId)
        {
            return GetAllMaterials().FirstOrDefault(t => t.MaterialId == materialId);
        }

        /// <summary>
        /// Searches the whole subtree; null when no material has the id.
        /// </summary>
        public MaterialGroupMember GetMaterialGroupMember(string materialId)
        {
            return GetAllGroupMembers().FirstOrDefault(m => m.Template.MaterialId == materialId);
        }

        /// <summary>
        /// Resolves a path relative to this group, such as "Fabrics\Cotton". Names match exactly and
        /// the first of equal names wins; null when a step is missing.
        /// </summary>
        public MaterialGroup GetGroupFromPath(string path)
        {
            var index = path.IndexOf(PathSeparator);
            if (index == -1)
                return Groups.FirstOrDefault(g => g.Name.Equals(path));

            var group = Groups.FirstOrDefault(g => g.Name.Equals(path.Substring(0, index)));
            return group?.GetGroupFromPath(path.Substring(index + 1));
        }

        /// <summary>
        /// Picks the lowest free four-digit id across the whole tree: "0001", "0002", and so on.
        /// </summary>
        public string GetNewMaterialId()
        {
            var uniqueIds = Root.UniqueIds;
            var id = 1;

            string materialId;
            do
                materialId = $"{id++:D4}";
            while (uniqueIds.Contains(materialId));

            return materialId;
        }

        #endregion

        #region Groups

        /// <summary>
        /// Adds a subgroup. Without a name it is called "New group N", N being the first number no
        /// sibling uses.
        /// </summary>
        public MaterialGroup AddGroup(string name = null)
        {
            if (name == null)
            {
                var index = 1;
                do
                    name = $"{Properties.Resources.NewGroup} {index++}";
                while (Groups.Any(g => g.Name == name));
            }

            var group = new MaterialGroup(name, this, false);
            Groups.Add(group);
            return group;
        }

        /// <summary>
        /// Takes a group (and its subtree) in as a subgroup.
        /// </summary>
        public void ImportGroup(MaterialGroup group)
        {
            group._parent?.Groups.Remove(group);
            group._parent = this;
            Groups.Add(group);
        }

        public void RemoveFromParent()
        {
            if (_parent == null)
                throw new InvalidOperationException("Can't remove the root group.");

            _parent.Groups.Remove(this);
            _parent = null;
        }

        /// <summary>
        /// Moves this group, with its subtree, to the end of the root's groups.
        /// </summary>
        public void MoveToRoot()
        {
            var root = Root;
            if (_parent == null || ReferenceEquals(_parent, root))
                return;

            _parent.Groups.Remove(this);
            _parent = root;
            root.Groups.Add(this);
        }

        /// <summary>
        /// Moves a subgroup one place up or down among its siblings; nothing happens at either end.
        /// </summary>
        public void MoveGroup(MaterialGroup group, MaterialGroupDirection direction)
        {
            var index = Groups.IndexOf(group);
            if (index == -1)
                return;

            int newIndex;
            switch (direction)
            {
                case MaterialGroupDirection.Up:
                    newIndex = index - 1;
                    break;
                case MaterialGroupDirection.Down:
                    newIndex = index + 1;
                    break;
                default:
                    throw new NotSupportedException("Material group direction not supported.");
            }

            if (newIndex < 0 || newIndex >= Groups.Count)
                return;

            Groups.RemoveAt(index);
            Groups.Insert(newIndex, group);
        }

        /// <summary>
        /// A copy of this subtree with cloned materials; the copy has no parent.
        /// </summary>
        public MaterialGroup DeepClone()
        {
            var clone = new MaterialGroup(_name, null, _hideGroup);
            foreach (var material in Materials)
                clone.Materials.Add(material.Clone());

            foreach (var group in Groups)
                clone.ImportGroup(group.DeepClone());

            return clone;
        }

        #endregion

        #region Materials

        public void AddMaterial(MaterialTemplate template)
        {
            Materials.Add(template);
        }

        /// <summary>
        /// Adds a default material under a new id and returns it.
        /// </summary>
        public MaterialTemplate AddMaterial()
        {
            var template = Library.GetDefaultMaterialTemplate()
                .WithMaterialId(GetNewMaterialId())
                .WithName(Properties.Resources.NewMaterial);
            Materials.Add(template);
            return template;
        }

        public bool RemoveMaterial(MaterialTemplate template)
        {
            return Materials.Remove(template);
        }

        /// <summary>
        /// Puts the new material in the old one's place; when the old one is not in this group the
        /// new one is added at the end. Returns true when it was replaced in place.
        /// </summary>
        public bool ReplaceMaterial(MaterialTemplate oldTemplate, MaterialTemplate newTemplate)
        {
            var index = Materials.IndexOf(oldTemplate);
            if (index == -1)
            {
                Materials.Add(newTemplate);
                return false;
            }

            Materials[index] = newTemplate;
            return true;
        }

        #endregion
    }
}
