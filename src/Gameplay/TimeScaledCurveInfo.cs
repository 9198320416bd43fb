/*
 * Serializable settings pairing an animation curve with a duration range. Each read of
 * nextDuration draws a new random value between durationFrom and durationTo.
 */
using System;
using UnityEngine;

namespace Gameplay {
	[Serializable]
	public class TimeScaledCurveInfo {

		public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 0.5f, 5);
		public float durationFrom = 20f;
		public float durationTo = 30f;

		public float nextDuration {
			get {
				return UnityEngine.Random.Range(durationFrom, durationTo);
			}
		}

	}
}
