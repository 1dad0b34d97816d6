using System;
using System.Diagnostics;

namespace Quaneren.Presentation.Core
{
    [System.Reflection.Obfuscation(Exclude = true)]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class UniformTheme
    {
        private readonly string _uriBaseString;

        public UniformTheme(string title, string name, bool isLight, string id, string uriBaseString,
            bool isSystemTheme = false)
        {
            var packUriScheme = System.IO.Packaging.PackUriHelper.UriSchemePack;
            Title = title;
            Name = name;
            IsLight = isLight;
            Id = id;
            _uriBaseString = uriBaseString;
            IsSystemTheme = isSystemTheme;
        }

        public string Title { get; }

        public string Name { get; }

        internal bool IsLight { get; }

        internal string Id { get; }

        internal bool IsSystemTheme { get; }

        /// <summary>
        /// _uriBaseString is a format string whose {0} receives the assembly name. The result must
        /// be an absolute URI, or the Uri constructor throws.
        /// </summary>
        /// <summary>
        /// The theme dictionary's address when the base string is a full URI that names no
        /// assembly, as a program's own theme list gives it.
        /// </summary>
        public Uri Uri => GetUri(string.Empty);

        internal Uri GetUri(string assemblyName)
        {
            return new Uri(string.Format(_uriBaseString, assemblyName));
        }
    }
}
