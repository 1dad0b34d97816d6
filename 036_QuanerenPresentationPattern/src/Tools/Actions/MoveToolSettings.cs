/*
 * Holds the move tool's horizontal and vertical offsets and whether the background photo moves
 * too, and ToolType links these settings to MoveTool.
 */
using System;


namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class MoveToolSettings
        : EditingToolSettings
    {
        #region Overrides

        public override Type ToolType
        {
            get { return typeof(MoveTool); }
        }

        #endregion

        #region Public Members

        public double OffsetX
        {
            get
            {
                return _offsetX;
            }
            set
            {
                // Set receives the property as an expression and the backing field by reference,
                // so one call both writes the field and names the changed property.
                Set(() => OffsetX, ref _offsetX, value);
            }
        }

        public double OffsetY
        {
            get
            {
                return _offsetY;
            }
            set
            {
                Set(() => OffsetY, ref _offsetY, value);
            }
        }

        public bool IsMovingBackgroundPhoto
        {
            get
            {
                return _isMovingBackgroundPhoto;
            }
            set
            {
                Set(() => IsMovingBackgroundPhoto, ref _isMovingBackgroundPhoto, value);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Each field starts at the static default from the serialization part, so both offsets
        /// begin at 1 and the photo flag at true.
        /// </summary>
        private double _offsetX = OffsetXDefault;

        private double _offsetY = OffsetYDefault;

        private bool _isMovingBackgroundPhoto = IsMovingBackgroundPhotoDefault;

        #endregion
    }
}
