/*
 * Holds the four sides of a WPF Thickness as separately bindable numbers, so an editor can change
 * one side at a time and read back a combined value. Each side setter stores its value and then
 * raises a change for Thickness. Two cached commands write sides through those setters: one copies
 * the pending ThicknessSideValue into a chosen side or all four, the other applies a value passed
 * as its parameter. GetNewResource returns the current sides as a new Thickness.
 */
using System;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.ThemeEditor.Frames
{
    [Obfuscation(Exclude = true)]
    public class ThicknessResource : ObservableObject, IResourceValueProvider
    {
        /// <summary>
        /// Only the four sides are copied; ThicknessSideValue starts at 0 until it is set.
        /// </summary>
        public ThicknessResource(Thickness resource)
        {
            _left = resource.Left;
            _top = resource.Top;
            _right = resource.Right;
            _bottom = resource.Bottom;
        }

        /// <summary>
        /// Every side setter raises the Thickness notification after Set, whatever Set did.
        /// </summary>
        public double Left
        {
            get { return _left; }
            set
            {
                Set(() => Left, ref _left, value);
                RaisePropertyChanged(() => Thickness);
            }
        }

        public double Top
        {
            get { return _top; }
            set
            {
                Set(() => Top, ref _top, value);
                RaisePropertyChanged(() => Thickness);
            }
        }

        public double Right
        {
            get { return _right; }
            set
            {
                Set(() => Right, ref _right, value);
                RaisePropertyChanged(() => Thickness);
            }
        }

        public double Bottom
        {
            get { return _bottom; }
            set
            {
                Set(() => Bottom, ref _bottom, value);
                RaisePropertyChanged(() => Thickness);
            }
        }

        /// <summary>
        /// The struct is rebuilt on each read; the argument order is left, top, right, bottom, as
        /// in WPF's Thickness constructor.
        /// </summary>
        public Thickness Thickness
        {
            get { return new Thickness(_left,  _top, _right, _bottom); }
        }


        /// <summary>
        /// Changing this value raises only its own notification, because Thickness does not depend
        /// on it.
        /// </summary>
        public double ThicknessSideValue
        {
            get { return _thicknessSideValue; }
            set { Set(() => ThicknessSideValue, ref _thicknessSideValue, value); }
        }

        /// <summary>
        /// Goes through the side properties so notifications fire; for example, a pending value of
        /// 2 with Top on (1,1,1,1) gives (1,2,1,1). Unlisted enum values throw.
        /// </summary>
        private void SetSide(ThicknessSide side)
        {
            switch(side)
            {
                case ThicknessSide.All:
                    Left = _thicknessSideValue;
                    Top = _thicknessSideValue;
                    Right = _thicknessSideValue;
                    Bottom = _thicknessSideValue;
                    break;
                case ThicknessSide.Left:
                    Left = _thicknessSideValue;
                    break;
                case ThicknessSide.Top:
                    Top = _thicknessSideValue;
                    break;
                case ThicknessSide.Right:
                    Right = _thicknessSideValue;
                    break;
                case ThicknessSide.Bottom:
                    Bottom = _thicknessSideValue;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("side", side, null);
            }
        }

        /// <summary>
        /// Built on first access and cached.
        /// </summary>
        public RelayCommand<ThicknessSide> SetSideCommand
        {
            get { return _setSideCommand ?? (_setSideCommand = new RelayCommand<ThicknessSide>(SetSide)); }
        }

        /// <summary>
        /// Uses the command parameter, not ThicknessSideValue.
        /// </summary>
        private void SetAllSides(double thickness)
        {
            Left = thickness;
            Top = thickness;
            Right = thickness;
            Bottom = thickness;
        }

        public RelayCommand<double> SetAllSidesCommand
        {
            get { return _setAllSidesCommand ?? (_setAllSidesCommand = new RelayCommand<double>(SetAllSides)); }
        }

        /// <summary>
        /// Returns a boxed Thickness built the same way as the Thickness property.
        /// </summary>
        public object GetNewResource()
        {
            return new Thickness(_left, _top, _right, _bottom);
        }

        private double _left;
        private double _top;
        private double _right;
        private double _bottom;

        private double _thicknessSideValue;

        private RelayCommand<ThicknessSide> _setSideCommand;
        private RelayCommand<double> _setAllSidesCommand;
    }
}
