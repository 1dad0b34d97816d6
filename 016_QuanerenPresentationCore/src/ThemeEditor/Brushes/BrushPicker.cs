using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.ThemeEditor.Colors;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    /// <summary>
    /// Abstract class for maintaining brush picker objects, which is used in the ViewModel.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class BrushPicker : ObservableObject, IResourceValueProvider
    {
        #region Fields

        private readonly Brush _originalBrush;

        #endregion
        #region Constructors

        /// <summary>
        /// Initialises a brush picker with the specified brush.
        /// </summary>
        /// <param name="originalBrush">The original brush.</param>
        protected BrushPicker( Brush originalBrush ) {
            // Unlike ColorPicker, a brush picker needs a brush to start from.
            if ( originalBrush == null )
                throw new ArgumentNullException( "originalBrush" );

            _originalBrush = originalBrush;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the original brush.
        /// </summary>
        public Brush OriginalBrush { get { return _originalBrush; } }
        #endregion
        #region BrushPicker Members
        #region Properties

        /// <summary>
        /// Gets the color picker.
        /// </summary>
        public abstract ColorPicker Picker { get; }
        #endregion
        #region Methods

        /// <summary>
        /// Gets the new resource.
        /// </summary>
        /// <returns>The new resource.</returns>
        public abstract object GetNewResource();
        #endregion
        #endregion
        #region IResourceValueProvider Members
        #region Properties

        /// <summary>
        /// Gets the selected brush.
        /// </summary>
        public virtual Brush SelectedBrush { get { return (Brush)GetNewResource(); } }
        #endregion
        #endregion
    }
}
