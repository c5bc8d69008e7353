/*
 * Set UIThreadID from the UI thread before reading IsOnUIThread.
 */
using System.Threading;

namespace Daldevel.Utils.Android
{
	public static class ThreadUtils
	{
		public static int UIThreadID { private get; set; }
		public static bool IsOnUIThread { get { return Thread.CurrentThread.ManagedThreadId == UIThreadID; } }
	}
}
