/*
 * Holds the single HideUnlockDialog preference as an observable property and describes its
 * serialization through a static AtomicElement.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Common.UI.CadShotMobile
{
	public sealed class CadShotMobileSettings : ObservableObject
	{
		#region Private Fields

		public static readonly bool HideUnlockDialogDefault = false;
		public static readonly AtomicElement<bool> HideUnlockDialogElement;

		/// <summary>
		/// Starts from the same default that is passed to HideUnlockDialogElement.
		/// </summary>
		private bool _hideUnlockDialog = HideUnlockDialogDefault;

		#endregion

		#region Constructor

		static CadShotMobileSettings()
		{
			// Binds the element to the backing field's name and its default value. Version 1 reads
			// the XML entry as a boolean and builds the value as it is.
			HideUnlockDialogElement = new AtomicElement<bool>( "_hideUnlockDialog",
			                                                   HideUnlockDialogDefault,
			                                                   new AtomicVersion<bool>( 1,
			                                                                            CadShotMobileSettingsXml.Constants.V0001.HideUnlockDialog,
			                                                                            AtomicReader.ReadAsBoolean,
			                                                                            AtomicBuilder.BuildAsIs ) );
		}

		public CadShotMobileSettings()
		{
		}

		#endregion

		#region Properties

		public bool HideUnlockDialog
		{
			get => _hideUnlockDialog;
			set => Set( () => HideUnlockDialog, ref _hideUnlockDialog, value );
		}

		#endregion
	}
}
