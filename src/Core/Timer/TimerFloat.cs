/*
 * Counts down by storing an absolute end time on the TimeHelper.realtimeSinceStartup clock and
 * deriving remaining, passed, ratio and TimeSpan from it on each read. Remaining time never reads
 * below zero. For JSON, only secondsTotal and secondsToFinish are written. Setting secondsToFinish
 * during deserialization rebases the end time on the current clock, so the remaining time saved is
 * resumed, not reduced by time spent offline.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;

namespace Core.Timer
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TimerFloat
	{
		[JsonProperty("secondsTotal")]
		public float secondsTotal { get; private set; }

		[JsonProperty("secondsToFinish")]
		public float secondsToFinish
		{
			get
			{
				return SecondsToFinish();
			}
			set
			{
				SetSecondsToFinish(value);
			}
		}

		[JsonIgnore]
		public float secondsPassed
		{
			get
			{
				return SecondsPassed();
			}
		}

		[JsonIgnore]
		public float ratio
		{
			get
			{
				return Ratio();
			}
		}

		[JsonIgnore]
		public float timeEnd { get; private set; }

		[JsonIgnore]
		public float timeNow
		{
			get
			{
				return TimeHelper.realtimeSinceStartup;
			}
		}

		[JsonIgnore]
		public TimeSpan timeSpan
		{
			get
			{
				return GetTimeSpan();
			}
		}

		public TimerFloat(float secondsTotal)
		{
			this.secondsTotal = secondsTotal;

			// Example: total 30 created when the clock reads 100 gives timeEnd 130.
			timeEnd = this.secondsTotal + TimeHelper.realtimeSinceStartup;
		}

		public void FastForward(float seconds)
		{
			timeEnd -= seconds;

			Normalize();
		}

		public void Complete()
		{
			FastForward(secondsTotal);
		}

		//DEV DEBUG
		public void dbgInc()
		{
			// Moves the end 5% of the total earlier; a 200-second timer gains 10 seconds.
			timeEnd -= secondsTotal * 0.05f;
		}

		//DEV DEBUG
		public void dbgDec()
		{
			timeEnd += secondsTotal * 0.05f;
		}

		//DEV DEBUG
		public void dbgOneMinuteLeft()
		{
			secondsTotal = 60f;
			secondsToFinish = 60f;
		}

		private void Normalize()
		{
			// Clamps remaining into the range 0 to total. For example, total 10 with remaining 15
			// (after a negative FastForward) resets remaining to 10.
			float seconds = secondsTotal - secondsToFinish;

			if (seconds < 0) secondsToFinish = secondsTotal;
			else if (seconds > secondsTotal) secondsToFinish = 0;
		}

		private float SecondsToFinish()
		{
			float seconds = timeEnd - timeNow;

			// Past the end time, remaining reads 0 rather than a negative number.
			if (seconds > 0) return seconds;

			return 0;
		}

		private void SetSecondsToFinish(float seconds)
		{
			if (seconds > 0) timeEnd = seconds + timeNow;
			else if (seconds == 0) timeEnd = timeNow;
			else
			{
				// A negative value is logged and treated like 0, ending the timer now.
				Debug.LogError("TimerFloat:SetSecondsToFinish wrong value");
				timeEnd = timeNow;
			}
		}

		private float SecondsPassed()
		{
			Normalize();

			return secondsTotal - secondsToFinish;
		}

		private float Ratio()
		{
			// Returns 0 for a zero total instead of dividing by it.
			if (secondsTotal == 0)
			{
				Debug.Log("TimerFloat: secondsTotal = 0");

				return 0;
			}

			Normalize();

			// Example: total 60 with 15 remaining gives 45 passed and a ratio of 0.75.
			return secondsPassed / secondsTotal;
		}

		private TimeSpan GetTimeSpan()
		{
			Normalize();

			return TimeSpan.FromSeconds(secondsToFinish);
		}
	}
}
