/*
 * Times named sections with Environment.TickCount when the Profiling debug level is on, and shows
 * the results through UIService. StartProfile stores a start tick in the result table, and
 * StopProfile replaces it with the elapsed milliseconds. The same entry therefore holds either a
 * start tick or a duration, depending on call order. StartProfileLine and StopProfileLine keep
 * their start ticks in a separate table and add each interval to that name's running total in the
 * result table. The remote, enabled, viewer and visible properties return fixed values, and
 * LogDebug and ShowViewer do nothing.
 */
using System;
using System.Collections;
using System.Text;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class ProfileManager
	{
		/// <summary>
		/// Start ticks for line timings; entries stay after StopProfileLine and are overwritten by
		/// the next StartProfileLine for the same name.
		/// </summary>
		private static readonly Hashtable _profilingLinesHashtable = new Hashtable();
		private static readonly Hashtable _profileResultHashtable = new Hashtable();

		#region Getter/Setter

		public static bool IsRemoteEnabled
		{
			get
			{
				return false;
			}
		}

		public static bool IsEnabled
		{
			get
			{
				return false;
			}
		}

		public static Core.IProfilingViewer Viewer
		{
			get
			{
				return null;
			}
		}

		public static bool Visible
		{
			get
			{
				return false;
			}
		}

		#endregion

		public static bool IsProfilerLevel(ProfilerLevel level)
		{
			return OptionManager.Options.IsProfilerLevel(level);
		}

		public static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Detailed)
		{
		}

		public static void ShowProfileTime(string name)
		{
			if (!OptionManager.Options.IsDebugLevel(DebugLevel.Profiling))
			{
				return;
			}

			// Expects the entry to still hold a start tick from StartProfile; after StopProfile it
			// holds a duration, and for an unknown name the cast of the missing value fails.
			var tick = (int)_profileResultHashtable[name];

			UIService.ShowMessage(String.Concat(name, " : ", Environment.TickCount - tick, " ms"));
		}

		public static void ShowProfiles()
		{
			if (!OptionManager.Options.IsDebugLevel(DebugLevel.Profiling))
			{
				return;
			}

			var result = new StringBuilder();

			foreach (DictionaryEntry entry in _profileResultHashtable)
			{
				var name = entry.Key.ToString();
				// Values are printed as milliseconds, so entries still holding a raw start tick
				// show that tick instead.
				var time = (int)_profileResultHashtable[name];

				result.AppendLine(String.Concat(name, " : ", time, " ms"));
			}

			UIService.ShowMessage(result.ToString());
		}

		public static void ShowViewer()
		{
		}

		public static void StartProfile(string name)
		{
			if (!OptionManager.Options.IsDebugLevel(DebugLevel.Profiling))
			{
				return;
			}

			if (_profileResultHashtable.Contains(name))
			{
				_profileResultHashtable[name] = Environment.TickCount;
			}
			else
			{
				_profileResultHashtable.Add(name, Environment.TickCount);
			}
		}

		public static void StartProfileLine(string name)
		{
			if (!OptionManager.Options.IsDebugLevel(DebugLevel.Profiling))
			{
				return;
			}

			if (_profilingLinesHashtable.Contains(name))
			{
				_profilingLinesHashtable[name] = Environment.TickCount;
			}
			else
			{
				_profilingLinesHashtable.Add(name, Environment.TickCount);
			}
		}

		public static void StopProfile(string name, bool debugOnly)
		{
			if (!OptionManager.Options.IsDebugLevel(DebugLevel.Profiling))
			{
				return;
			}

			var tick = (int)_profileResultHashtable[name];
			// Example: started at tick 5000 and stopped at 5320, the entry becomes 320.
			_profileResultHashtable[name] = Environment.TickCount - tick;
		}

		public static void StopProfileLine(string name)
		{
			if (!OptionManager.Options.IsDebugLevel(DebugLevel.Profiling))
			{
				return;
			}

			var tick = (int)_profilingLinesHashtable[name];
			var currentTime = 0;

			if (_profileResultHashtable.ContainsKey(name))
			{
				currentTime = (int)_profileResultHashtable[name];
			}

			// Example: previous total 40, line started at 1000 and stopped at 1250, giving 40 +
			// 250 = 290.
			_profileResultHashtable[name] = currentTime + (Environment.TickCount - tick);
		}
	}
}
