/*
 * Bundles a source bitmap, its calibration data and a sample size into one read-only value so that
 * background deskew work can receive them together. Two instances are equal only when they point
 * to the same bitmap and calibration objects and carry the same sample size.
 */
using System;
using System.Windows.Media.Imaging;

namespace Quaneren.CadShot
{
	#region deskew image by calibration

	/// <summary>
	///  Received by a closure to perform deskewing within a background operation.
	/// </summary>
	public struct DeskewImageData
	{
		private readonly BitmapSource _source;
		private readonly CalibrationData _calibrationData;
		private readonly int _sampleSize;

		internal BitmapSource Source
		{
			get { return this._source; }
		}

		internal CalibrationData CalibrationData
		{
			get { return this._calibrationData; }
		}

		internal int SampleSize
		{
			get { return this._sampleSize; }
		}

		internal DeskewImageData(BitmapSource source, CalibrationData calibrationData, int sampleSize)
		{
			this._source = source;
			this._calibrationData = calibrationData;
			this._sampleSize = sampleSize;
		}

		#region Equality members

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is DeskewImageData))
				return false;

			return this == (DeskewImageData)obj;
		}

		/// <summary>
		/// Compares the bitmap and the calibration by reference, not by content, so two separately
		/// loaded copies of one image count as different.
		/// </summary>
		public bool Equals(DeskewImageData obj)
		{
			return (object.ReferenceEquals(obj.Source, this.Source) &&
				object.ReferenceEquals(obj.CalibrationData, this.CalibrationData) &&
				obj.SampleSize == this.SampleSize);
		}

		public static bool operator ==(DeskewImageData obj1, DeskewImageData obj2)
		{
			return obj1.Equals(obj2);
		}

		public static bool operator !=(DeskewImageData obj1, DeskewImageData obj2)
		{
			return !obj1.Equals(obj2);
		}

		#endregion
	}

	#endregion
}
