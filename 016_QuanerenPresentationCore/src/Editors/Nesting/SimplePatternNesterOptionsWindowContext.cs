/*
 * Holds the nesting options as bindable properties for the options window, with these starting
 * values: rotation allowed, edge spacing 0.25, nest edge spacing 0.5 and a custom stack height of
 * 60. Each setter passes the property expression, the backing field and the new value to the base
 * class's Set helper.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting.SimpleNester;

namespace Quaneren.Presentation.Core.Editors.Nesting
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SimplePatternNesterOptionsWindowContext : ObservableObject
    {
        private bool _allowRotation = true;
        public bool AllowRotation
        {
            get => _allowRotation;
            set => Set(() => AllowRotation, ref _allowRotation, value);
        }

        private double _edgeSpacing = 0.25;
        public double EdgeSpacing
        {
            get => _edgeSpacing;
            set => Set(() => EdgeSpacing, ref _edgeSpacing, value);
        }

        private double _nestEdgeSpacing = 0.5;
        public double NestEdgeSpacing
        {
            get => _nestEdgeSpacing;
            set => Set(() => NestEdgeSpacing, ref _nestEdgeSpacing, value);
        }

        /// <summary>
        /// With no initializer, StackOption starts at the enum's default value, the member equal to
        /// zero.
        /// </summary>
        private SimpleNesterStackOption _stackOption;
        public SimpleNesterStackOption StackOption
        {
            get => _stackOption;
            set => Set(() => StackOption, ref _stackOption, value);
        }

        private double _customStackHeight = 60;
        public double CustomStackHeight
        {
            get => _customStackHeight;
            set => Set(() => CustomStackHeight, ref _customStackHeight, value);
        }
    }
}
