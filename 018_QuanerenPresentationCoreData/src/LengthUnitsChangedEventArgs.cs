/*
 * Event data for a length-unit change that precomputes whether each unit is imperial and whether
 * the change crosses systems.
 */
using System;

using Quaneren.Core;

namespace Quaneren.Presentation.Core.Data {
	public class LengthUnitsChangedEventArgs : EventArgs {
		public LengthUnitsChangedEventArgs(LengthUnits oldUnits, LengthUnits newUnits) {
			this.OldUnits = oldUnits;
			this.NewUnits = newUnits;

			this.IsOldUnitsImperial = Units.IsImperial(oldUnits);
			this.IsNewUnitsImperial = Units.IsImperial(newUnits);
			// For example, imperial old units with non-imperial new units give true; two imperial
			// units give false.
			this.IsChangingSystemOfUnits = this.IsOldUnitsImperial != this.IsNewUnitsImperial;
		}

		public LengthUnits OldUnits { get; }
		public LengthUnits NewUnits { get; }

		public bool IsOldUnitsImperial { get; }
		public bool IsNewUnitsImperial { get; }
		public bool IsChangingSystemOfUnits { get; }
	}
}
