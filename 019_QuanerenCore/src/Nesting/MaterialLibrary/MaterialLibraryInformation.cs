/*
 * Holds summary values for a material library: four counts and a flag that says whether removal is
 * allowed. Each value has a static default, a private backing field and a static AtomicElement
 * descriptor. The descriptor ties the field to an XML key, a reader and a builder under version 1.
 * The public properties read the fields directly and write them through the inherited Set.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryInformation : ObservableObject
    {
        /// <summary>
        /// Zero serves both as the field's starting value and as the default given to the
        /// descriptor, so a fresh instance and its descriptor agree.
        /// </summary>
        public static readonly int GroupCountDefault = 0;
        /// <summary>
        /// The descriptor's string names the backing field declared below. Its one version entry,
        /// numbered 1, pairs the V0001 XML key with an integer reader and an as-is builder.
        /// </summary>
        public static readonly AtomicElement<int> GroupCountElement = new AtomicElement<int>("_groupCount", GroupCountDefault,
            new AtomicVersion<int>(
                1,
                MaterialLibraryInformationXml.Constants.V0001.GroupCount,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));
        private int _groupCount = GroupCountDefault;

        public static readonly int MaterialCountDefault = 0;
        public static readonly AtomicElement<int> MaterialCountElement = new AtomicElement<int>("_materialCount", MaterialCountDefault,
            new AtomicVersion<int>(
                1,
                MaterialLibraryInformationXml.Constants.V0001.MaterialCount,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));
        private int _materialCount = MaterialCountDefault;

        public static readonly int TextureCountDefault = 0;
        public static readonly AtomicElement<int> TextureCountElement = new AtomicElement<int>("_textureCount", TextureCountDefault,
            new AtomicVersion<int>(
                1,
                MaterialLibraryInformationXml.Constants.V0001.TextureCount,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));
        private int _textureCount = TextureCountDefault;

        public static readonly int ThumbnailCountDefault = 0;
        public static readonly AtomicElement<int> ThumbnailCountElement = new AtomicElement<int>("_thumbnailCount", ThumbnailCountDefault,
            new AtomicVersion<int>(
                1,
                MaterialLibraryInformationXml.Constants.V0001.ThumbnailCount,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));
        private int _thumbnailCount = ThumbnailCountDefault;

        /// <summary>
        /// Unlike the counts, this flag defaults to true, so a parameterless instance allows
        /// removal.
        /// </summary>
        public static readonly bool IsRemovalAllowedDefault = true;
        public static readonly AtomicElement<bool> IsRemovalAllowedElement = new AtomicElement<bool>("_isRemovalAllowed", IsRemovalAllowedDefault,
            new AtomicVersion<bool>(
                1,
                MaterialLibraryInformationXml.Constants.V0001.IsRemovalAllowed,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));
        private bool _isRemovalAllowed = IsRemovalAllowedDefault;

        /// <summary>
        /// Leaves every field at its declared default: four zero counts, with removal allowed.
        /// </summary>
        public MaterialLibraryInformation()
        {
            // Nothing here
        }

        /// <summary>
        /// Stores the arguments without range checks, so negative counts are kept as given. It
        /// writes the fields directly, so Set is not called here.
        /// </summary>
        public MaterialLibraryInformation(int groupCount, int materialCount, int textureCount, int thumbnailCount, bool isRemovalAllowed)
        {
            _groupCount = groupCount;
            _materialCount = materialCount;
            _textureCount = textureCount;
            _thumbnailCount = thumbnailCount;
            _isRemovalAllowed = isRemovalAllowed;
        }

        public int GroupCount
        {
            get { return _groupCount; }
            // Passes the backing field by reference to the inherited Set, along with an expression
            // naming this property. The other four setters follow the same pattern.
            set { Set(() => GroupCount, ref _groupCount, value); }
        }

        public int MaterialCount
        {
            get { return _materialCount; }
            set { Set(() => MaterialCount, ref _materialCount, value); }
        }

        public int TextureCount
        {
            get { return _textureCount; }
            set { Set(() => TextureCount, ref _textureCount, value); }
        }

        public int ThumbnailCount
        {
            get { return _thumbnailCount; }
            set { Set(() => ThumbnailCount, ref _thumbnailCount, value); }
        }

        public bool IsRemovalAllowed
        {
            get { return _isRemovalAllowed; }
            set { Set(() => IsRemovalAllowed, ref _isRemovalAllowed, value); }
        }
    }
}
