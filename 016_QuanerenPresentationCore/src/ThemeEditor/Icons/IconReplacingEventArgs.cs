/*
 * Event data that carries a replacement image path and checks that the path is valid when it is
 * created.
 */
using System;
using System.IO;

namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    public class IconReplacingEventArgs : EventArgs
    {
        private readonly string _replacementFileName;

        public IconReplacingEventArgs(string replacementFileName)
        {
            // Empty or whitespace-only names also throw ArgumentNullException, not only null.
            if (string.IsNullOrWhiteSpace(replacementFileName))
            {
                throw new ArgumentNullException("replacementFileName");
            }

            // The file must exist when these arguments are built; nothing rechecks it later.
            if (!File.Exists(replacementFileName))
            {
                throw new IOException("Replacement image file does not exist.");
            }

            _replacementFileName = replacementFileName;
        }

        public string ReplacementFileName
        {
            get { return _replacementFileName; }
        }
    }
}
