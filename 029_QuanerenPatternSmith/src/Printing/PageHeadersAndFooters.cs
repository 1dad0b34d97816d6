using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Resources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// Header of the patterns page: the project's file name.
    /// </summary>
    public class PatternsPageHeader
    {
        public PatternsPageHeader(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public string Title => Resources.Patterns;
    }

    /// <summary>
    /// Footer of the patterns page: page number of page count.
    /// </summary>
    public class PatternsPageFooter
    {
        public PatternsPageFooter(int pageNumber, int pageCount)
        {
            PageNumber = pageNumber;
            PageCount = pageCount;
        }

        public int PageNumber { get; }

        public int PageCount { get; }
    }

    /// <summary>
    /// Header of a nest page: the project's file name, the nest's number within its material,
    /// its name and its material.
    /// </summary>
    public class NestPageHeader
    {
        public NestPageHeader(string fileName, Nest nest, int number)
        {
            FileName = fileName;
            Nest = nest;
            Number = number;
        }

        public string FileName { get; }

        public Nest Nest { get; }

        public int Number { get; }

        public string Title => string.IsNullOrEmpty(Nest.Name) ? $"{Resources.Nest} {Number}" : $"{Resources.Nest} {Number}: {Nest.Name}";

        public string MaterialName => Nest.Material.Template.FriendlyName;
    }

    /// <summary>
    /// Footer of a nest page: the nest's material, sizes, copy count and efficiency, and page
    /// number of page count.
    /// </summary>
    public class NestPageFooter
    {
        public NestPageFooter(MaterialLibraryServerApi materialLibraryServerApi, Nest nest, int pageNumber, int pageCount)
        {
            MaterialLibraryServerApi = materialLibraryServerApi;
            Nest = nest;
            PageNumber = pageNumber;
            PageCount = pageCount;
        }

        public MaterialLibraryServerApi MaterialLibraryServerApi { get; }

        public Nest Nest { get; }

        public int PageNumber { get; }

        public int PageCount { get; }

        public string MaterialName => Nest.Material.Template.FriendlyName;

        public string MaterialId => Nest.Material.Template.MaterialId;

        public double Length => Nest.Length;

        public double Width => Nest.Width;

        public double NestedLength => Nest.GetNestedLength();

        public double NestedWidth => Nest.GetNestedWidth();

        public int CopyCount => Nest.Copies.Count;

        public int Ply => Nest.Ply;

        public double Efficiency => Nest.GetEfficiency();
    }
}
