/*
 * Follows one element through the acceleration, constant-velocity and deceleration zones of a
 * velocity profile. The constructor picks the first zone with positive time and loads its
 * duration. Callers then advance time through IncrementTime, and the CurrentZoneTime setter rolls
 * into the next zone, adding the finished zone's time and displacement to the running totals. When
 * no later zone has positive time, it flags the element complete instead. CurrentVelocity and
 * CurrentElementDisplacement are stored here but updated by the caller.
 */
using System;

namespace Quaneren.MotionControl.Engine.PulseGeneration {
	public class ElementTracker {
		private readonly VelocityProfile _profile;

		private double _currentDisplacementProgress;

		private double _currentTimeProgress;

		private double _currentZoneTime;

		public ElementTracker(VelocityProfile profile) {
			_profile = profile;
			CurrentZone = GetFirstZone();
			CurrentVelocity = _profile.InitialVelocity;
			ZoneTime = GetZoneTime();
		}

		public VelocityZone CurrentZone { get; private set; }

		public double CurrentVelocity { get; set; }

		public double CurrentZoneTime {
			get => _currentZoneTime;
			private set {
				_currentZoneTime = value;
				// Overshoot past ZoneTime is dropped, not carried over: with ZoneTime 0.5 and a
				// step reaching 0.52, the next zone starts at 0.
				if (_currentZoneTime >= ZoneTime) {
					if (GetNextZone(out var nextZone)) {
						_currentZoneTime = 0;
						// The totals must be added before CurrentZone changes, because both
						// getters read CurrentZone.
						_currentDisplacementProgress += GetZoneDisplacement();
						_currentTimeProgress += GetZoneTime();
						CurrentZone = nextZone;
						ZoneTime = GetZoneTime();
					}
					else {
						// On the final zone the time stays past ZoneTime and CurrentZone is left
						// unchanged.
						HasCompletedElement = true;
					}
				}
			}
		}

		public double CurrentElementTime => _currentTimeProgress + _currentZoneTime;

		public double CurrentPulseBatchTime { get; set; }

		public void IncrementTime(double time) {
			CurrentZoneTime += time;
			// The batch time keeps growing across zone rollovers and is only reset by callers.
			CurrentPulseBatchTime += time;
		}

		public double ZoneTime { get; private set; }

		public double CurrentElementDisplacement { get; set; }

		/// <summary>
		/// This is the displacement at the end of the current zone: the totals of earlier zones
		/// plus this zone's distance.
		/// </summary>
		public double TotalZoneDisplacement => _currentDisplacementProgress + GetZoneDisplacement();

		public bool HasCompletedElement { get; private set; }

		private double GetZoneDisplacement() {
			return CurrentZone switch {
				VelocityZone.Acceleration => _profile.DistanceToAccelerate,
				VelocityZone.ConstantVelocity => _profile.DistanceAtTargetVelocity,
				VelocityZone.Deceleration => _profile.DistanceToDecelerate,
				_ => throw new ArgumentOutOfRangeException()
			};
		}

		private double GetZoneTime() {
			return CurrentZone switch {
				VelocityZone.Acceleration => _profile.TimeToAccelerate,
				VelocityZone.ConstantVelocity => _profile.TimeAtTargetVelocity,
				VelocityZone.Deceleration => _profile.TimeToDecelerate,
				_ => throw new ArgumentOutOfRangeException()
			};
		}

		private VelocityZone GetFirstZone() {
			// If every zone time is zero, Deceleration is still chosen even though it has zero
			// time.
			if (_profile.TimeToAccelerate > 0) {
				return VelocityZone.Acceleration;
			}

			if (_profile.TimeAtTargetVelocity > 0) {
				return VelocityZone.ConstantVelocity;
			}

			return VelocityZone.Deceleration;
		}

		private bool GetNextZone(out VelocityZone nextZone) {
			switch (CurrentZone) {
				case VelocityZone.Acceleration:
					if (_profile.TimeAtTargetVelocity > 0) {
						nextZone = VelocityZone.ConstantVelocity;
						return true;
					}

					if (_profile.TimeToDecelerate > 0) {
						nextZone = VelocityZone.Deceleration;
						return true;
					}

					// When false is returned, nextZone is only filled to satisfy the out
					// parameter, and the setter ignores it.
					nextZone = VelocityZone.Deceleration;
					return false;
				case VelocityZone.ConstantVelocity:
					if (_profile.TimeToDecelerate > 0) {
						nextZone = VelocityZone.Deceleration;
						return true;
					}

					nextZone = VelocityZone.Deceleration;
					return false;
				case VelocityZone.Deceleration:
					nextZone = VelocityZone.Deceleration;
					return false;
				default:
					throw new ArgumentOutOfRangeException(nameof(CurrentZone), CurrentZone, null);
			}
		}
	}
}
