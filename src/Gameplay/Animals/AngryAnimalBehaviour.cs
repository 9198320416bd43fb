/*
 * Extends the ordinary animal so that, on Initialize, the last point of a Bezier path is moved
 * onto the player's destination for angry animals. The first time the animal comes within a
 * configured distance of the main camera, it adds a slow-motion time-scale multiplier. After that,
 * it sets vignette opacity each step from that multiplier's current replace power. If the animal
 * gets within a second configured distance while the player is alive, the player dies and the
 * animal despawns. Being shot rewinds the multiplier to its ease-out and sets a fixed vignette
 * opacity before the base handling runs.
 */
using Gameplay.Animals.Spawners.PathCalculators;
using Gameplay.Player;
using GameUI;
using UnityEngine;

namespace Gameplay.Animals
{
	public class AngryAnimalBehaviour : AnimalBehaviour
	{
		private TimeManagerBehaviour.TimeScaleMultiplierInfo
			timeScaleMultiplierInfo;

		private bool slowModedAlready;

		public override void Initialize (IPathCalculator path, bool revertPath = false)
		{
			base.Initialize (path, revertPath);
			// Must run after base.Initialize, which stores the path that this check reads.
			AssureLastPathPointPositionIsCorrect ();
			slowModedAlready = false;
			// Reset because a reused object would otherwise keep driving the vignette from its
			// previous multiplier.
			timeScaleMultiplierInfo = null;
		}

		private void AssureLastPathPointPositionIsCorrect ()
		{
			if (path is BezierPathCalculator) {
				BezierPathCalculator calculator =
					path as BezierPathCalculator;
				BezierPathCalculator.PathPoint lastPathPoint =
					calculator.pathPoints [calculator.pathPoints.Count - 1];
				Vector3 newPosition =
					PlayerBehaviour.get.angryAnimalsDestinationPosition;
				if (lastPathPoint.position != newPosition) {
					// Point positions are relative to the calculator's transform, because both of
					// its samplers add transform.position back.
					lastPathPoint.position = newPosition -
						calculator.transform.position;
					calculator.RecalculateCurves ();
				}
			}
		}

		protected override void FixedUpdate ()
		{
			base.FixedUpdate ();
			float distance =
				Vector3.Distance (transform.position,
					Camera.main.transform.position);
			if (!slowModedAlready) {
				if (distance <
						GlobalConfigurationBehaviour
							.get.angryAnimalsDistanceToSlowMo) {
					// The configured multiplier is copied rather than added itself, and the
					// priority is set on the copy.
					timeScaleMultiplierInfo =
					GlobalConfigurationBehaviour
						.get.angryAnimalsTimeMultiplierConfiguration.
						ShallowCopyWithBaseParameters ();
					timeScaleMultiplierInfo.priority = TimeManagerBehaviour.PRIORITY_ANGRY_SLOW_MO;
					TimeManagerBehaviour
						.get.AddTimeScaleMultiplier (timeScaleMultiplierInfo);
					slowModedAlready = true;
				}
			} else {
				if (timeScaleMultiplierInfo != null) {
					float factor = timeScaleMultiplierInfo.currentReplacePower;
					float min = VignettingControllerBehaviour.OPACITY_NORMAL;
					// Maps factor 0 to the normal opacity and factor 1 to full opacity; for
					// example, with min 0.3 and factor 0.5 the opacity is 0.3 + 0.7 * 0.5 = 0.65.
					float max = 1.0f - min;
					VignettingControllerBehaviour
						.get.SetOpacity (min + max * factor);
				}
			}
			// The isAlive guard skips the kill once the player is no longer alive.
			if (PlayerBehaviour.get.isAlive) {
				if (distance <
					GlobalConfigurationBehaviour
						.get.angryAnimalsDistanceToDie) {
					PlayerBehaviour.get.Die ();
					Despawn ();
				}
			}
		}

		public override bool GotShot ()
		{
			if (timeScaleMultiplierInfo != null) {
				timeScaleMultiplierInfo.RewindToEaseOut ();
				VignettingControllerBehaviour.get.SetOpacity (0.5451f);
			}
			return base.GotShot ();
		}
	}
}
