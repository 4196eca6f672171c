/*
 * Holds a time clamped to 0–99 s as whole milliseconds, split into seconds and a remainder. For
 * example, 12.3456 s gives 12345, 12 and 345 and prints "12.345".
 */
using UnityEngine;

namespace Assets.Scripts
{
	public class PlayerScore
	{
		private int _milliseconds;
		private int _seconds;
		private int _timeFixedPoint;

		public PlayerScore(float time)
		{
			time = Mathf.Clamp(time, 0f, 99f);
			_seconds = (int) time;
			_timeFixedPoint = (int) (time * 1000);
			_milliseconds = _timeFixedPoint - _seconds * 1000;
		}

		private PlayerScore()
		{
		}

		public int FixedPointScore { get { return _timeFixedPoint; } }
		public int Milliseconds { get { return _milliseconds; } }
		public int Seconds { get { return _seconds; } }

		/// <summary>
		/// Rebuilds a score from milliseconds without clamping, so 7005 gives 7 and 5 and prints
		/// "7.005".
		/// </summary>
		public static PlayerScore CreateFromFixedPointScore(int fixedPointScore)
		{
			int seconds = fixedPointScore / 1000;
			int milliseconds = fixedPointScore - seconds * 1000;

			return new PlayerScore { _seconds = seconds, _milliseconds = milliseconds, _timeFixedPoint = fixedPointScore };

		}
		public override string ToString()
		{
			return string.Format("{0}.{1:000}", Seconds, Milliseconds);
		}
	}
}
