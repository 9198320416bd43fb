/*
 * Declares an animator state behaviour with no callbacks, so attaching it to a state changes
 * nothing.
 */
using UnityEngine;

namespace Gameplay.Player {
	public class WeaponReloadAnimationStateBehaviour : StateMachineBehaviour {

		public WeaponReloadAnimationStateBehaviour() {

		}

	}
}
