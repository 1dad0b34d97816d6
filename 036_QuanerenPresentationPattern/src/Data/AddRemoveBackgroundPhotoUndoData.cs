/*
 * Holds a background photo and its id for undoing or redoing the photo's addition or removal.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using System;
	using Quaneren.Core;
	using Quaneren.Core.Imaging;

	public class AddRemoveBackgroundPhotoUndoData
	{
		public AddRemoveBackgroundPhotoUndoData(Guid backgroundId, BackgroundPhoto backgroundPhoto)
		{
			BackgroundId = backgroundId;
			BackgroundPhoto = backgroundPhoto;
		}

		/// <summary>
		/// Reads both values from the pattern's current background id and photo.
		/// </summary>
		public AddRemoveBackgroundPhotoUndoData(Pattern pattern)
		{
			BackgroundId = pattern.BackgroundId;
			BackgroundPhoto = pattern.BackgroundPhoto;
		}

		public Guid BackgroundId { get; }

		public BackgroundPhoto BackgroundPhoto { get; }
	}
}
