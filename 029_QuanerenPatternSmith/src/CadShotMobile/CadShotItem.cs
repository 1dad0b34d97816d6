/*
 * A recent-item entry for one CadShot or image file, which cannot be imported or pinned and
 * records whether it has been loaded.
 */
using Quaneren.Presentation.Core.FileSystem;

namespace Quaneren.PatternSmith.CadShotMobile
{
    public class CadShotItem : RecentItem
    {
        /// <summary>
        /// The image flag selects the icon key passed to the base class.
        /// </summary>
        public CadShotItem(bool isImage, string name, string description) : base(isImage ? "ImageFile" : "CadShotFile", name, description, false)
        {
            this.IsImage = isImage;
        }

        public override bool CanImport => false;

        public override bool CanPin => false;

        public bool IsImage { get; }

        private bool _hasBeenLoaded;

        public bool HasBeenLoaded
        {
            get => _hasBeenLoaded;
            set => Set(() => HasBeenLoaded, ref _hasBeenLoaded, value);
        }
    }
}
