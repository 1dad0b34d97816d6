/*
 * Holds the four corner radii of a WPF CornerRadius as separately bindable numbers, so an editor
 * can change one corner at a time and read back a combined value. Each corner setter stores its
 * value and then raises a change for CornerRadius, so bindings to the combined value stay current.
 * Two cached commands write corners through those same setters: one copies the pending RadiusValue
 * into a chosen corner or all four, the other applies a value passed as its parameter.
 * GetNewResource hands out the current radii as a new CornerRadius.
 */
using System;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.ThemeEditor.Corners
{
    [Obfuscation(Exclude = true)]
    public class CornerRadiusResource : ObservableObject, IResourceValueProvider
    {
        /// <summary>
        /// Only the four corners are copied from the given value; RadiusValue starts at 0, so
        /// applying a corner before RadiusValue is set writes 0.
        /// </summary>
        public CornerRadiusResource(CornerRadius resource)
        {
            _topLeft = resource.TopLeft;
            _topRight = resource.TopRight;
            _bottomRight = resource.BottomRight;
            _bottomLeft = resource.BottomLeft;
        }

        /// <summary>
        /// All four corner setters follow the same pattern: the CornerRadius notification is raised
        /// after every assignment, whatever Set did.
        /// </summary>
        public double TopLeft
        {
            get { return _topLeft; }
            set
            {
                Set(() => TopLeft, ref _topLeft, value);
                RaisePropertyChanged(() => CornerRadius);
            }
        }

        public double TopRight
        {
            get { return _topRight; }
            set
            {
                Set(() => TopRight, ref _topRight, value);
                RaisePropertyChanged(() => CornerRadius);
            }
        }

        public double BottomRight
        {
            get { return _bottomRight; }
            set
            {
                Set(() => BottomRight, ref _bottomRight, value);
                RaisePropertyChanged(() => CornerRadius);
            }
        }

        public double BottomLeft
        {
            get { return _bottomLeft; }
            set
            {
                Set(() => BottomLeft, ref _bottomLeft, value);
                RaisePropertyChanged(() => CornerRadius);
            }
        }

        /// <summary>
        /// RadiusValue is the pending value that SetLocation copies into a corner; it is not one of
        /// the four arguments of CornerRadius.
        /// </summary>
        public double RadiusValue
        {
            get { return _radiusValue; }
            set
            {
                Set(() => RadiusValue, ref _radiusValue, value);
                RaisePropertyChanged(() => CornerRadius);
            }
        }

        /// <summary>
        /// A new struct is built on each read, with arguments in clockwise order from the top left,
        /// matching WPF's CornerRadius constructor.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return new CornerRadius(_topLeft, _topRight, _bottomRight, _bottomLeft); }
        }

        /// <summary>
        /// Assigns through the corner properties rather than the fields so each change raises
        /// notifications; for example, RadiusValue 4 with TopLeft on (0,0,0,0) gives (4,0,0,0). An
        /// enum value outside the listed cases throws.
        /// </summary>
        private void SetLocation(CornerRadiusLocation location)
        {
            switch(location)
            {
                case CornerRadiusLocation.All:
                    TopLeft     = _radiusValue;
                    TopRight    = _radiusValue;
                    BottomRight = _radiusValue;
                    BottomLeft  = _radiusValue;
                    break;
                case CornerRadiusLocation.TopLeft:
                    TopLeft = _radiusValue;
                    break;
                case CornerRadiusLocation.TopRight:
                    TopRight = _radiusValue;
                    break;
                case CornerRadiusLocation.BottomRight:
                    BottomRight = _radiusValue;
                    break;
                case CornerRadiusLocation.BottomLeft:
                    BottomLeft = _radiusValue;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("location", location, null);
            }
        }

        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public RelayCommand<CornerRadiusLocation> SetLocationCommand
        {
            get { return _setLocationCommand ?? (_setLocationCommand = new RelayCommand<CornerRadiusLocation>(SetLocation)); }
        }

        /// <summary>
        /// Applies the command parameter directly and ignores RadiusValue.
        /// </summary>
        private void SetAllSides(double radius)
        {
            TopLeft = radius;
            TopRight = radius;
            BottomRight = radius;
            BottomLeft = radius;
        }

        public RelayCommand<double> SetAllCornersCommand
        {
            get { return _setAllCornersCommand ?? (_setAllCornersCommand = new RelayCommand<double>(SetAllSides)); }
        }

        /// <summary>
        /// Returns a boxed CornerRadius built the same way as the CornerRadius property.
        /// </summary>
        public object GetNewResource()
        {
            return new CornerRadius(_topLeft, _topRight, _bottomRight, _bottomLeft);
        }

        private double _topLeft;
        private double _topRight;
        private double _bottomRight;
        private double _bottomLeft;

        private double _radiusValue;

        private RelayCommand<CornerRadiusLocation> _setLocationCommand;
        private RelayCommand<double> _setAllCornersCommand;
    }
}
