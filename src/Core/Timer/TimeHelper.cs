using UnityEngine;
using System;

namespace Core.Timer
{
	/// <summary>
	/// Gives seconds since startup measured by the UTC wall clock from a fixed starting point, so
	/// pauses and frame time do not affect it.
	/// </summary>
	public static class TimeHelper
	{
		private class Context
		{
			public float initialTimeAfterStartup;
			public DateTime initialDateTime;

			public Context(float initialTimeAfterStartup, DateTime initialDateTime)
			{
				this.initialTimeAfterStartup = initialTimeAfterStartup;
				this.initialDateTime = initialDateTime;
			}
		}

		/// <summary>
		/// Captured once when the class is first used; later values add elapsed UTC time to this
		/// startup reading.
		/// </summary>
		private static Context context = new Context(Time.realtimeSinceStartup, DateTime.UtcNow);

		// Runs the initializer above before the first getter call reads the clock, not after it.
		static TimeHelper()
		{
		}

		public static float realtimeSinceStartup
		{
			get
			{
				DateTime now = DateTime.UtcNow;

				double deltaDifferenceTime = (now - context.initialDateTime).TotalSeconds;

				if (deltaDifferenceTime < 0)
				{
					//check device date/time changes - one minute ago, one hour etc.
					Debug.LogErrorFormat("Time jumped backwards! Initial date: {0}, Current date: {1}, delta: {2}.", context.initialDateTime, now, deltaDifferenceTime);
				}

				// A backwards clock change is only logged, so the result can drop below the
				// initial reading.
				return context.initialTimeAfterStartup + (float)deltaDifferenceTime;
			}
		}
	}
}
