/*
 * Two boolean settings and one integer level, each kept in a backing field initialized from its
 * static default and exposed through a notifying property. The level is passed through MinMax with
 * MinimumTextureStripQualityLevel and MaximumTextureStripQualityLevel, 25 and 100, before it is
 * stored.
 */
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        private bool _terminateServerOnLastClient = TerminateServerOnLastClientDefault;
        private bool _isSendingTextureStripsToClients = IsSendingTextureStripsToClientsDefault;
        private int _textureStripQualityLevel = TextureStripQualityLevelDefault;

        public bool TerminateServerOnLastClient
        {
            get => _terminateServerOnLastClient;
            set => Set(() => TerminateServerOnLastClient, ref _terminateServerOnLastClient, value);
        }

        public bool IsSendingTextureStripsToClients
        {
            get => _isSendingTextureStripsToClients;
            set => Set(() => IsSendingTextureStripsToClients, ref _isSendingTextureStripsToClients, value);
        }

        public int TextureStripQualityLevel
        {
            get => _textureStripQualityLevel;
            set => Set(() => TextureStripQualityLevel, ref _textureStripQualityLevel, value.MinMax(MinimumTextureStripQualityLevel, MaximumTextureStripQualityLevel));
        }
    }
}
