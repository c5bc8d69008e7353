/*
 * Clamps int, double and float values. EnforceBounds applies the minimum first and the maximum
 * second, so the maximum wins when the range is inverted: EnforceBounds(5, 10, 3) gives Max(5, 10)
 * = 10, then Min(10, 3) = 3.
 */
using System;

namespace Daldevel.Utils.Android
{
	public static class MathUtils
	{
		public static int EnforceBounds(int val, int minimum, int maximum)
		{
			return Math.Min(Math.Max(val, minimum), maximum);
		}

		public static double EnforceBounds(double val, double minimum, double maximum)
		{
			return Math.Min(Math.Max(val, minimum), maximum);
		}

		public static float EnforceBounds(float val, float minimum, float maximum)
		{
			return Math.Min(Math.Max(val, minimum), maximum);
		}

		public static int EnforceMax(int val, int maximum)
		{
			return Math.Min(val, maximum);
		}

		public static double EnforceMax(double val, double maximum)
		{
			return Math.Min(val, maximum);
		}

		public static float EnforceMax(float val, float maximum)
		{
			return Math.Min(val, maximum);
		}

		public static int EnforceMin(int val, int minimum)
		{
			return Math.Max(val, minimum);
		}

		public static double EnforceMin(double val, double minimum)
		{
			return Math.Max(val, minimum);
		}

		public static float EnforceMin(float val, float minimum)
		{
			return Math.Max(val, minimum);
		}

		/// <summary>
		/// When the text does not parse, TryParse leaves num at 0, which is then clamped, so "abc"
		/// with range 1 to 10 gives 1.
		/// </summary>
		public static int ParseIntWithinRange(string val, int minimum, int maximum)
		{
			int num = 0;

			bool canParse = int.TryParse(val, out num);

			return MathUtils.EnforceBounds(num, minimum, maximum);
		}
	}
}
