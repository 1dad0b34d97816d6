using System.Security.Cryptography;

namespace Quaneren.Security
{
    /// <summary>
    /// Class which associates the name of a feature which can be disabled and the image which should
    /// be displayed for this feature. Used to list the license requirements for a given feature
    /// </summary>

    public class DisableableFeature
    {
        /// <summary>
        /// The functional name of the feature (i.e. "Handling" or "Azimuth Goniometry")
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// The image to display when the feature is available. This is the image you would see in the configuration screen
        /// </summary>
        public string ImageName { get; }

        /// <summary>
        /// Constructor which sets all the fields for the DisableableFeature object
        /// </summary>
        /// <param name="name"></param>
        /// <param name="imageName"></param>
        public DisableableFeature(string name, string imageName)
        {
            Name = name;
            ImageName = imageName;
        }
    }
}
