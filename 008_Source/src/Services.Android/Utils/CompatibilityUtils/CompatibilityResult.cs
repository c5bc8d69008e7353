/*
 * Pairs a compatibility level with its message. Both values are set once in the constructor and
 * cannot be changed afterwards.
 */
namespace Services.Android.Utils.CompatibilityUtils
{
	public class CompatibilityResult
	{
		#region Properties

		public CompatibilityLevel CompatibilityLevel { get; private set; }
		public string ErrorDescription { get; private set; }

		#endregion Properties

		#region Constructors

		public CompatibilityResult(CompatibilityLevel compatibilityLevel, string errorDescription)
		{
			CompatibilityLevel = compatibilityLevel;
			ErrorDescription = errorDescription;
		}

		#endregion
	}
}
