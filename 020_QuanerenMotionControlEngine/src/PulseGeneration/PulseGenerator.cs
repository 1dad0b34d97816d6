using System;
using System.Collections.Generic;
using Quaneren.MotionControl.Engine.Elements;
using Quaneren.MotionControl.Engine.Utilities;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quaneren.MotionControl.Engine.PulseGeneration {
	/// <summary>
	/// Generates pulses for one consumer on a background task and plays them out from a ring buffer
	/// on a second loop; state shared between the two is guarded by _syncPulseLock.
	/// </summary>
	internal class PulseGenerator {
		private readonly object _syncPulseLock = new object();

		private const int ProcessingBatchSize = 500;
		private readonly MotionType _motionType;
		private readonly Dictionary<int, Command> _commandIndexes = new Dictionary<int, Command>();
		private readonly Queue<int> _elementEndIndexes = new Queue<int>();
		private Point _elementEndPosition = Point.Zero;
		private const int BufferSize = 1000;
		private readonly CancellationTokenSource _syncCts = new CancellationTokenSource();
		private readonly HeartbeatPulse[] _buffer = new HeartbeatPulse[BufferSize];
		private int _currentBufferIndex;
		/// <summary>
		/// int.MaxValue means no end is set, since a ring index never reaches it; a Stop command
		/// sets the real end index.
		/// </summary>
		private int _bufferEndIndex = int.MaxValue;
		private int _elapsedXPulses;
		private int _elapsedYPulses;
		private double _elapsedElementTime;
		private MotionSettings _settings;
		private MotionConsumer _consumer;
		private bool _started;
		private readonly ConsumerTracker _consumerTracker = new ConsumerTracker();
		private readonly List<PathPulse> _pulses = new List<PathPulse>();
		private bool _enableGeneration = true;
		private bool _firstBatchProcess = true;
		private ElementMotionContainer _currentElement;
		private double _lastElementTangentAngleChange;
		private int _maxPulseSize;
		private int _pulsesAddedToBufferThisBatch;
		private Stopwatch _sessionTimer;
		private const double GenerationTime = 0.1;
		private readonly Queue<ElementMotionContainer> _elements = new Queue<ElementMotionContainer>();

		public PulseGenerator(MotionSettings settings, ConsumerType type, MotionType motionType) {
			_settings = settings;
			_consumer = settings.GetConsumer(type);
			_motionType = motionType;
		}

		internal ConsumerType Type => _consumer.Type;

		/// <summary>
		/// Resets all per-job progress so a new job starts at the origin with an empty buffer; the
		/// element queue is left as it is.
		/// </summary>
		internal void SetSettings(MotionSettings settings) {
			_settings = settings;
			_consumer = settings.GetConsumer(_consumer.Type);
			_pulses.Clear();
			_consumerTracker.Reset();

			_commandIndexes.Clear();
			_elementEndIndexes.Clear();

			_elapsedXPulses = 0;
			_elapsedYPulses = 0;
			_elementEndPosition = Point.Zero;
			_elapsedElementTime = 0;

			_bufferEndIndex = int.MaxValue;
			_currentBufferIndex = 0;

			_firstBatchProcess = true;
			_enableGeneration = true;

			_lastElementTangentAngleChange = 0;

			_pulsesAddedToBufferThisBatch = 0;
			_maxPulseSize = 0;
		}

		/// <summary>
		/// Needs at least one element, because Dequeue throws on an empty queue.
		/// </summary>
		internal void SetInitialElements(IReadOnlyCollection<ElementMotionContainer> elements) {
			foreach (var element in elements) {
				_elements.Enqueue(element);
			}

			_currentElement = _elements.Dequeue();
			Task.Factory.StartNew(StartPulseGeneration); //This begins the full gamut of pulse generation
		}

		internal void Start() {
			Log("Starting job");
			lock (_syncPulseLock) {
				_started = true;
			}
		}

		internal Point GetCurrentPosition() {
			return _elementEndPosition;
		}

		/// <summary>
		/// The pause time is the longest time any consumer needs to slow from its current velocity
		/// to zero, using that consumer's tool deceleration.
		/// </summary>
		internal double GetTimeForSystemToPause() {
			double timeIntoElement;
			lock (_syncPulseLock) {
				timeIntoElement = _elapsedElementTime;
			}

			var totalTimeToDecel = 0.0;
			foreach (var kvp in _currentElement.Profiles) {
				var consumerType = kvp.Key;
				var profile = kvp.Value.Profile;
				var deceleration = _settings.GetConsumer(consumerType)
					.GetTool(_currentElement.Element.ToolIndex).Profile.MaxDeceleration;
				var toDec = Utilities.Utilities.GetAccelerationTime(profile.GetCurrentVelocity(timeIntoElement), 0, deceleration);
				if (toDec > totalTimeToDecel) {
					totalTimeToDecel = toDec;
				}
			}

			Log($"Pause received. time into element= {timeIntoElement:F5} time to decel= {totalTimeToDecel:F5}");
			return totalTimeToDecel;
		}

		/// <summary>
		/// The short wait busy-spins rather than sleeping, because Thread.Sleep cannot reliably
		/// wait for one cycle of ApproximateCycleTime.
		/// </summary>
		private static void WaitOneHeartBeat(bool started) {
			//This is a coarse-grained wait, because long waits when initializing cause a delay. This could be a hold-fast for a longer wait.
			if (!started) {
				Thread.Sleep(BufferSize);
			}

			//Wait until a 200 microsecond time has passed.
			Stopwatch s = Stopwatch.StartNew();
			TimeSpan t;
			do {
				t = s.Elapsed;
			} while (t.TotalSeconds <= MotionSettings.ApproximateCycleTime);
		}


		private void ProcessCommand(Command command) {
			switch (command.CommandTag) {
				case Command.Commands.Stop:
					//for now, just end the buffer and not allow anything else after that. use the message to track extra data
					_bufferEndIndex = _currentBufferIndex;
					break;
				case Command.Commands.ToolUp:
					Log("Raising tool.");
					break;
				case Command.Commands.ToolDown:
					Log("Lowering tool.");
					break;
				case Command.Commands.ToolOn:
					Log("Turning on tool.");
					break;
				case Command.Commands.ToolOff:
					Log("Turning off tool.");
					break;
				case Command.Commands.Relay:
					Log($"Relay: {command.Message} to {command.DestinationDevice}");
					break;
				default:
					Log($"{command.CommandTag} not recognized.");
					break;
			}
		}

		/// <summary>
		/// Plays one buffer slot per heartbeat while started: it adds up the pulses, updates
		/// position and element time, runs any command tied to the slot, then sends the pulse.
		/// </summary>
		private void StartSyncPulseLoop() {
			while (!_syncCts.IsCancellationRequested) {
				bool started;
				lock (_syncPulseLock) {
					if (_started) {
						var hp = _buffer[_currentBufferIndex];

						_elapsedXPulses += hp.XPulses;
						_elapsedYPulses += hp.YPulses;

						if (_elementEndIndexes.Count > 0 && _elementEndIndexes.Peek() == _currentBufferIndex) {
							_elementEndIndexes.Dequeue();
							// Position is known only at element ends, as pulse counts times the
							// linear pulse distance; for example 200 X pulses at 0.01 give X = 2.
							_elementEndPosition = new Point(_elapsedXPulses * _consumer.LinearPulseDistance, _elapsedYPulses * _consumer.LinearPulseDistance);
							_elapsedElementTime = 0;
						}
						else {
							_elapsedElementTime += MotionSettings.ApproximateCycleTime;
						}

						if (_commandIndexes.ContainsKey(_currentBufferIndex)) {
							ProcessCommand(_commandIndexes[_currentBufferIndex]);
							_commandIndexes.Remove(_currentBufferIndex);
						}

						CommandSender.SendPulseToMotor(this, hp);

						//we should put this as low as possible in the loop, since it's the most time-sensitive
						if (_currentBufferIndex == _bufferEndIndex) {
							_started = false;
							CommandSender.EndJob(this);
							Log($"[Sync] idx={_currentBufferIndex}, Hit the end index, ending the job");
						}
						else {
							// Wraps the ring index from BufferSize - 1 back to 0.
							if (_currentBufferIndex == BufferSize - 1) {
								_currentBufferIndex = 0;
							}
							else {
								_currentBufferIndex++;
							}

							// Reaching 0 or ProcessingBatchSize means the playback has entered one
							// half of the buffer, which frees the other half to be refilled, so
							// generation is allowed again.
							if (_currentBufferIndex == 0 || _currentBufferIndex == ProcessingBatchSize) {
								_enableGeneration = true;
							}
						}
					}

					started = _started;
				}

				WaitOneHeartBeat(started);
			}
		}

		/// <summary>
		/// Pulls more elements, then carries each consumer's batch time into the next element so
		/// leftover time from one batch is not lost between elements.
		/// </summary>
		private void GetNextElements() {
			foreach (var element in CommandSender.RequestNextElements(_consumer.Type)) {
				_elements.Enqueue(element);
			}

			if (_elements.Any()) {
				var nextElement = _elements.Peek();
				foreach (var kvp in _currentElement.Profiles) {
					if (nextElement.Profiles.ContainsKey(kvp.Key)) {
						nextElement.Profiles[kvp.Key].Tracker.CurrentPulseBatchTime = kvp.Value.Tracker.CurrentPulseBatchTime;
					}
				}

				_currentElement = _elements.Dequeue();
			}
			else {
				_currentElement = null;
			}
		}

		/// <summary>
		/// Runs until a Stop command is processed; _currentElement must not be null when the loop
		/// starts.
		/// </summary>
		private void StartPulseGeneration() {
			_sessionTimer = Stopwatch.StartNew();

			while (true) {
				//a profile must be provided for every element. The Fill method will attach it, but if the element doesn't affect that consumer, it can't. Lets attach a 0 profile for such a case
				if (!_currentElement.Element.SupportedTypes.Contains(_consumer.Type)) {
					// Fills the missing profile with a zero-motion profile that lasts as long as
					// the longest other profile, so this consumer stays in step in time while
					// standing still.
					var maxTime = 0.0;
					foreach (var otherProfiles in _currentElement.Profiles.Values) {
						var time = otherProfiles.Profile.GetTotalTime();
						if (time > maxTime) maxTime = time;
					}

					_currentElement.Profiles.Add(_consumer.Type, new VelocityProfileContainer(new VelocityProfile(0, 0, 0, 0, 0) {TimeToAccelerate = maxTime}));
				}

				//fill a batch of pulses associated with that element
				GeneratePulsesForElement(_currentElement);

				// Recorded after generation so the next element can spread this tangent angle
				// change over its first pulses.
				_lastElementTangentAngleChange = _currentElement.Element.IsNextElementTangent ? _currentElement.Element.NextElementAngleChange : 0;

				//need to perform this check afterwards, because we have to make sure that we process the last element.
				if (_currentElement.Element is Command cmd) {
					if (cmd.CommandTag != Command.Commands.Stop) {
						ProcessCommand(cmd);
					}

					if (cmd.CommandTag == Command.Commands.Stop) {
						Log($"[Fill] finished generating pulses");
						EndGenerationSession(GenerationTime);
						break;
					}
				}

				GetNextElements();

				// No element is left and no Stop came, so generation ends here.
				if (_currentElement == null) {
					EndGenerationSession(GenerationTime);
					break;
				}
			}
		}

		private void EndGenerationSession(double generationTime) {
			_sessionTimer.Stop();
			if (_sessionTimer.Elapsed.TotalSeconds >= generationTime) {
				Log($"[Fill] Time taken to generate a batch of pulses: {_sessionTimer.Elapsed.TotalSeconds}s. Needs to be less than {generationTime}s.");
			}
		}

		/// <summary>
		/// Emits one PathPulse per pulse distance along the element and shortens the last pulse of
		/// each zone to meet the zone's exact time and distance.
		/// </summary>
		private void GeneratePulsesForElement(ElementMotionContainer currentElement) {
			//get a batch of pulses going
			var pulses = new PathPulseCollection(_consumer.Type, ElementResult.ToResult(currentElement.Element));
			var profileContainer = currentElement.Profiles[_consumer.Type];
			var tracker = profileContainer.Tracker;

			var previousTangent = currentElement.Element.GetTangentVector(_consumer.Type, 0);
			var change = 0;
			var index = 0;
			var deltaThetaPerIteration = 0.0;

			var tool = _consumer.GetTool(currentElement.Element.ToolIndex);
			if (_consumer.GetProfile(currentElement.Element.ToolIndex).SupportsTheta && Math.Abs(_lastElementTangentAngleChange) > 1e-6) {
				_consumerTracker.CurrentTheta = previousTangent.Angle + tool.ThetaAdjustment.ToRadians();


				// The angle change is spread over its pulse count, capped at the element's linear
				// pulse count; for example 12.4 pulses on an element of 5 gives 5 steps of 2.48.
				var pulsesOfAngularChange = _lastElementTangentAngleChange / _consumer.AngularPulseDistance;
				var totalLinearPulses = (int) Math.Ceiling(currentElement.Element.GetLength(_consumer.Type) / _consumer.LinearPulseDistance);
				change = (int) Math.Min(Math.Ceiling(Math.Abs(pulsesOfAngularChange)), totalLinearPulses);
				deltaThetaPerIteration = pulsesOfAngularChange / change;
			}

			// Theta elements step in angular pulses and linear ones in linear pulses; any other
			// descriptor throws.
			var pulseValueUsed = currentElement.Element.Descriptor switch {
				MotionDescriptor.Linear => _consumer.LinearPulseDistance,
				MotionDescriptor.Theta => _consumer.AngularPulseDistance,
				_ => throw new ArgumentOutOfRangeException()
			};
			do {
				var acceleration = GetZoneAcceleration(tracker.CurrentZone, profileContainer.Profile);

				Point tangent, tangentForAngle;
				double currentTangentBasedThetaChange;
				double xDisplacement, yDisplacement;
				if (currentElement.Element.Descriptor == MotionDescriptor.Theta) {
					tangent = Point.Zero;
					tangentForAngle = Point.Zero;
					// A pure rotation has no path tangent; this value carries only the turn
					// direction.
					currentTangentBasedThetaChange = currentElement.Element.IndependentThetaChange > 0 ? 1 : -1;
				}
				else {
					tangentForAngle = currentElement.Element.GetTangentVector(_consumer.Type, tracker.CurrentElementDisplacement + _consumer.LinearPulseDistance);
					// Averaging the tangents at the start and end of the pulse follows curves
					// better than using the tangent at either end alone.
					tangent = (previousTangent + tangentForAngle).Unit();
					currentTangentBasedThetaChange = 0;
				}

				var tv = currentElement.Element.GeneratesMotion(_consumer.Type)
					? GetTimeFunction(tracker.CurrentZone).Invoke(pulseValueUsed, tracker.CurrentVelocity, acceleration)
					: new TimeValue(tracker.ZoneTime, true);

				//note: it is imperative to use > rather than ==, since we may pause at a non-exact time and so the values won't quite line up
				//in the old decon, there could be an extra pulse here including rounding errors. One extra pulse does not seem to be a problem since further/future pulses won't cumulatively build up the error.
				if (tracker.CurrentZoneTime + tv.Value > tracker.ZoneTime || !tv.IsAccurate) {
					//this is the last pulse which will finish the segment, so we may need to shorten it
					tv = new TimeValue(tracker.ZoneTime - tracker.CurrentZoneTime, true);
					var remainingDistanceInZone = tracker.TotalZoneDisplacement - tracker.CurrentElementDisplacement;
					//recalculate the tangent vector for the remaining distance in that element so it doesn't mess up meander (and other subcomplex curve) paths.
					tangentForAngle = currentElement.Element.GetTangentVector(_consumer.Type, tracker.TotalZoneDisplacement);
					tangent = (previousTangent + tangentForAngle).Unit();
					// The fraction of a full pulse that is left, which scales the shortened final
					// step; for example 0.004 left with a pulse of 0.01 gives 0.4.
					var multiplierFactor = remainingDistanceInZone / pulseValueUsed;

					xDisplacement = tangent.X * multiplierFactor;
					yDisplacement = tangent.Y * multiplierFactor;
					currentTangentBasedThetaChange *= multiplierFactor;
					tracker.CurrentElementDisplacement += remainingDistanceInZone;
				}
				else {
					tracker.CurrentElementDisplacement += pulseValueUsed;
					xDisplacement = tangent.X;
					yDisplacement = tangent.Y;
				}

				tracker.IncrementTime(tv.Value);
				_consumerTracker.TotalXDisplacement += xDisplacement;
				_consumerTracker.TotalYDisplacement += yDisplacement;
				//it's better to use the v = v0 + a*t since it will error more slowly in many cases.
				tracker.CurrentVelocity += acceleration * tv.Value;
				_consumerTracker.TotalConsumerTime += tv.Value;

				// Clamped because rounding in v = v0 + a*t can push the velocity slightly below
				// zero at the end of a slow-down.
				if (tracker.CurrentVelocity < 0) {
					tracker.CurrentVelocity = 0;
				}

				double deltaTheta;
				if (currentElement.Element.Descriptor == MotionDescriptor.Theta) {
					deltaTheta = (pulseValueUsed * currentTangentBasedThetaChange).ToRadians();
				}
				else {
					if (tool.Profile.SupportsTheta) {
						switch (currentElement.Element.ThetaChangeType) {
							case ThetaChange.None:
								deltaTheta = 0;
								break;
							case ThetaChange.Dependent:
								var actualAngle = tangentForAngle.Angle;
								var currentAngle = _consumerTracker.CurrentTheta;
								//switching between PI and -PI causes problems, so normalize if it's on the boundary of that change - multiple servos are being used to get around this
								if (Utilities.Utilities.AngleWraps(actualAngle, currentAngle)) {
									if (actualAngle < 0) {
										actualAngle += 2 * Math.PI;
									}

									if (currentAngle < 0) {
										currentAngle += 2 * Math.PI;
									}
								}

								deltaTheta = actualAngle - currentAngle + tool.ThetaAdjustment.ToRadians();
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
					}
					else {
						deltaTheta = 0;
					}
				}

				_consumerTracker.CurrentTheta += deltaTheta;
				_consumerTracker.TotalPulseCount++;
				// Converts the angle step to angular pulses and adds this pulse's share of the
				// tangent angle change carried over from the previous element.
				var thetaFraction = deltaTheta.ToRevs() / _consumer.AngularPulseDistance;
				if (change > 0 && index < change) {
					thetaFraction += deltaThetaPerIteration;
					index++;
				}

				var pathPulse = new PathPulse(_consumer.GetTool(currentElement.Element.AffectedToolIndex), _consumerTracker.TotalPulseCount, _consumerTracker.TotalConsumerTime,
					tv.Value, acceleration, tracker.CurrentVelocity, tracker.CurrentElementDisplacement,
					_consumerTracker.CurrentTheta, xDisplacement, yDisplacement, thetaFraction,
					_consumerTracker.TotalXDisplacement, _consumerTracker.TotalYDisplacement);

				_pulses.Add(pathPulse);
				pulses.Pulses.Add(pathPulse);
				// The end tangent of this pulse is the start tangent of the next.
				previousTangent = tangentForAngle;
			} while (!tracker.HasCompletedElement);

			Log($"Pulses created for element: {pulses.Pulses.Count}");
			CommandSender.CreatedPulses(this, pulses);
		}

		private static double GetZoneAcceleration(VelocityZone zone, VelocityProfile profile) {
			return zone switch {
				VelocityZone.Acceleration => profile.Acceleration,
				VelocityZone.ConstantVelocity => 0,
				VelocityZone.Deceleration => -profile.Deceleration,
				_ => throw new ArgumentOutOfRangeException(nameof(zone), zone, null)
			};
		}

		private static GetTimeToTravelDistance GetTimeFunction(VelocityZone zone) {
			return zone switch {
				VelocityZone.Acceleration or VelocityZone.Deceleration => TimeFunctions.ComputeTimeToAccelerate,
				VelocityZone.ConstantVelocity => TimeFunctions.ComputeTimeAtConstantVelocity,
				_ => throw new ArgumentOutOfRangeException(nameof(zone), zone, null)
			};
		}

		/// <summary>
		/// A batch time under one cycle is kept and carried on; otherwise the pulses are moved into
		/// the buffer and their time is taken off the batch time.
		/// </summary>
		private double TrySetPulsesAndWait(double currentBatchTime) {
			//The remainder of the time in the currentBatch time is carried along to the next processing cycle so an element can be split across multiple cycles.
			if (currentBatchTime < MotionSettings.ApproximateCycleTime) {
				return currentBatchTime;
			}

			_maxPulseSize = Math.Max(_maxPulseSize, _pulses.Count);
			var heartbeatPulses = CreateHeartbeatPulses();
			if (heartbeatPulses == _pulses.Count) {
				_pulses.Clear();
				//we override because a previous profile might be taking over this one, so we're at the last really, really small pulse time
				currentBatchTime = 0;
			}
			else {
				var time = 0.0;
				for (var i = 0; i < heartbeatPulses; i++) {
					time += _pulses[i].TimeFromLastPulse;
				}

				_pulses.RemoveRange(0, heartbeatPulses);
				currentBatchTime -= time;
			}

			// The first pass fills the whole buffer; later passes fill only the half that has been
			// freed.
			var shouldProcessMore = _firstBatchProcess ? _pulsesAddedToBufferThisBatch == BufferSize : _pulsesAddedToBufferThisBatch == ProcessingBatchSize;
			if (shouldProcessMore || !_elements.Any()) //we might be done with all the elements, so just send what we have of them and do the termination
			{
				if (_firstBatchProcess) {
					Log($"Finished initial processing.");
					CommandSender.FinishedInitialProcessing();
					_firstBatchProcess = false;
				}
			}

			if (shouldProcessMore) {
				EndGenerationSession(_firstBatchProcess ? 0.2 : GenerationTime);
				_pulsesAddedToBufferThisBatch = 0;
				lock (_syncPulseLock) {
					_enableGeneration = false;
				}

				// Polls once per cycle until the sync loop frees half of the buffer.
				while (true) {
					Thread.Sleep(TimeSpan.FromSeconds(MotionSettings.ApproximateCycleTime));
					lock (_syncPulseLock) {
						if (_enableGeneration) {
							break;
						}
					}
				}

				_sessionTimer.Restart();
			}
			else {
				_sessionTimer.Restart();
			}

			return currentBatchTime;
		}

		private int CreateHeartbeatPulses() {
			return 0;
		}

		/// <summary>
		/// Gives the pulses for one cycle as the difference between the rounded totals at this
		/// cycle and the next, so rounding error does not build up; for example slope 1500 with a
		/// cycle of 0.001 and multiplier 2 gives 5 - 3 = 2.
		/// </summary>
		private static int ComputePulse(double slope, int multiplier) {
			var ym = Round(slope * multiplier * MotionSettings.ApproximateCycleTime); //from previous iteration if exists or 0
			var yp = Math.Abs(Round(slope * (multiplier + 1) * MotionSettings.ApproximateCycleTime) - ym);

			if (slope > 0) {
				return yp;
			}

			return -yp;
		}

		private static int Round(double val) {
			// Values at zero round to 0; otherwise this is floor(v + 0.5), which rounds halves up,
			// so -2.5 becomes -2.
			if (Math.Abs(val) < double.Epsilon) {
				return 0;
			}

			return (int) Math.Floor(val + 0.5);
		}


		private void Log(string message) {
		}

		public void Cleanup() {
			_syncCts.Cancel();
		}

		private delegate TimeValue GetTimeToTravelDistance(double distance, double currentVelocity, double acceleration);
	}
}
