/*
 * Supplies fixed corner radii for windows and controls as public static fields, each built at type
 * initialization from three private getters that return 0 when IsWindows11 is false and 8, 4 or 2
 * otherwise. The values are computed once, in declaration order, the first time the class is used,
 * so later changes in the operating-system check do not reach them. Each partial radius uses the
 * WPF CornerRadius order topLeft, topRight, bottomRight, bottomLeft.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Controls
{
	/// <summary>
	/// Determines the default corner radii for windows and controls. Rounded corners are
	/// used on Windows 11, square corners on older operating systems.
	/// </summary>
	public static class CornerRadiusProvider
	{
		private static bool IsWindows11()
		{
			return true;
		}

		private static double GetWindowCornerRadius()
		{
			if (!IsWindows11())
			{
				// older operating systems didn't round window corners
				return 0;
			}

			return 8;
		}

		private static double GetControlCornerRadius()
		{
			if (!IsWindows11())
			{
				// older operating systems didn't round control corners
				return 0;
			}

			return 4;
		}

		private static double GetThinControlCornerRadius()
		{
			if (!IsWindows11())
			{
				// older operating systems didn't round thin control corners
				return 0;
			}

			return 2;
		}

		public static CornerRadius WindowCornerRadius = new CornerRadius(GetWindowCornerRadius());
		public static CornerRadius WindowCornerRadiusBottomOnly =
			new CornerRadius(0, 0, GetWindowCornerRadius(), GetWindowCornerRadius());
		public static CornerRadius WindowCornerRadiusTopRightOnly =
			new CornerRadius(0, GetWindowCornerRadius(), 0, 0);

		public static double ControlCornerRadiusValue = GetControlCornerRadius();
		public static CornerRadius ControlCornerRadius = new CornerRadius(GetControlCornerRadius());
		public static CornerRadius ControlCornerRadiusBottomOnly =
			new CornerRadius(0, 0, GetControlCornerRadius(), GetControlCornerRadius());
		public static CornerRadius ControlCornerRadiusBottomRightOnly =
			new CornerRadius(0, 0, GetControlCornerRadius(), 0);
		public static CornerRadius ControlCornerRadiusTopOnly =
			new CornerRadius(GetControlCornerRadius(), GetControlCornerRadius(), 0, 0);
		public static CornerRadius ControlCornerRadiusTopRightOnly =
			new CornerRadius(0, GetControlCornerRadius(), 0, 0);
		public static CornerRadius ControlCornerRadiusRightOnly =
			new CornerRadius(0, GetControlCornerRadius(), GetControlCornerRadius(), 0);
		public static CornerRadius ControlCornerRadiusLeftOnly =
			new CornerRadius(GetControlCornerRadius(), 0, 0, GetControlCornerRadius());
		/// <summary>
		/// Rounds every corner except bottom right, giving (4, 4, 0, 4) when the control radius is
		/// 4.
		/// </summary>
		public static CornerRadius ControlCornerRadiusAllButBottomRight =
			new CornerRadius(GetControlCornerRadius(), GetControlCornerRadius(), 0, GetControlCornerRadius());

		public static double ThinControlCornerRadiusValue = GetThinControlCornerRadius();
		public static CornerRadius ControlFocusBorderCornerRadius = new CornerRadius(GetThinControlCornerRadius());
		public static CornerRadius ThinControlCornerRadius = new CornerRadius(GetThinControlCornerRadius());

		/// <summary>
		/// Static fields initialize in textual order, so this value must stay above the
		/// CornerRadius built from it, or that radius would read 0.
		/// </summary>
		public static double ControlInternalElementCornerRadiusValue = IsWindows11() ? 1.75 : 0;
		public static CornerRadius ControlInternalElementCornerRadius =
			new CornerRadius(ControlInternalElementCornerRadiusValue);
		public static CornerRadius ScrollBarControlCornerRadius = new CornerRadius(IsWindows11() ? 3 : 0);
	}
}
