/*
 * Collects compatibility results for one connection and reduces them to a single worst-case level.
 */
using System.Collections.Generic;
using Services.Android.Utils.CompatibilityUtils;

namespace Services.Android.Utils.CompatibilityUtils
{
	public class CompatibilityReport
	{
		/// <summary>
		/// Checks Error first, then SilentWarning, then Warning. A report holding both a Warning
		/// and an Error yields Error. An empty list yields FullCompatibility.
		/// </summary>
		public CompatibilityLevel LowestCompatibilityLevel
		{
			get
			{
				if (Results != null)
				{
					if (Results.Exists(c => c.CompatibilityLevel == CompatibilityLevel.Error))
					{
						return CompatibilityLevel.Error;
					}
					if (Results.Exists(c => c.CompatibilityLevel == CompatibilityLevel.SilentWarning))
					{
						return CompatibilityLevel.SilentWarning;
					}
					if (Results.Exists(c => c.CompatibilityLevel == CompatibilityLevel.Warning))
					{
						return CompatibilityLevel.Warning;
					}
				}
				return CompatibilityLevel.FullCompatibility;
			}
		}

		#region Properties

		/// <summary>
		/// The constructor creates this list and the setter is private, so callers add results to
		/// the existing list.
		/// </summary>
		public List<CompatibilityResult> Results { get; private set; }

		#endregion Properties
		
		#region Contructors

		public CompatibilityReport()
		{
			Results = new List<CompatibilityResult>();
		}

		#endregion
	}
}
