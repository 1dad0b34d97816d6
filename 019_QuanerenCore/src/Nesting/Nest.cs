using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Copy = Quaneren.Core.Nesting.Pattern.Copy;

namespace Quaneren.Core.Nesting
{
    /// <summary>
    /// One layout of copies on a material instance. The copies and the other values never change
    /// after construction (With returns a new nest under the same PersistentId); only the material
    /// can be swapped in place.
    /// </summary>
    [DataContract(Name = "Nest", Namespace = "http://quaneren.com/xml/nesting", IsReference = true)]
    [ObfuscationAttribute(Exclude = true)]
    public class Nest : IRectangularBoundsProvider
    {
        /// <summary>
        /// The bite size a nest gets when none is given and no Defaults are set.
        /// </summary>
        public static readonly PositiveDouble DefaultTargetBiteSize = new PositiveDouble(20.0);

        /// <summary>
        /// The host's nest settings. A nest made or loaded without a target bite size takes theirs,
        /// or DefaultTargetBiteSize when none are set.
        /// </summary>
        public static INestDefaults Defaults { get; set; }

        private static PositiveDouble TargetBiteSizeDefault
            => Defaults != null && Defaults.DefaultTargetBiteSize > 0 ? new PositiveDouble(Defaults.DefaultTargetBiteSize) : DefaultTargetBiteSize;

        [DataMember(Name = "Material", Order = 10)]
        private MaterialInstance _material;

        [DataMember(Name = "Copies", Order = 20)]
        private List<Copy> _copies;

        [DataMember(Name = "Name", Order = 30)]
        private string _name;

        [DataMember(Name = "PersistentId", Order = 40)]
        private Guid _persistentId;

        [DataMember(Name = "TargetBiteSize", Order = 50)]
        private PositiveDouble _targetBiteSize;

        [DataMember(Name = "Ply", Order = 60)]
        private int _ply;

        [DataMember(Name = "HidePerimeter", Order = 70)]
        private Poly2d _hidePerimeter;

        [DataMember(Name = "QualityZones", Order = 80)]
        private List<QualityZone> _qualityZones;

        [DataMember(Name = "Paints", Order = 90)]
        private List<PaintStroke> _paints;

        [DataMember(Name = "RemoveAfterPlotting", Order = 100)]
        private bool _removeAfterPlotting;

        /// <summary>
        /// Set when loading gave the nest a new PersistentId, because the stored one was missing.
        /// </summary>
        public bool PersistentIdCreated;

        public Nest(
            MaterialInstance material,
            IEnumerable<Copy> copies = null,
            string name = null,
            PositiveDouble? biteSize = null,
            int ply = 1,
            Poly2d hidePerimeter = null,
            IEnumerable<QualityZone> qualityZones = null,
            IEnumerable<PaintStroke> paints = null)
            : this(Guid.NewGuid(), material, copies, name, biteSize ?? TargetBiteSizeDefault, ply, hidePerimeter, qualityZones, paints, false)
        {
        }

        public Nest(MaterialInstance material, IEnumerable<Copy> copies, string name, int ply)
            : this(material, copies, name, null, ply)
        {
        }

        private Nest(
            Guid persistentId,
            MaterialInstance material,
            IEnumerable<Copy> copies,
            string name,
            PositiveDouble targetBiteSize,
            int ply,
            Poly2d hidePerimeter,
            IEnumerable<QualityZone> qualityZones,
            IEnumerable<PaintStroke> paints,
            bool removeAfterPlotting)
        {
            if (material == null)
            {
                System.Diagnostics.Debugger.Break();
                throw new ArgumentNullException(nameof(material));
            }

            _persistentId = persistentId;
            _material = material;
            _copies = copies != null ? copies.ToList() : new List<Copy>();
            _name = name ?? string.Empty;
            _targetBiteSize = targetBiteSize;
            _ply = Math.Max(1, ply);
            _hidePerimeter = hidePerimeter;
            _qualityZones = qualityZones != null ? qualityZones.ToList() : new List<QualityZone>();
            _paints = paints != null ? paints.ToList() : new List<PaintStroke>();
            _removeAfterPlotting = removeAfterPlotting;
        }

        #region Properties

        /// <summary>
        /// The material is the one value that can be swapped in place, for a changed template.
        /// </summary>
        public MaterialInstance Material
        {
            get => _material;
            set => _material = value ?? throw new ArgumentNullException(nameof(value));
        }

        public ReadOnlyCollection<Copy> Copies => _copies.AsReadOnly();

        public string Name => _name;

        public Guid PersistentId => _persistentId;

        public PositiveDouble TargetBiteSize => _targetBiteSize;

        /// <summary>
        /// How many layers of material are cut with this layout at once.
        /// </summary>
        public int Ply => _ply;

        /// <summary>
        /// The outline of a hide (irregular material) when the nest is on one, else null.
        /// </summary>
        public Poly2d HidePerimeter => _hidePerimeter;

        public ReadOnlyCollection<QualityZone> QualityZones => _qualityZones.AsReadOnly();

        public ReadOnlyCollection<PaintStroke> Paints => _paints.AsReadOnly();

        /// <summary>
        /// A nest made for one run (such as recuts) that is removed once plotted.
        /// </summary>
        public bool RemoveAfterPlotting
        {
            get => _removeAfterPlotting;
            set => _removeAfterPlotting = value;
        }

        /// <summary>
        /// The material's extent along X.
        /// </summary>
        public double Length => _material.GetBounds().Width;

        /// <summary>
        /// The material's extent along Y.
        /// </summary>
        public double Width => _material.GetBounds().Height;

        #endregion

        #region Methods

        /// <summary>
        /// Null arguments keep the current values. The new nest keeps the PersistentId.
        /// </summary>
        public Nest With(
            MaterialInstance materialInstance = null,
            IEnumerable<Copy> copies = null,
            string name = null,
            int? ply = null,
            PositiveDouble? targetBiteSize = null,
            Poly2d hidePerimeter = null,
            IEnumerable<QualityZone> qualityZones = null,
            IEnumerable<PaintStroke> paints = null)
        {
            return new Nest(
                _persistentId,
                materialInstance ?? _material,
                copies ?? _copies,
                name ?? _name,
                targetBiteSize ?? _targetBiteSize,
                ply ?? _ply,
                hidePerimeter ?? _hidePerimeter,
                qualityZones ?? _qualityZones,
                paints ?? _paints,
                _removeAfterPlotting);
        }

        /// <summary>
        /// The material's bounds.
        /// </summary>
        public RectangularBounds GetBounds()
        {
            return _material.GetBounds();
        }

        /// <summary>
        /// How far along X the copies reach, measured from the material's start; 0 without copies.
        /// </summary>
        public double GetNestedLength()
        {
            if (_copies.Count == 0)
                return 0;
            return new RectangularBounds(_copies).Max.X - _material.GetBounds().Min.X;
        }

        /// <summary>
        /// How far along Y the copies reach, measured from the material's edge; 0 without copies.
        /// </summary>
        public double GetNestedWidth()
        {
            if (_copies.Count == 0)
                return 0;
            return new RectangularBounds(_copies).Max.Y - _material.GetBounds().Min.Y;
        }

        /// <summary>
        /// The area inside the hide perimeter; 0 without one.
        /// </summary>
        public double GetHideArea()
        {
            return _hidePerimeter == null ? 0 : Math.Abs(_hidePerimeter.GetArea());
        }

        /// <summary>
        /// The share of the used material covered by copies: the copies' area over the hide area, or
        /// over the nested length times the material width. 0 when nothing is used.
        /// </summary>
        public double GetEfficiency()
        {
            double usedArea = _hidePerimeter != null ? GetHideArea() : GetNestedLength() * Width;
            if (usedArea <= 0)
                return 0;
            return _copies.Sum(c => c.GetArea()) / usedArea;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Constructors do not run on load, so missing members get their defaults here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_copies == null)
                _copies = new List<Copy>();
            if (_qualityZones == null)
                _qualityZones = new List<QualityZone>();
            if (_paints == null)
                _paints = new List<PaintStroke>();
            if (_name == null)
                _name = string.Empty;
            if (_ply < 1)
                _ply = 1;
            if ((double)_targetBiteSize <= 0)
                _targetBiteSize = TargetBiteSizeDefault;

            if (_persistentId == Guid.Empty)
            {
                _persistentId = Guid.NewGuid();
                PersistentIdCreated = true;
            }
        }

        #endregion
    }
}
