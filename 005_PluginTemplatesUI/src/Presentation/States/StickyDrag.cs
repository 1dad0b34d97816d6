namespace Plugin.Templates.UI.Presentation.States
{
	using System.Timers;
	using Presentation.Editor;
	using Quaneren.Presentation.Core.Editors;

	/// <summary>
	/// Keeps track of our sticky drag states.
	/// </summary>
	public class StickyDrag : State
	{
		/// <summary>
		/// Single-shot timers: each turns itself off after its interval, and that off flag is what
		/// marks the delay as passed.
		/// </summary>
		private readonly Timer _patternTimer;
		private readonly Timer _controlTimer;


		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="StickyDrag"/> class.
		/// </summary>
		/// <param name="patternInterval">The interval that has to occur before the pattern can be dragged.</param>
		/// <param name="controlInterval">The interval that has to occur before the control can be dragged.</param>
		public StickyDrag(double patternInterval, double controlInterval)
		{
			// Both timers start at construction, so the delays count from entering this state.
			_patternTimer = new Timer(patternInterval) { AutoReset = false, Enabled = true };
			_controlTimer = new Timer(controlInterval) { AutoReset = false, Enabled = true };
		}

		#endregion


		#region HasPatternIntervalElapsed.

		/// <summary>
		/// Gets a value indicating whether this instance can perform a pattern drag based on the elapsed time.
		/// </summary>
		/// <value><c>true</c> if this instance can perform a pattern drag based on elapsed state time; otherwise, <c>false</c>.</value>
		public bool HasPatternIntervalElapsed => _patternTimer.Enabled == false;

		#endregion


		#region HasControlIntervalElapsed.
		/// <summary>
		/// Gets a value indicating whether this instance can perform a control drag based on the elapsed time.
		/// </summary>
		/// <value><c>true</c> if this instance can perform a control drag based on elapsed state time; otherwise, <c>false</c>.</value>
		public bool HasControlIntervalElapsed  => _controlTimer.Enabled == false;
		#endregion


		#region Cleanup.

		/// <summary>
		/// Stops and releases both timers when the state is left, so they do not outlive the state.
		/// </summary>
		public override void Cleanup()
		{
			_patternTimer.Stop();
			_patternTimer.Close();

			_controlTimer.Stop();
			_controlTimer.Close();
		}

		#endregion
	}
}
