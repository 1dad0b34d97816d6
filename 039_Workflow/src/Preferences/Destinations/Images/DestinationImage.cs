/*
 * Holds read-only data for one image in the destinations view: its name, size, the command it runs
 * and how it scales.
 */
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;

namespace Workflow.Preferences.Destinations.Images
{
    public class DestinationImage : IContextWithBindImage
    {
        private readonly bool _stretch;

        public DestinationImage(string imageName, int width, int height, ICommand command,
            bool stretchImage = true)
        {
            ImageName = imageName;
            ImageWidth = width;
            ImageHeight = height;
            Command = command;
            _stretch = stretchImage;
        }

        public string ImageName { get; }
        public int ImageWidth { get; }
        public int ImageHeight { get; }
        public ICommand Command { get; }

        public Stretch Stretch
        {
            get
            {
                // Stretch.None shows the image at its own size; otherwise Uniform scales it to fit
                // while keeping its aspect ratio.
                if (!_stretch)
                {
                    return Stretch.None;
                }

                return Stretch.Uniform;
            }
        }
    }
}
