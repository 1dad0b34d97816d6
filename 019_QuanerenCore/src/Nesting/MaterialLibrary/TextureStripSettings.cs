/*
 * Per-instance options for texture strips, a send-to-clients flag and a quality level, plus fixed
 * strip dimensions shared by all instances.
 */
using System.Windows;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class TextureStripSettings
    {
        public TextureStripSettings(bool isSendingToClients, int qualityLevel)
        {
            IsSendingToClients = isSendingToClients;
            QualityLevel = qualityLevel;
        }
    
    
        public bool IsSendingToClients { get; }
        
        public int QualityLevel { get; }


        /// <summary>
        /// The double fields repeat these two sizes, so change each pair together.
        /// </summary>
        public static readonly int Width = 300;
        public static readonly int Height = 24;
        public static readonly double WidthAsDouble = 300;
        public static readonly double HeightAsDouble = 24;
    }
}
