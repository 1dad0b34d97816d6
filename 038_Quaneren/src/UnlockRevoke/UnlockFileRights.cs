using System.IO;
using System.Threading;
using Quaneren.Security;

namespace UnlockRevoke
{
	/// <summary>
	/// The rights of one product whose unlock this tool can revoke: the product's key parameters from
	/// the resources, and the unlock file given on the command line.
	/// </summary>
	internal sealed class UnlockFileRights : RightsManagementBase
	{
		private readonly byte[] _unlock4ObfuscationParameters;
		private readonly byte[] _unlock5ObfuscationParameters;
		private readonly string _unlockFilePath;
		private readonly bool _useStagingHost;
		private Authorization _authorization;
		private string _productId;

		public UnlockFileRights(byte[] unlock4ObfuscationParameters, byte[] unlock5ObfuscationParameters, BackgroundUnlockerData data)
		{
			_unlock4ObfuscationParameters = unlock4ObfuscationParameters;
			_unlock5ObfuscationParameters = unlock5ObfuscationParameters;
			_unlockFilePath = Path.GetFullPath(data.UnlockFilePath);
			_useStagingHost = data.UseStagingHost;
		}

		public override byte[] Unlock4ObfuscationParameters => _unlock4ObfuscationParameters;

		// The tool carries only the decryption parameters: no public unlock or signing keys.
		public override byte[] Unlock4PublicUnlockParameters => null;

		public override byte[] Unlock5ObfuscationParameters => _unlock5ObfuscationParameters;

		public override byte[] Unlock5PublicUnlockParameters => null;

		public override byte[] Unlock5PublicSigningParameters => null;

		public override string UnlockPath => Path.GetDirectoryName(_unlockFilePath);

		public override string UnlockFilePath => _unlockFilePath;

		public override string UnlockProductId => _productId;

		public override bool UseStagingHost => _useStagingHost;

		/// <summary>
		/// Takes the authorization decrypted with these rights and the product of its palm print.
		/// </summary>
		public void Apply(Authorization authorization, IPalmPrint palmPrint)
		{
			_authorization = authorization;
			_productId = palmPrint.ProductId;
		}

		protected override UnlockStatus LoadUnlock(TimeoutType validationTimeout, CancellationToken? cancelToken = null)
		{
			// Without public keys the signature cannot be checked, so the status of the unlock comes
			// from the authorization decrypted here, as long as its file is there.
			if (_authorization == null || !File.Exists(UnlockFilePath))
			{
				return base.LoadUnlock(validationTimeout, cancelToken);
			}

			return Unlock.GetUnlockStatus(UnlockFilePath, _authorization, GetPalmPrint(), validationTimeout, cancelToken);
		}
	}
}
