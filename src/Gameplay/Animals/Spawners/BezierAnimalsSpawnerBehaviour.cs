/*
 * Places each spawned animal on one of a list of Bezier paths, choosing a different path from the
 * previous one whenever there is more than one, and optionally running it in reverse. Spawning is
 * allowed only with at least one path and at least minAnimalsOnScreenToSpawn animals already on
 * screen.
 */
using Gameplay.Animals.Spawners.PathCalculators;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Animals.Spawners
{
	public class BezierAnimalsSpawnerBehaviour : AnimalsSpawnerBehaviour
	{
		public List<BezierPathCalculator>
			pathsCalculators = new List<BezierPathCalculator> ();

		public bool allowRevertedPaths = false;

		public uint minAnimalsOnScreenToSpawn = 0;

		private int lastPathCalculatorIndex = -1;

		protected override bool CanSpawn ()
		{
			return pathsCalculators.Count > 0 &&
				!(SessionInfo.animalsOnScreen < minAnimalsOnScreenToSpawn);
		}

		protected override void AfterSpawn (AnimalBehaviour behaviour)
		{
			int pathCalculatorIndex = GetNextIndex ();
			bool revertedPath = false;
			if (allowRevertedPaths && Random.value > 0.5f) {
				revertedPath = true;
			}
			BezierPathCalculator calculator =
				pathsCalculators [pathCalculatorIndex];
			// A t equal to the point count lies past the last segment, so GetPositionByT clamps it
			// to the path end for reversed animals.
			behaviour.transform.position =
				calculator.GetPositionByT (
					revertedPath ? calculator.pathPoints.Count : 0f);
			behaviour.Initialize (calculator, revertedPath);
		}

		private int GetNextIndex ()
		{
			if (pathsCalculators.Count == 1) {
				return 0;
			}
			int next;
			// Draws again until the index differs from the last one; the single-path early return
			// keeps this from looping forever.
			do {
				next = Random.Range (0, pathsCalculators.Count);
			} while (next == lastPathCalculatorIndex); // prevent repetition
			lastPathCalculatorIndex = next;
			return next;
		}
	}
}
