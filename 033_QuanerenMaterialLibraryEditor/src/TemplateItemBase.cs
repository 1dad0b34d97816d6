/*
 * Backs one material template entry in the library editor. The template's values are copied into
 * observable backing fields, edited through the bound properties, and rebuilt into a new
 * RollTemplate, either to detect unsaved edits or to write them back to Template. The item also
 * turns a decoded texture-strip image into tiling brush settings. It also builds a left-to-right
 * opacity mask from the current theme's background colour. The constructor subscribes to a static
 * theme-change event, so Cleanup must be called for each item to release that subscription.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Themes;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.MaterialLibrary.Editor
{
    public abstract class TemplateItemBase : ObservableObject, ITemplateItem
    {
        #region Constants
        /// <summary>
        /// Lower bound for both tool speeds, applied by the setters and when loading a template.
        /// For example, a stored speed of 0 becomes 0.1, so the speeds later wrapped in
        /// PositiveDouble stay above zero.
        /// </summary>
        private const double MinimumToolSpeed = 0.1;
        #endregion // Constants

        #region Constructors
        /// <summary>
        /// Stores the context and flags, then subscribes to the static theme event. That event
        /// keeps a reference to this item until Cleanup removes the handler.
        /// </summary>
        protected TemplateItemBase(LibraryWindowContext context, TemplateItemFlags flags)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Flags   = flags;
            UniformThemeManager.CurrentThemeChanged += UniformThemeManager_CurrentThemeChanged;
        }

        /// <summary>
        /// Flags are already set by the chained constructor at this point. A hidden material loses
        /// AllowChangingId even when the caller passed it, and only then are the fields loaded from
        /// the template.
        /// </summary>
        protected TemplateItemBase(LibraryWindowContext context, MaterialTemplate template, TemplateItemFlags flags = TemplateItemFlags.AllowChangingId)
            : this(context, flags)
        {
            Template = template ?? throw new ArgumentNullException(nameof(template));

            if(Template.IsHideMaterial)
            {
                if(Flags.HasFlag(TemplateItemFlags.AllowChangingId))
                {
                    Flags &= ~TemplateItemFlags.AllowChangingId;
                }
            }

            SetPropertiesFromTemplate();
        }
        #endregion // Constructors

        /// <summary>
        /// Reverses the constructor's theme subscription and lets the pattern view-model release
        /// its own resources before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            UniformThemeManager.CurrentThemeChanged -= UniformThemeManager_CurrentThemeChanged;
            Pattern?.Cleanup();
            base.Cleanup();
        }

        #region Properties
        public LibraryWindowContext            Context            { get; }
                                                       
        /// <summary>
        /// Holds the last loaded or saved template. Edits live in the backing fields until
        /// UpdateTemplateFromProperties replaces it.
        /// </summary>
        public MaterialTemplate                Template           { get; set; }
        public TemplateItemFlags               Flags              { get; protected set; }
        public ImageSource                     TextureImage       { get; set; }

        public string                          TextureImageTimestamp { get; set; }

        public BitmapImage TextureStripImage
        {
            get => _textureStripImage;
            set
            {
                Set(() => TextureStripImage, ref _textureStripImage, value);
                RaisePropertyChanged(() => HasTextureStripImage);
            }
        }

        public bool HasTextureStripImage => _textureStripImage != null;

        public int TextureStripImageWidth      { get; protected set; }
        public int TextureStripImageHeight     { get; protected set; }

        /// <summary>
        /// Compares the global strip size with the loaded image's pixel size. For example, settings
        /// of 512x64 with a 256x64 image give true. With no image, both sizes are 0, so any
        /// positive setting makes this true.
        /// </summary>
        public bool IsTiling
        {
            get
            {
                return Quaneren.Core.Nesting.MaterialLibrary.TextureStripSettings.Width > TextureStripImageWidth || Quaneren.Core.Nesting.MaterialLibrary.TextureStripSettings.Height > TextureStripImageHeight;
            }
        }

        /// <summary>
        /// When tiling, the image is repeated with every other tile mirrored horizontally;
        /// otherwise a single copy is used.
        /// </summary>
        public TileMode TileMode
        {
            get
            {
                if(!IsTiling)
                {
                    return TileMode.None;
                }

                return TileMode.FlipX;
            }
        }

        /// <summary>
        /// Tiling uses a viewport of the image's own pixel size in absolute units. Otherwise one
        /// unit rectangle stretches the image over the whole bounding box, which matches
        /// ViewportUnits below.
        /// </summary>
        public Rect Viewport
        {
            get
            {
                if(!IsTiling)
                {
                    return new Rect(0.0, 0.0, 1.0, 1.0);
                }

                return new Rect(0.0, 0.0, TextureStripImageWidth, TextureStripImageHeight);
            }
        }

        public BrushMappingMode ViewportUnits
        {
            get
            {
                if(!IsTiling)
                {
                    return BrushMappingMode.RelativeToBoundingBox;
                }

                return BrushMappingMode.Absolute;
            }
        }

        /// <summary>
        /// Built lazily on first read and cached. The theme handler resets the cache to null, so
        /// the next read rebuilds the mask with the new theme colour.
        /// </summary>
        public Brush TextureStripOpacityMask => _textureStripOpacityMask ?? (_textureStripOpacityMask = GetOpacityMask());

        public  event EventHandler IsSelectedChanged;

        /// <summary>
        /// IsSelectedChanged is raised only on a real change, after the property notification.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if(value == _isSelected)
                {
                    return;
                }

                Set(() => IsSelected, ref _isSelected, value);
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Updates the same field and raises the property notification, but not IsSelectedChanged.
        /// This lets callers sync selection without triggering selection handlers.
        /// </summary>
        public void ChangeSelectionState(bool state)
        {
            if(_isSelected == state)
            {
                return;
            }

            Set(() => IsSelected, ref _isSelected, state);
        }

        public bool IsCutting
        {
            get => _isCutting;
            set => Set(() => IsCutting, ref _isCutting, value);
        }

        // Properties exposed to UI
        public string MaterialName
        {
            get => _materialName;
            set => Set(() => MaterialName, ref _materialName, value);
        }

        public string MaterialId
        {
            get => _materialId;
            set => Set(() => MaterialId, ref _materialId, value);
        }

        public HSLColor Color
        {
            get => _color;
            set => Set(() => Color, ref _color, value);
        }

        public double Cost
        {
            get => _cost;
            set => Set(() => Cost, ref _cost, value);
        }

        public MaterialUnit Unit
        {
            get => _unit;
            set => Set(() => Unit, ref _unit, value);
        }

        public double CopySpacing
        {
            get => _copySpacing;
            set => Set(() => CopySpacing, ref _copySpacing, value);
        }

        public double EdgeSpacing
        {
            get => _edgeSpacing;
            set => Set(() => EdgeSpacing, ref _edgeSpacing, value);
        }

        public double MaxCutSpeed
        {
            get => _maxCutSpeed;
            // Clamped on write, so a value of 0.05 is stored and reported as 0.1.
            set => Set(() => MaxCutSpeed, ref _maxCutSpeed, Math.Max(MinimumToolSpeed, value));
        }

        public double MaxPlotSpeed
        {
            get => _maxPlotSpeed;
            set => Set(() => MaxPlotSpeed, ref _maxPlotSpeed, Math.Max(MinimumToolSpeed, value));
        }

        public bool EnablePowerSettings
        {
            get => _enablePowerSettings;
            set => Set(() => EnablePowerSettings, ref _enablePowerSettings, value);
        }

        public int MinimumPower
        {
            get => _minimumPower;
            set => Set(() => MinimumPower, ref _minimumPower, value);
        }

        public int MaximumPower
        {
            get => _maximumPower;
            set => Set(() => MaximumPower, ref _maximumPower, value);
        }

        public PatternBase Pattern { get; protected set; }
        #endregion // Properties

        #region ITemplateItem Members
        /// <summary>
        /// Defaults for ITemplateItem; derived items override them to supply drag data, a display
        /// name and a brush.
        /// </summary>
        public virtual object DropData => null;
        public virtual string Name => "";
        public virtual Brush Brush => Brushes.Transparent;

        /// <summary>
        /// Clearing the cached mask through Set also raises a notification, so bindings re-read the
        /// property and get a mask rebuilt by GetOpacityMask.
        /// </summary>
        private void UniformThemeManager_CurrentThemeChanged(object sender, EventArgs e)
        {
            Set(() => TextureStripOpacityMask, ref _textureStripOpacityMask, null);
        }

        public static readonly object MaterialItemValidationKey = new object();
        #endregion // ITemplateItem Members

        #region Methods
        #region Serialization
        /// <summary>
        /// Writes the backing fields directly, so no per-property notifications fire; a single
        /// RaisePropertyChanged call follows at the end. Speeds get the same floor as their
        /// setters.
        /// </summary>
        private void SetPropertiesFromTemplate(MaterialTemplate template)
        {
            _materialName       = template.FriendlyName;
            _materialId         = template.MaterialId;
            _color              = template.Color;
            _cost               = template.Cost;
            _unit               = template.Unit;
            _copySpacing        = template.CopySpacing;
            _edgeSpacing        = template.EdgeSpacing;
            _maxCutSpeed        = Math.Max(MinimumToolSpeed, template.MaxCutSpeed);
            _maxPlotSpeed       = Math.Max(MinimumToolSpeed, template.MaxPlotSpeed);
            _enablePowerSettings= template.PowerSettings.EnablePowerSettings;
            _minimumPower       = template.PowerSettings.MinimumPower;
            _maximumPower       = template.PowerSettings.MaximumPower;

            // Only roll templates carry a pattern; any other template kind leaves Pattern null.
            Pattern = template is RollTemplate rollTemplate ? PatternBase.MakeContext(this, rollTemplate.Pattern) : null;
            RaisePropertyChanged();
        }

        public void SetPropertiesFromTemplate()
        {
            SetPropertiesFromTemplate(Template);
        }

        /// <summary>
        /// Rebuilds a complete RollTemplate from the current field values. Spacings are wrapped in
        /// NonnegativeDouble and speeds in PositiveDouble. IsHideMaterial is taken from the stored
        /// Template, since no editable field holds it.
        /// </summary>
        private RollTemplate GetTemplateFromProperties()
        {
            var result = new RollTemplate(MaterialId,
                                          new NonnegativeDouble(_copySpacing),
                                          new NonnegativeDouble(_edgeSpacing),
                                          new PositiveDouble(_maxCutSpeed),
                                          new PositiveDouble(_maxPlotSpeed),
                                          Pattern.BuildMaterialPattern(),
                                          _materialName,
                                          _color,
                                          _cost,
                                          _unit,
                                          new PowerLevelSettings(_enablePowerSettings, _minimumPower, _maximumPower),
                                          Template.IsHideMaterial);

            return result;
        }

        /// <summary>
        /// Works by building a fresh template and comparing it with the stored one through Equals.
        /// The result therefore depends on how RollTemplate defines equality.
        /// </summary>
        public bool HasChanges()
        {
            return !GetTemplateFromProperties().Equals(Template);
        }

        // Save the current properties back to the Template
        public void UpdateTemplateFromProperties()
        {
            // After this, HasChanges compares against the new template and returns false until the
            // next edit.
            Template = GetTemplateFromProperties();
            RaisePropertyChanged();
        }

        /// <summary>
        /// DropData and Brush are computed by derived items, so they are refreshed here by name
        /// rather than through a setter.
        /// </summary>
        public void RaiseDropDataProperty()
        {
            RaisePropertyChanged(() => DropData);
            RaisePropertyChanged(() => Brush);
        }
        #endregion // Serialization

        /// <summary>
        /// Maps a material pattern type to a new pattern view-model holding fixed default values.
        /// Any other type returns null, which UpdatePattern stores as is.
        /// </summary>
        private PatternBase GetPattern(Type type)
        {
            if(type == typeof(SolidMaterialPattern))
            {
                return new Solid(this, new SolidMaterialPattern(60.0));
            }

            if(type == typeof(SingleStripeMaterialPattern))
            {
                return new SingleStripes(this, new SingleStripeMaterialPattern(60.0, 0.5, 10));
            }

            if(type == typeof(AlternatingStripeMaterialPattern))
            {
                return new AlternatingStripes(this, new AlternatingStripeMaterialPattern(60.0, 0.5, 10, 1.0, 1.0, default(StripeOffsetPreference)));
            }

            if(type == typeof(VerticalStripeMaterialPattern))
            {
                return new VerticalStripes(this, new VerticalStripeMaterialPattern(60.0, 0.0, 10.0));
            }

            if(type == typeof(PlaidMaterialPattern))
            {
                return new Plaids(this, new PlaidMaterialPattern(60.0, 0.0, 10.0, 0.0, 10.0));
            }

            return null;
        }

        public void UpdatePattern(Type type)
        {
            Pattern = GetPattern(type);
        }

        /// <summary>
        /// The base item cannot be removed, so RemoveCommand stays disabled unless a derived item
        /// overrides both methods.
        /// </summary>
        protected virtual void Remove()
        {
        }

        protected virtual bool CanRemove()
        {
            return false;
        }

        /// <summary>
        /// Created once on first access and reused afterwards.
        /// </summary>
        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove, CanRemove));

        /// <summary>
        /// Uses the theme's border background if it is a SolidColorBrush, and plain white
        /// otherwise.
        /// </summary>
        protected Brush GetOpacityMask()
        {
            if(!(Application.Current.TryFindResource(AssetResourceKeys.UniformBorderStyleBackground) is SolidColorBrush solidColorBrush))
            {
                return Brushes.White;
            }

            // Get a color with the same R/G/B value but with the alpha modified
            var GetColorAt = new Func<byte, System.Windows.Media.Color>(alpha => System.Windows.Media.Color.FromArgb(alpha, solidColorBrush.Color.R, solidColorBrush.Color.G, solidColorBrush.Color.B));

            // Alpha ramps from 0 at the left edge, to 63 at 30 percent, to 200 at 60 percent. The
            // right edge takes the brush colour with its own alpha.
            var gradientStops = new GradientStopCollection
            {
                new GradientStop(GetColorAt(   0), 0.0),
                new GradientStop(GetColorAt(  63), 0.3),
                new GradientStop(GetColorAt( 200), 0.6),
                new GradientStop(solidColorBrush.Color, 1.0),
            };

            return new LinearGradientBrush
            {
                StartPoint     = new Point(0.0, 0.0),
                EndPoint       = new Point(1.0, 0.0),
                GradientStops  = gradientStops
            };
        }

        /// <summary>
        /// Null or empty bytes clear the image and size. A decode that yields no image clears them
        /// the same way. The TextureStripImage setter also notifies HasTextureStripImage. Width and
        /// height raise nothing themselves and rely on the final RaisePropertyChanged call.
        /// </summary>
        public void UpdateTextureStripImage(byte[] imageBytes)
        {
            // Clear the bitmap
            if(imageBytes == null || imageBytes.Length == 0)
            {
                TextureStripImage       = null;
                TextureStripImageWidth  = 0;
                TextureStripImageHeight = 0;
            }
            else
            {
                using(var stream = new MemoryStream(imageBytes))
                {
                    var loadResult = stream.LoadAsImage();

                    if(loadResult.Image == null)
                    {
                        TextureStripImage       = null;
                        TextureStripImageWidth  = 0;
                        TextureStripImageHeight = 0;
                    }
                    else
                    {
                        TextureStripImage       = loadResult.Image;
                        TextureStripImageWidth  = TextureStripImage.PixelWidth;
                        TextureStripImageHeight = TextureStripImage.PixelHeight;
                    }
                }
            }

            RaisePropertyChanged();
        }
        #endregion // Methods

        #region Data
        private BitmapImage    _textureStripImage;
        private Brush          _textureStripOpacityMask;
        private bool           _isSelected;
        private bool           _isCutting;
        private RelayCommand   _removeCommand;
        #endregion // Data

        /// <summary>
        /// Protected so derived items can read or assign values without raising notifications, as
        /// SetPropertiesFromTemplate does.
        /// </summary>
        protected string       _materialName;
        protected string       _materialId;
        protected HSLColor     _color;
        protected double       _cost;
        protected MaterialUnit _unit;
        protected double       _copySpacing;
        protected double       _edgeSpacing;
        protected double       _maxCutSpeed;
        protected double       _maxPlotSpeed;
        protected bool         _enablePowerSettings;
        protected int          _minimumPower;
        protected int          _maximumPower;
    }
}
