/*
 * Editable view model for one rectangular flaw. It holds a centre, width, length and rotation
 * taken from a source flaw or set to defaults. MakeFlaw turns the current values back into a core
 * RectangularFlaw. Removal is passed on to the parent collection.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using GalaSoft.MvvmLight.CommandWpf;
using System;

namespace Quaneren.Presentation.Nesting.Flaws
{
    public class RectangularMaterialFlaw : MaterialFlaw
    {
        private readonly IMaterialFlawParent _parent;

        private double _centerX;
        private double _centerY;
        private double _length;
        private double _width;
        private double _rotation;

        /// <summary>
        /// With a null source, both Flaw and the base Source stay null, and the defaults are used
        /// instead.
        /// </summary>
        public RectangularMaterialFlaw(IMaterialFlawParent parent, RectangularFlaw flaw)
          : base(flaw)
        {
            _parent = parent;

            if (flaw == null)
            {
                InitializeDefaults();
                return;
            }

            Flaw = flaw;

            _centerX    = flaw.Center.X;
            _centerY    = flaw.Center.Y;
            // Width and length are raised to at least 0.02, both here and in their setters. For
            // example, a loaded width of 0.005 becomes 0.02.
            _width      = Math.Max(0.02, (double)flaw.Width);
            _length     = Math.Max(0.02, (double)flaw.Length);
            _rotation   = flaw.Rotation;
        }

        /// <summary>
        /// Defaults give a 1×1 unrotated flaw centred at (1, 1).
        /// </summary>
        private void InitializeDefaults()
        {
            _centerX    = 1.0;
            _centerY    = 1.0;
            _width      = 1.0;
            _length     = 1.0;
            _rotation   = 0.0;
        }

        public override Flaw MakeFlaw()
        {
            // Uses the current edited values, not the source flaw. Width and length are never
            // below 0.02, so they are positive when passed to PositiveDouble.
            return new RectangularFlaw(new Point2d(_centerX, _centerY), new PositiveDouble(_width), new PositiveDouble(_length), _rotation);
        }

        public RectangularFlaw Flaw { get; }

        public double CenterX
        {
            get { return _centerX; }
            set { Set(() => CenterX, ref _centerX, value); }
        }

        public double CenterY
        {
            get { return _centerY; }
            set { Set(() => CenterY, ref _centerY, value); }
        }

        public double Length
        {
            get { return _length; }
            // Set stores the clamped value and raises a change notification for the property.
            // Setting -5 stores 0.02.
            set { Set(() => Length, ref _length, Math.Max(0.02, value)); }
        }

        public double Width
        {
            get { return _width; }
            set { Set(() => Width, ref _width, Math.Max(0.02, value)); }
        }

        public double Rotation
        {
            get { return _rotation; }
            // Rotation has no range limit.
            set { Set(() => Rotation, ref _rotation, value); }
        }

        public RelayCommand RemoveCommand =>
            _removeCommand ?? (_removeCommand = new RelayCommand(Remove));

        private RelayCommand _removeCommand;

        private void Remove()
        {
            // The parent takes the item out of its list. This item does nothing more.
            _parent.RemoveFlaw(this);
        }
    }
}
