namespace Quaneren.Presentation.Core.ThemeEditor.Revisions
{
    using System;
    using System.Reflection;
    using System.Windows.Media;

    using Quaneren.Core;

    /// <summary>The icon revision.</summary>
    [Obfuscation(Exclude = true)]
    public class IconRevision : ObservableObject, IEquatable<IconRevision>
    {
        /// <summary>Initializes a new instance of the <see cref="IconRevision"/> class.</summary>
        /// <param name="name">The name.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="themeName">The theme name.</param>
        /// <param name="oldIcon">The old icon.</param>
        /// <param name="newIcon">The new icon.</param>
        /// <param name="newIconFileName">The new icon file name.</param>
        public IconRevision(
            string name,
            int width,
            int height,
            string themeName,
            ImageSource oldIcon,
            ImageSource newIcon,
            string newIconFileName)
        {
            // All values are set only here, so a revision cannot change after it is created.
            this.Name = name;
            this.Width = width;
            this.Height = height;
            this.ThemeName = themeName;
            this.OldIcon = oldIcon;
            this.NewIcon = newIcon;
            this.NewIconFileName = newIconFileName;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// True if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.
        /// </param>
        public bool Equals(IconRevision other)
        {
            // A null argument is never equal, so Equals(null) returns false.
            if (other == null)
            {
                return false;
            }

            // When other.References(this) holds, the result is true without comparing fields.
            if (other.References(this))
            {
                return true;
            }

            // Identity is the name, size and theme only. The old and new images and the file name
            // are ignored, so two revisions for the same slot compare equal.
            return other.Name == this.Name
                   && other.Width == this.Width
                   && other.Height == this.Height
                   && other.ThemeName == this.ThemeName;
        }

        /// <summary>Gets the name.</summary>
        public string Name { get; }

        /// <summary>Gets the width.</summary>
        public int Width { get; }

        /// <summary>Gets the height.</summary>
        public int Height { get; }

        /// <summary>Gets the theme name.</summary>
        public string ThemeName { get; }

        /// <summary>Gets the old icon.</summary>
        public ImageSource OldIcon { get; }

        /// <summary>Gets the new icon.</summary>
        public ImageSource NewIcon { get; }

        /// <summary>Gets the new icon file name.</summary>
        public string NewIconFileName { get; }
    }
}
