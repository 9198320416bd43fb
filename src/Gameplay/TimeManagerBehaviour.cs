/*
 * Combines temporary time-scale effects into Time.timeScale, the physics step and the audio master
 * pitch. Each effect eases in from 1 to its multiplier, holds, then eases back out in real time.
 * Effects sit in a dictionary sorted by priority, so lower priorities are applied first. Update
 * refreshes each effect, drops expired ones and reapplies when anything changed, while pausing
 * freezes time and skips that work.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Audio;

namespace Gameplay {
	public class TimeManagerBehaviour : MonoBehaviourSingleton<TimeManagerBehaviour> {

		[Serializable]
		public class TimeScaleMultiplierInfo {
			public float multiplier = 1f;
			public float realTimeDuration = 1f;
			public float realTimeEaseInDuration = 0.2f;
			public float realTimeEaseOutDuration = 0.2f;
			[Range(0f, 1f)]
			public float replacePower;

			[HideInInspector]
			public uint priority;
			[HideInInspector]
			public float currentPriority;
			[HideInInspector]
			public float startTime;
			[HideInInspector]
			public float currentMultiplier;
			[HideInInspector]
			public float currentReplacePower;

			/// <summary>
			/// Copies only the configured fields, so one configured effect can be added several
			/// times without sharing runtime state.
			/// </summary>
			public TimeScaleMultiplierInfo ShallowCopyWithBaseParameters() {
				TimeScaleMultiplierInfo copy = new TimeScaleMultiplierInfo();
				copy.multiplier = multiplier;
				copy.realTimeDuration = realTimeDuration;
				copy.realTimeEaseInDuration = realTimeEaseInDuration;
				copy.realTimeEaseOutDuration = realTimeEaseOutDuration;
				copy.replacePower = replacePower;
				return copy;
			}

			/// <summary>
			/// Sets elapsed time to the start of the ease-out, e.g. duration 1 and ease-out 0.2
			/// gives 0.8 seconds elapsed.
			/// </summary>
			public void RewindToEaseOut() {
				startTime = Time.realtimeSinceStartup - (realTimeDuration - realTimeEaseOutDuration);
			}
		}

		private SortedDictionary<float, TimeScaleMultiplierInfo> timeScaleMultipliersInfos = new SortedDictionary<float, TimeScaleMultiplierInfo>();

		public const int PRIORITY_ANGRY_SLOW_MO = 2;
		public const int PRIORITY_DEATH_STOP = 3;

		private const float BASE_FIXED_DELTA = 0.02f;
		private const float BASE_MULTIPLIER = 1f;

		private bool paused = false;
		public bool pause {
			get {
				return paused;
			}
			set {
				paused = value;
				if (paused) {
					// A tiny value rather than zero keeps code that divides by Time.timeScale,
					// such as the weapon reload, from dividing by zero.
					Time.timeScale = 0.000000001f;
					PausableAnimatorBehaviour.PauseAll();
					SoundsManagerBehaviour.get.masterPitch = 1f;
				} else {
					RecalculateAndApplyTimeConfig();
					PausableAnimatorBehaviour.UnpauseAll();
				}
			}
		}

		/// <summary>
		/// Duplicate priorities are nudged to free keys, e.g. a second effect at 2 becomes 2.001
		/// and a third 2.002. Its values are computed at once so the effect applies from this
		/// frame.
		/// </summary>
		public void AddTimeScaleMultiplier(TimeScaleMultiplierInfo info) {
			info.currentPriority = info.priority;
			while (timeScaleMultipliersInfos.ContainsKey(info.currentPriority)) {
				info.currentPriority += 0.001f;
			}
			timeScaleMultipliersInfos.Add(info.currentPriority, info);
			info.startTime = Time.realtimeSinceStartup;
			TryToRecalculateCurrentMultiplierFor(info);
			RecalculateAndApplyTimeConfig();
		}

		public void ForceRemoveTimeScaleMultiplier(TimeScaleMultiplierInfo info) {
			timeScaleMultipliersInfos.Remove(info.currentPriority);
			RecalculateAndApplyTimeConfig();
		}

		void Update() {
			if (paused) {
				return;
			}
			bool needsRecalculation = false;
			// Keys are removed after the loop because changing a SortedDictionary while
			// enumerating it throws.
			List<float> forRemoval = new List<float>();
			foreach (KeyValuePair<float, TimeScaleMultiplierInfo> keyValue in timeScaleMultipliersInfos) {
				if (TryToRecalculateCurrentMultiplierFor(keyValue.Value)) {
					needsRecalculation = true;
				}
				if (Time.realtimeSinceStartup > keyValue.Value.startTime + keyValue.Value.realTimeDuration) {
					forRemoval.Add(keyValue.Key);
				}
			}
			if (forRemoval.Count > 0) {
				foreach (float key in forRemoval) {
					timeScaleMultipliersInfos.Remove(key);
				}
				needsRecalculation = true;
			}
			if (needsRecalculation) {
				RecalculateAndApplyTimeConfig();
			}
		}

		private bool TryToRecalculateCurrentMultiplierFor(TimeScaleMultiplierInfo info) {
			float realTimePosition = Time.realtimeSinceStartup - info.startTime;
			float easeOutStartTime = info.realTimeDuration - info.realTimeEaseOutDuration;

			// For example, multiplier 0.2 with ease-in 0.2 at 0.1 seconds gives Lerp(1, 0.2, 0.5)
			// = 0.6 and half the replace power.
			if (realTimePosition < info.realTimeEaseInDuration) {
				float easeLerpValue = realTimePosition / info.realTimeEaseInDuration;

				info.currentMultiplier = Mathf.Lerp(1f, info.multiplier, easeLerpValue);
				info.currentReplacePower = easeLerpValue * info.replacePower;
				return true;
			} else if (realTimePosition < easeOutStartTime) {
				// Returns true only on the first update of the hold phase, so a steady effect
				// triggers no reapplication.
				if (info.currentMultiplier != info.multiplier) {
					info.currentMultiplier = info.multiplier;
					info.currentReplacePower = info.replacePower;
					return true;
				} else {
					return false;
				}
			} else {
				// For example, with duration 1 and ease-out 0.2, at time 0.9 the value is
				// 1 - 0.1/0.2 = 0.5.
				float easeLerpValue = 1f - (realTimePosition - easeOutStartTime) / info.realTimeEaseOutDuration;

				// Past the end the blend value drops below 0, but Mathf.Lerp clamps it, so the
				// multiplier stays at 1 until the entry is removed.
				info.currentMultiplier = Mathf.Lerp(1f, info.multiplier, easeLerpValue);
				info.currentReplacePower = easeLerpValue * info.replacePower;
				return true;
			}
		}

		/// <summary>
		/// Folds the effects in ascending key order. Each one first pulls the running value toward
		/// 1 by its replace power, then multiplies by its own multiplier. For example, 0.5 with
		/// power 0 gives 0.5, and a later 0.2 with power 1 gives Lerp(0.5, 1, 1) * 0.2 = 0.2,
		/// replacing the earlier effect. The physics step scales with the result, and the pitch is
		/// clamped between the configured minimum and 1.
		/// </summary>
		private void RecalculateAndApplyTimeConfig() {
			float currentMultiplier = 1f;

			foreach (TimeScaleMultiplierInfo info in timeScaleMultipliersInfos.Values) {
				currentMultiplier = Mathf.Lerp(currentMultiplier, BASE_MULTIPLIER, info.currentReplacePower);
				currentMultiplier *= info.currentMultiplier; 
			}

			Time.timeScale = currentMultiplier;
			Time.fixedDeltaTime = BASE_FIXED_DELTA * currentMultiplier;
			SoundsManagerBehaviour.get.masterPitch = Mathf.Lerp(GlobalConfigurationBehaviour.get.audioTimeScaleToPitchMin, 1f, currentMultiplier);
		}
	}
}
