using System;
using System.Collections.Generic;
using Quaneren.Psxml;
using Quaneren.Core;

namespace Quaneren.UI
{
    /// <summary>
    /// This class is just used to hold and load/save materials.
    /// </summary>
    public class MaterialLibrary
    {
        /// <summary>
        /// Shared static state, loaded on first use and replaced by LoadMaterials or SetLibrary; no
        /// locking is done.
        /// </summary>
        private static List<MaterialCollection> _materials;
        private static MaterialCollection _defaults;

        // no public c-tors.
        private MaterialLibrary() { }


        /// <summary>
        /// Enumerate over materials.
        /// </summary>
        public static IEnumerable<MaterialCollection> Materials
        {
            get {
                // Lazy loading.
                if (_materials == null)
                    LoadMaterials();

                return _materials;
            }
        }

        /// <summary>
        /// Materials that should be in every project.
        /// </summary>
        public static ICollection<Material> Defaults
        {
            get 
            {
                // Lazy loading.
                if (_defaults == null)
                    LoadMaterials();

                return _defaults; 
            }
        }

        /// <summary>
        /// Create copies of default materials.
        /// </summary>
        public static IEnumerable<Material> GetNewDefaultMaterials()
        {
            foreach (Material material in Defaults)
                yield return new Material(material);
        }


        /// <summary>
        /// Reread from the disk.
        /// </summary>
        public static void ReloadLibrary()
        {
            LoadMaterials();
        }


        /// <summary>
        /// Set the loaded materials as the current library.
        /// </summary>
        public static void SetLibrary(List<MaterialCollection> materials, ICollection<Material> defaults)
        {
            // Save the default materials.
            if (_defaults == null)
                _defaults = new MaterialCollection();

            // The existing collection is refilled rather than replaced, so callers holding the
            // Defaults reference see the new contents.
            if (defaults != null)
                defaults = new List<Material>(defaults);
            _defaults.Clear();
            if (defaults != null)
                _defaults.AddRange(defaults);

            // Save the materials.
            if (_materials == null)
                _materials = new List<MaterialCollection>();
            else
                _materials.Clear();

            // Throws if materials is null, after defaults have already been replaced.
            _materials.AddRange(materials);

            // The library is written to disk straight away; XML or IO failures reach the caller,
            // so a library that could not be saved is not taken for saved.
            PsxmlDom dom = new PsxmlDom();
            dom.BuildDomMaterials(_materials, _defaults);
            dom.WriteXml(MaterialFilePath);
        }

        // Path to our materials file: <CommonApplicationData>\PatternSmith 8\materials.xml
        public static string MaterialFilePath
        {
            // Creates the folder as a side effect so the path can be written to directly.
            get {
                string file = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                file = System.IO.Path.Combine(file, "PatternSmith 8");
                if (!System.IO.Directory.Exists(file))
                    System.IO.Directory.CreateDirectory(file);
                return System.IO.Path.Combine(file, "materials.xml");
            }
        }

        private static void LoadMaterials()
        {
            // Fresh empty collections mean a missing or unreadable file leaves an empty library
            // instead of null, which also stops lazy loading from retrying.
            _materials = new List<MaterialCollection>();
            _defaults = new MaterialCollection();

            //
            // Now check for the existence of the materials file: the user could have deleted it,
            // otherwise installation placed it here.
            // 
            string file = MaterialFilePath;
            if (!System.IO.File.Exists(file))
                return;

            //
            // Load the materials file.
            //
            PsxmlDom dom = new PsxmlDom();
            try
            {
                dom.ReadXml(MaterialFilePath);
                // A partial failure here can leave collections holding whatever was built before
                // the exception.
                dom.BuildMaterialProject(_materials, _defaults);
            }
            catch (System.Xml.XmlException) { }
            catch (System.IO.IOException) { }
        }

    }


}
