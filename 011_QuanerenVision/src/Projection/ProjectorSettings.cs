using System.Linq.Expressions;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Serialization;

namespace Quaneren.Vision.Projection
{
    /// <summary>
    /// Settings for the Projector 
    /// </summary>
    public sealed class ProjectorSettings : ObservableObject, IVisionProjectorSettings
    {
        #region Private Data Members

        /// <summary>
        /// Each field starts at its matching static default, so an instance that is never loaded
        /// matches what a missing stored key would give.
        /// </summary>
        private bool _turnOnProjectorWhenTakingPicture = TurnOnProjectorWhenTakingPictureDefault;
        private Color _fillColor = FillColorDefault;
        private Color _hideProjectionColor = HideColorDefault;
        private Color _hideBorderColor = HideBorderColorDefault;
        /// <summary>
        /// The label length starts at 8 characters. Nothing here stops a zero or negative value
        /// from being stored.
        /// </summary>
        private int _projectionDisplayCharacters = ProjectionDisplayCharactersDefault;
        private bool _showProjectionLabel = ShowProjectionLabelDefault;

        #endregion Private Data Members

        #region Public Members

        /// <summary>
        /// Indicates if the projector should be turned on when taking a picture
        /// </summary>
        public bool TurnOnProjectorWhenTakingPicture
        {
            get { return _turnOnProjectorWhenTakingPicture; }
            // Set raises a change notification only when the value actually changes, so assigning
            // the current value again notifies nothing.
            set { Set(() => TurnOnProjectorWhenTakingPicture, ref _turnOnProjectorWhenTakingPicture, value); }
        }

        /// <summary>
        /// Color used when filling the inside of the image.
        /// </summary>
        public Color FillColor
        {
            get { return _fillColor; }
            // Color is a value type, so this stores a copy. Changing a channel on a Color read
            // from here does not change the setting; the whole Color must be assigned again.
            set { Set(() => FillColor, ref _fillColor, value); }
        }


        /// <summary>
        /// Hide projection fill color
        /// </summary>
        public Color HideProjectionColor
        {
            get { return _hideProjectionColor; }
            // The hide fill defaults to yellow and its border to red, so the two still look
            // different if neither is changed.
            set { Set(() => HideProjectionColor, ref _hideProjectionColor, value); }
        }


        /// <summary>
        /// Border color used when filling the inside of the image
        /// </summary>
        public Color HideBorderProjectionColor
        {
            get { return _hideBorderColor; }
            // This property is named HideBorderProjectionColor, but its field is _hideBorderColor
            // and its stored key is HideBorderColor. A rename must keep the stored key as it is,
            // or saved values are no longer read.
            set { Set(() => HideBorderProjectionColor, ref _hideBorderColor, value); }
        }

        /// <summary>
        /// Number of characters used in trying to project the tube ids on the vials
        /// </summary>
        public int ProjectionDisplayCharacters
        {
            get { return _projectionDisplayCharacters; }
            // Nothing here checks this count; any value, including zero, is kept as given.
            set { Set(() => ProjectionDisplayCharacters, ref _projectionDisplayCharacters, value); }
        }

        /// <summary>
        /// Show id test labels on projection
        /// </summary>
        public bool ShowProjectionLabel
        {
            get { return _showProjectionLabel; }
            // When false, the labels are not shown, but ProjectionDisplayCharacters keeps its
            // value.
            set { Set(() => ShowProjectionLabel, ref _showProjectionLabel, value); }
        }

        #endregion Public Members

        #region Default and Atomic Element Implementation

        /// <summary>
        /// Default for for "turn projector on when taking picture"
        /// </summary>
        public static readonly bool TurnOnProjectorWhenTakingPictureDefault = false;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<bool> TurnOnProjectorWhenTakingPictureElement = new AtomicElement<bool>(
            "_turnOnProjectorWhenTakingPicture",
            TurnOnProjectorWhenTakingPictureDefault,
            new AtomicVersion<bool>(
                1,
                ProjectorSettingsXml.Constants.V0001.TurnOnProjectorWhenTakingPicture,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Default color used when filling the inside of the image.
        /// </summary>
        public static readonly Color FillColorDefault = Colors.White;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<Color> FillColorElement = new AtomicElement<Color>(
            "_fillColor",
            FillColorDefault,
            new AtomicVersion<Color>(
                1,
                ProjectorSettingsXml.Constants.V0001.FillColor,
                AtomicReader.ReadAsMediaColor,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Hide projection fill color
        /// </summary>
        public static readonly Color HideColorDefault = Colors.Yellow;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<Color> HideColorElement = new AtomicElement<Color>(
            "_hideProjectionColor",
            () => HideColorDefault,
            new AtomicVersion<Color>(
                1,
                ProjectorSettingsXml.Constants.V0001.HideColor,
                AtomicReader.ReadAsMediaColor,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Border color used when filling the inside of the image
        /// </summary>
        public static readonly Color HideBorderColorDefault = Colors.Red;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<Color> HideBorderColorElement = new AtomicElement<Color>(
            "_hideBorderColor",
            () => HideBorderColorDefault,
            new AtomicVersion<Color>(
                1,
                ProjectorSettingsXml.Constants.V0001.HideBorderColor,
                AtomicReader.ReadAsMediaColor,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Projection of Tube Ids - Indicates how many characters to use in the attempt to project the tube ids on tubes
        /// </summary>
        public static readonly int ProjectionDisplayCharactersDefault = 8;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<int> ProjectionDisplayCharactersElement = new AtomicElement<int>(
            "_projectionDisplayCharacters",
            ProjectionDisplayCharactersDefault,
            new AtomicVersion<int>(
                1,
                ProjectorSettingsXml.Constants.V0001.ProjectionDisplayCharacters,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Show id test labels on projection
        /// </summary>
        public static readonly bool ShowProjectionLabelDefault = true;

        /// <summary>
        /// The atomic element that converts client data to and from Atomic data
        /// </summary>
        public static readonly AtomicElement<bool> ShowProjectionLabelElement = new AtomicElement<bool>(
            "_showProjectionLabel",
            ShowProjectionLabelDefault,
            new AtomicVersion<bool>(
                1,
                ProjectorSettingsXml.Constants.V0001.ShowProjectionLabel,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        #endregion Default and Atomic Element Implementation
    }
}
