/*
 * Checks the command line, reads the unlock file and tries each product's parameters in turn until
 * one decrypts it. It then takes the product id from the authorization's palm print and asks the
 * unlock server to deactivate the unlock. One BackgroundUnlockerData is shared by the Ctrl+C
 * handler, every candidate rights object and the server request, so its token can cancel the whole
 * run. Each stage that stops the run returns its own exit code, and every message goes to standard
 * error in English, French or Spanish.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Quaneren.Security;
using UnlockRevoke.Properties;

using HttpStatusCode = System.Net.HttpStatusCode;
using UnlockRequestData = Quaneren.Security.BackgroundUnlockerData;

namespace UnlockRevoke
{
	/// <summary>
	/// C-Shot Revoke Unlocking: <c>UnlockRevoke -revokeifunlocker &lt;1..4294967295&gt; &lt;unlock file&gt;</c>
	/// revokes the unlock in the given file at the unlock server, which then deletes the file.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Exit codes: 0 only when the server answers OK, otherwise one code per stage that stopped
		/// the run; a request that throws and any non-OK answer both give 4.
		/// </summary>
		private const int RevokedResult = 0;
		private const int InvalidUnlockFileResult = 1;
		private const int UndecryptableUnlockResult = 2;
		private const int PalmPrintResult = 3;
		private const int NotRevokedResult = 4;

		/// <summary>
		/// Compared ignoring case, so "-RevokeIfUnlocker" is accepted as well.
		/// </summary>
		private const string RevokeIfUnlockerSwitch = "-revokeifunlocker";
		/// <summary>
		/// Placeholder in message titles that Show replaces with the localized product name.
		/// </summary>
		private const string ProductNameTag = "<Product Name>";

		private static int Main(string[] args)
		{
			// The banner is printed before any check, so even a rejected command line shows it.
			Console.WriteLine(Localized(Resources.DefaultBannerMessage, Resources.DefaultBannerMessageFr, Resources.DefaultBannerMessageSp));

			// The switch takes a non-zero DWORD, then comes the unlock file.
			if (args.Length != 3
				|| !string.Equals(args[0], RevokeIfUnlockerSwitch, StringComparison.OrdinalIgnoreCase)
				|| !uint.TryParse(args[1], NumberStyles.None, CultureInfo.InvariantCulture, out uint unlocker)
				|| unlocker == 0
				|| !File.Exists(args[2]))
			{
				// One message and exit code cover every bad input: a wrong argument count, another
				// switch, a number such as "0", "-1", "+5" or "12a" (NumberStyles.None allows no
				// sign or spaces), or a file that does not exist.
				ShowError(Localized(Resources.InvalidUnlockFileSpecifiedError, Resources.InvalidUnlockFileSpecifiedErrorFr, Resources.InvalidUnlockFileSpecifiedErrorSp));
				return InvalidUnlockFileResult;
			}

			var data = new BackgroundUnlockerData
			{
				CancellationToken = new CancellationTokenSource(),
				UnlockFilePath = args[2]
			};

			Console.CancelKeyPress += (sender, e) =>
			{
				// Setting Cancel keeps the process alive after Ctrl+C, so cancellation reaches the
				// running request and Main still returns its own exit code.
				e.Cancel = true;
				Show(Localized(Resources.DefaultMessageBoxTitle, Resources.DefaultMessageBoxTitleFr, Resources.DefaultMessageBoxTitleSp),
					Localized(Resources.CancelingDotDotDot, Resources.CancelingDotDotDotFr, Resources.CancelingDotDotDotSp));
				data.CancellationToken.Cancel();
			};

			Unlock unlock;
			try
			{
				// A failure of any kind while reading gives the exception's message and the same
				// exit code as a bad argument.
				unlock = Serialization.Read<Unlock>(data.UnlockFilePath);
			}
			catch (Exception ex)
			{
				Show(Localized(Resources.ExceptionLoadingTitle, Resources.ExceptionLoadingTitleFr, Resources.ExceptionLoadingTitleSp), ex.Message);
				return InvalidUnlockFileResult;
			}

			// The first product whose parameters decrypt the unlock is the one it belongs to.
			UnlockFileRights rights = null;
			Authorization authorization = null;
			// ProductRights yields lazily, so products after the first match are never built.
			foreach (UnlockFileRights candidate in ProductRights(data))
			{
				try
				{
					authorization = unlock.DecryptAuthorization(candidate);
				}
				catch (Exception)
				{
					// An exception here only means these parameters do not fit this unlock; the
					// next product is tried, and a null authorization falls through the same way.
					continue;
				}

				if (authorization != null)
				{
					rights = candidate;
					break;
				}
			}

			// Still null when every candidate threw or returned null.
			if (rights == null)
			{
				ShowError(Localized(Resources.UnableToDecryptUnlockError, Resources.UnableToDecryptUnlockErrorFr, Resources.UnableToDecryptUnlockErrorSp));
				return UndecryptableUnlockResult;
			}

			try
			{
				// Apply stores the authorization and the palm print's product id, which
				// UnlockProductId and LoadUnlock use, so it must run before the request is sent.
				rights.Apply(authorization, authorization.GetPalmPrint());
			}
			catch (Exception ex)
			{
				Show(Localized(Resources.ExpandingPalmPrintExceptionTitle, Resources.ExpandingPalmPrintExceptionTitleFr, Resources.ExpandingPalmPrintExceptionTitleSp), ex.Message);
				return PalmPrintResult;
			}

			var request = new UnlockRequestData
			{
				Rights = rights,
				Command = BackgroundCommand.DeactivateUnlock,
				ShutdownToken = data.CancellationToken,
				TimeoutType = data.UseShortTimeout ? TimeoutType.ShortTimeout : TimeoutType.RegularTimeout
			};

			HttpStatusCode code;
			string errorCode;
			try
			{
				(code, errorCode) = SubscriptionSupport.RequestUnlockDeactivate(request);
			}
			catch (Exception ex)
			{
				ShowError(ex.Message);
				return NotRevokedResult;
			}

			switch (code)
			{
				case HttpStatusCode.OK:
					return RevokedResult;
				// The server being unavailable is reported as a missing internet connection.
				case HttpStatusCode.ServiceUnavailable:
					ShowError(Localized(Resources.ConnectedToInternetPrompt, Resources.ConnectedToInternetPromptFr, Resources.ConnectedToInternetPromptSp));
					return NotRevokedResult;
				default:
					// For code 403 with error code "X" this prints "403 Forbidden X"; with an
					// empty or null error code, TrimEnd removes the trailing space and leaves "403
					// Forbidden".
					ShowError(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", (int)code, code, errorCode).TrimEnd());
					return NotRevokedResult;
			}
		}

		/// <summary>
		/// One set of rights per product and unlock version the resources carry parameters for.
		/// </summary>
		private static IEnumerable<UnlockFileRights> ProductRights(BackgroundUnlockerData data)
		{
			// Products are tried in this order; a null second argument means the product has no
			// version-5 parameters.
			yield return new UnlockFileRights(Resources.CadShotMobilev1Unlock4ObfuscationParameters, null, data);
			yield return new UnlockFileRights(Resources.CadShotMobilev2Unlock4ObfuscationParameters, null, data);
			yield return new UnlockFileRights(Resources.CadShotVisionUnlock4ObfuscationParameters, Resources.CadShotVisionUnlock5ObfuscationParameters, data);
			yield return new UnlockFileRights(Resources.Eclipse2Unlock4ObfuscationParameters, Resources.Eclipse2Unlock5ObfuscationParameters, data);
			yield return new UnlockFileRights(Resources.PatternScannerv1Unlock4ObfuscationParameters, null, data);
			yield return new UnlockFileRights(Resources.PatternSmithv8Unlock4ObfuscationParameters, null, data);
			yield return new UnlockFileRights(Resources.PatternSmithv9Unlock4ObfuscationParameters, null, data);
			yield return new UnlockFileRights(Resources.PatternSmithv10Unlock4ObfuscationParameters, null, data);
			yield return new UnlockFileRights(Resources.PatternSmithv11Unlock4ObfuscationParameters, Resources.PatternSmithv11Unlock5ObfuscationParameters, data);
			yield return new UnlockFileRights(Resources.Pipes3Dv25Unlock4ObfuscationParameters, null, data);
			yield return new UnlockFileRights(Resources.WorkflowUnlock4ObfuscationParameters, Resources.WorkflowUnlock5ObfuscationParameters, data);
		}

		/// <summary>
		/// The English, French or Spanish text, by the language of the user interface.
		/// </summary>
		private static string Localized(string english, string french, string spanish)
		{
			// Only the language part counts, so "fr-CA" gives French and "es-MX" Spanish; any
			// other language, the invariant culture included, gives English.
			switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
			{
				case "fr":
					return french;
				case "es":
					return spanish;
				default:
					return english;
			}
		}

		private static void ShowError(string message)
		{
			Show(Localized(Resources.ShowErrorTitle, Resources.ShowErrorTitleFr, Resources.ShowErrorTitleSp), message);
		}

		/// <summary>
		/// The title's product name tag is filled from the localized default title, and everything
		/// is written to standard error, so nothing waits for the user.
		/// </summary>
		private static void Show(string title, string message)
		{
			string productName = Localized(Resources.DefaultMessageBoxTitle, Resources.DefaultMessageBoxTitleFr, Resources.DefaultMessageBoxTitleSp);
			Console.Error.WriteLine(title.Replace(ProductNameTag, productName) + ": " + message);
		}
	}
}
